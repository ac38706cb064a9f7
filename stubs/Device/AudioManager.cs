// Stand-in for the sound device: no sound is played; each clip is logged with its channel and
// kept as what that channel plays until Stop.
using System.Collections.Generic;
using Core.Debugging;
using Core.Utils;

namespace Core.Audio
{
    public class AudioManager : MonoSingleton<AudioManager>
    {
        private readonly Dictionary<int, string> m_playing = new Dictionary<int, string>();

        public void PlayOneShot(string clip, int channel = 0)
        {
            m_playing[channel] = clip;
            Debugger.Log("Play " + clip + " on channel " + channel, Debugger.Severity.MESSAGE, (int)Debugger.Feature.AUDIO);
        }

        public void Stop(int channel)
        {
            string clip;
            m_playing.TryGetValue(channel, out clip);
            m_playing.Remove(channel);
            Debugger.Log("Stop channel " + channel + (clip != null ? " (" + clip + ")" : " (silent)"), Debugger.Severity.MESSAGE, (int)Debugger.Feature.AUDIO);
        }
    }
}
