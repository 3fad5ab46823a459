using System;

namespace Core.Framework.Services.Device
{
    /// <summary>
    /// Carries the new name of a device. The name can only be set through the constructor.
    /// </summary>
    public class NameChangedEventArgs:EventArgs
    {
        private string _name;
        /// <summary>
        /// The changed name of device
        /// </summary>
        public string Name
        {
            get { return _name; }
            private set { _name = value; }
        }

        /// <summary>
        /// Constructor of NameChangedEventArgs
        /// </summary>
        /// <param name="name">New Name</param>
        public NameChangedEventArgs(String name)
        {
            // No check is made here, so a null or empty name passes through as given.
            Name = name;
        }
    }
}
