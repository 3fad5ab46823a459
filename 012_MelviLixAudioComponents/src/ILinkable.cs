/*
 * Two linking contracts. The non-generic one links single objects or whole sequences. The generic
 * one links typed peers, supports unlinking, and lets the linking side set IsLinked.
 */
using System.Collections.Generic;

namespace MelviLix.Audio.Components
{
    public interface ILinkable
    {
        void LinkWhit(object objectToLink);
        void LinkWhit(System.Collections.IEnumerable objectToLink);
        bool IsLinked { get; }
        bool IsSomeOneLinedWhitMe { get; }
        System.Collections.IList LinkedEntities { get;}
    }

    public interface ILinkable<T>
    {
        void LinkWith(T objectToLink);
        void Unlink(T objectToLink);
        void UnlinkAll();
        IList<T> LinkedEntities { get; }
        bool IsLinked { get; set; }
        bool IsSomeOneLinedWhitMe { get;}
    }
}
