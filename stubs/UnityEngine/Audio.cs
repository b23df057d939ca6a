// Stand-in for Unity's AudioSource and AudioClip: a plain replacement so the game's scripts run outside the engine. A clip that sounds is printed ("♪ <clip name>") to Host.Out.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        internal AudioClip(string name)
        {
            this.name = name;
        }
    }

    public class AudioSource : Behaviour
    {
        bool playing;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool mute { get; set; }
        public bool isPlaying => playing && clip != null;

        public void Play()
        {
            playing = true;
            Sound(clip);
        }

        public void Stop() => playing = false;

        public void PlayOneShot(AudioClip clip, float volumeScale) => Sound(clip);

        void Sound(AudioClip c)
        {
            if (c != null && !mute)
            {
                Host.Out.WriteLine("♪ " + c.name);
            }
        }
    }
}
