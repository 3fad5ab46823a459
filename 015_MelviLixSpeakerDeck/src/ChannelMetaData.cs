/*
 * Value type pairing an integer channel Id with a name; being a struct, each assignment copies it.
 */
namespace MelviLix.SpeakerDeck
{
    internal struct ChannelMetaData
    {
        int m_Id;
        string m_Name;
        public int Id
        {
            get { return m_Id; }
            set { m_Id = value; }
        }
        public string name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }
    }
}
