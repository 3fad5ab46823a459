using System;
using System.Collections.Generic;
using System.Linq;

namespace Core.Framework
{
    /// <summary>
    /// Equality goes by the wrapped channel, while ordering goes by the first number found in Name.
    /// </summary>
    public class ChannelWrapperComparer : System.Collections.Generic.IEqualityComparer<ChannelWrapperViewModel>, System.Collections.Generic.IComparer<ChannelWrapperViewModel>
    {
        public static ChannelWrapperComparer Default { get;  private set; }
        static ChannelWrapperComparer()
        {
            Default = new ChannelWrapperComparer();
        }

        #region IEqualityComparer<ChannelWrapperViewModel> Members

        /// <summary>
        /// Two wrappers are equal when their channels give the same hash code, so channels with
        /// colliding hashes also count as equal.
        /// </summary>
        public bool Equals(ChannelWrapperViewModel x, ChannelWrapperViewModel y)
        {
            if (x.Channel.GetHashCode() == y.Channel.GetHashCode()) return true;
            return false;
        }

        public int GetHashCode(ChannelWrapperViewModel obj)
        {
            return obj.Channel.GetHashCode();
        }

        #endregion

        #region IComparer<ChannelWrapperViewModel> Members

        /// <summary>
        /// Takes the first run of digits in Name, so "Ch 12" sorts as 12, after "Ch 2". A name
        /// with no digit gives an empty string, the parse fails, and the number is 0.
        /// </summary>
        public int Compare(ChannelWrapperViewModel x, ChannelWrapperViewModel y)
        {
            int xnumber = 0;
            int.TryParse(new string(x.Name.SkipWhile(ch => !Char.IsNumber(ch)).TakeWhile(ch => Char.IsNumber(ch)).ToArray()), out xnumber);

            int ynumber = 0;
            int.TryParse(new string(y.Name.SkipWhile(ch => !Char.IsNumber(ch)).TakeWhile(ch => Char.IsNumber(ch)).ToArray()), out ynumber);

            if (xnumber > ynumber)
                return 1;
            else if (xnumber < ynumber)
                return -1;
            else
                return 0;
        }

        #endregion
    }
}
