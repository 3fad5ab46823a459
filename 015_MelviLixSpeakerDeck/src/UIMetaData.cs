/*
 * Value type holding a UI element's name, a uint identifier and IsOpen and IsGrupped flags; being
 * a struct, copies change independently of each other.
 */
namespace MelviLix.SpeakerDeck
{
    using System;

    internal struct UIMetaData
    {
        uint m_Guid;
        bool m_IsOpen;
        bool m_IsGrupped;
        string m_Name;

        /// <summary>
        /// This Guid is an unsigned integer, not System.Guid.
        /// </summary>
        public uint Guid
        {
            get { return m_Guid; }
            set { m_Guid = value; }
        }
        public bool IsOpen
        {
            get { return m_IsOpen; }
            set { m_IsOpen = value; }
        }
        public bool IsGrupped
        {
            get { return m_IsGrupped; }
            set { m_IsGrupped = value; }
        }
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }
    }
}
