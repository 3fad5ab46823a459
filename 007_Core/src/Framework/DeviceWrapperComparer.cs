/*
 * Two device wrappers are equal only when they hold the very same Device instance, compared by
 * reference, and a wrapper is hashed by that device. Comparer holds one shared instance, built
 * once in the static constructor.
 */
using System.Collections.Generic;

namespace Core.Framework
{
    public class DeviceWrapperComparer : System.Collections.Generic.IEqualityComparer<DeviceWrapperViewModel>
    {
        public static DeviceWrapperComparer Comparer { get; private set; }
        static DeviceWrapperComparer()
        {
            Comparer = new DeviceWrapperComparer();
        }

        #region IEqualityComparer<DeviceWrapperViewModel> Members

        public bool Equals(DeviceWrapperViewModel x, DeviceWrapperViewModel y)
        {
            if ((object)x.Device == (object)y.Device) return true;
            return false;
        }

        public int GetHashCode(DeviceWrapperViewModel obj)
        {
            return obj.Device.GetHashCode();
        }

        #endregion
    }
}
