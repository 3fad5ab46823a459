using System;
using Core.Modules.UserPrivileges;
using Core.Framework.Services.UI;

namespace Core.Framework.Services
{
    /// <summary>
    /// Describes one panel in the catalog by name, numeric guid, open state and privilege.
    /// </summary>
    public class UIEntityInfo : IUIEntityInfo
    {
        /// <summary>
        /// Sentinel guid for an entity that has to stay hidden.
        /// </summary>
        public const int HiddenGuid = -1;

        /// <summary>
        /// The UI Constructor without any given content.
        /// </summary>
        public UIEntityInfo()
        {
            // The default instance has an empty name, guid 0, is closed and has the default
            // privilege.
            this.Name = "";
            this.Guid = default(int);
            this.IsOpen = false;
        }

        /// <summary>
        /// The UI Constructor to set the name and guid of a ui and if it 
        /// is opened or not.
        /// </summary>
        /// <param name="name">Name of the ui.</param>
        /// <param name="guid">Guid of the ui.</param>
        /// <param name="isOpen">Value to set if the ui is opened or not.</param>
        public UIEntityInfo(string name, int guid, bool isOpen)
        {
            this.Name = name;
            this.Guid = guid;
            this.IsOpen = isOpen;
        }

        /// <summary>
        /// The UI Constructor to set the name and guid of a ui.
        /// </summary>
        /// <param name="name">Name of the ui.</param>
        /// <param name="guid">Guid of the ui.</param>
        public UIEntityInfo(string name, int guid)
        {
            this.Name = name;
            this.Guid = guid;
            this.IsOpen = false;
        }

        /// <summary>
        /// The assembly argument is accepted but not stored.
        /// </summary>
        public UIEntityInfo(string name, int guid, string assembly)
        {
            this.Name = name;
            this.Guid = guid;
            this.IsOpen = false;
        }

        
        /// <summary>
        /// This constructor and the next are the only ways to set Privilege, because its setter is
        /// private.
        /// </summary>
        public UIEntityInfo(string name, int guid, Privileges privilege)
        {
            this.Name = name;
            this.Guid = guid;
            this.IsOpen = false;
            this.Privilege = privilege;
        }
        
        /// <summary>
        /// As above, the assembly argument is not kept.
        /// </summary>
        public UIEntityInfo(string name, int guid, string assembly, Privileges privilege)
        {
            this.Name = name;
            this.Guid = guid;
            this.IsOpen = false;
            this.Privilege = privilege;
        }


        private string _name;
        /// <summary>
        /// The getter/setter for the name of the ui.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// The guid is an int taken from the catalog's guid attribute, not a System.Guid.
        /// </summary>
        private int _guid;
        /// <summary>
        /// The getter/setter for the guid of the ui.
        /// </summary>
        public int Guid
        {
            get { return _guid; }
            set { _guid = value; }
        }

        private bool _isOpen;
        /// <summary>
        /// The getter/setter for the boolean value of a ui
        /// to set if it opened or not.
        /// </summary>
        public bool IsOpen
        {
            get { return _isOpen; }
            set { _isOpen = value; }
        }

        /// <summary>
        /// The DataProvider queries build entries without a privilege, so Privilege keeps its
        /// default on those entries.
        /// </summary>
        private Privileges _privilege;
        /// <summary>
        /// The getter/setter for the privilege of an UI.
        /// </summary>
        public Privileges Privilege
        {
            get { return _privilege; }
            private set { _privilege = value; }
        }
    }
}
