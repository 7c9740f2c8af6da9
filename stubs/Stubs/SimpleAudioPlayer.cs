// Stand-in for Plugin.SimpleAudioPlayer: Load reads the stream, Play prints "sound <n> bytes".
using System.IO;
using Stubs;

namespace Plugin.SimpleAudioPlayer
{
    public interface ISimpleAudioPlayer
    {
        bool Load(Stream audioStream);
        void Play();
    }

    public static class CrossSimpleAudioPlayer
    {
        public static ISimpleAudioPlayer Current { get; } = new Player();

        class Player : ISimpleAudioPlayer
        {
            byte[] sound;

            public bool Load(Stream audioStream)
            {
                var buffer = new MemoryStream();
                audioStream.CopyTo(buffer);
                sound = buffer.ToArray();
                // Any stream counts as loaded; no audio format is checked.
                return true;
            }

            public void Play() => Phone.Say("sound " + (sound?.Length ?? 0) + " bytes");
        }
    }
}
