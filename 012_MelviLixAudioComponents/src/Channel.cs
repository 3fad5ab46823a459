/*
 * Plain data holder for a channel; the constructor sets only Id and Name, so IsSelected starts
 * false and Volume starts at zero.
 */
namespace MelviLix.Audio.Components
{
    public class Channel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public bool IsSelected { get; set; }
        public double Volume { get; set; }

        public Channel(int id, string name)
        {
            Id = id;
            Name = name;
        }
    }
}
