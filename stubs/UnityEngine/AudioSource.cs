// Stand-in for the Unity engine's AudioSource (UnityEngine): keeps its clip and play state; no sound is made.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        bool playing;
        bool paused;

        public AudioClip clip
        {
            get { return m_Clip; }
            set { m_Clip = value; }
        }

        public bool isPlaying
        {
            get { return playing; }
        }

        // Clips given to PlayOneShot, oldest first.
        public List<AudioClip> playedOneShots { get; } = new List<AudioClip>();

        public void Play()
        {
            playing = m_Clip != null;
            paused = false;
        }

        public void Stop()
        {
            playing = false;
            paused = false;
        }

        public void Pause()
        {
            paused = playing;
            playing = false;
        }

        public void UnPause()
        {
            if (paused)
            {
                playing = true;
                paused = false;
            }
        }

        public void PlayOneShot(AudioClip clip)
        {
            playedOneShots.Add(clip);
        }
    }
}
