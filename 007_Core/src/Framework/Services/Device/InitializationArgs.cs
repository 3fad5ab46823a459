using System;

namespace Core.Framework.Services.Device
{
    /// <summary>
    /// arguments of device initialization 
    /// </summary>
    /// <typeparam name="T">parameter type of concerned device</typeparam>
    public class InitializationArgs<T>:EventArgs
        where T:IInitializationParameters
    {
        /// <summary>
        /// Parameters stays writable after construction, so a handler can swap in other parameters
        /// for later handlers.
        /// </summary>
        private T _parameters;
        /// <summary>
        /// parameter of initialization
        /// </summary>
        public T Parameters
        {
            get { return _parameters; }
            set { _parameters = value; }
        }

        /// <summary>
        /// constructor of InitializationArgs<<typeparamref name="T"/>>
        /// </summary>
        /// <param name="param">The source paramters(defined in <seealso cref="Core.Framework.Services.Device.IInitializationParameters"/>)</param>
        public InitializationArgs(T param)
        {
            Parameters = param;
        }
    }
}
