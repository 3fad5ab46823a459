/*
 * A span of firmware versions given by its two bounds, with a flag marking the span as usable by
 * default; IsContained tests a version against both bounds.
 */
using System;

namespace Core.Framework.Plugins
{
    public class FirmwareVersionRange
    {
        public Version MinimumVersion { get; private set; }
        public Version MaximumVersion { get; private set; }
        public bool CanBeUsedAsDefault{ get; private set; }

        public FirmwareVersionRange(Version minimum, Version maximum, bool canBeUsedAsDefault = false )
        {
            MinimumVersion = minimum;
            MaximumVersion = maximum;
            CanBeUsedAsDefault = canBeUsedAsDefault;
        }

        public Boolean IsContained(Version firmware)
        {
            // Both ends are inclusive: for 1.0 to 2.0, version 2.0 matches while 2.0.1 does not,
            // because Version ranks 2.0 below 2.0.1.
            if (firmware >= MinimumVersion && firmware <= MaximumVersion)
                return true;

            return false;
        }
    }
}
