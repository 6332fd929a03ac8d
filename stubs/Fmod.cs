// Stand-in for FMOD, an audio device that cannot run here: no sound, but events keep their state
// and each start and stop prints one line with path, volume and pitch.
using System.Globalization;

namespace FMOD
{
    public enum RESULT { OK, ERR_INVALID_HANDLE }
}

namespace FMOD.Studio
{
    public enum STOP_MODE { ALLOWFADEOUT, IMMEDIATE }
    public enum PLAYBACK_STATE { PLAYING, STOPPED }

    public struct EventInstance
    {
        class Sound
        {
            public string path;
            public float volume = 1f, pitch = 1f;
            public bool playing, released;
            public Dictionary<string, float> parameters = new();
            public Dictionary<int, float> byIndex = new();
        }

        static readonly Dictionary<int, Sound> live = new();
        static int last;
        int handle;

        internal static EventInstance Create(string path)
        {
            live[++last] = new Sound { path = path };
            return new EventInstance { handle = last };
        }

        // A default or freed instance holds no sound: every call says so and does nothing.
        Sound Get(out RESULT result)
        {
            live.TryGetValue(handle, out var s);
            result = s == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
            return s;
        }

        static void Print(string what, Sound s) => Console.WriteLine(string.Format(CultureInfo.InvariantCulture,
            "FMOD {0} {1} volume {2:0.##} pitch {3:0.##}", what, s.path, s.volume, s.pitch));

        public RESULT start()
        {
            var s = Get(out var r);
            if (s != null)
            {
                // Nothing here ever ends a sound, so a started one-shot stays playing, and stays
                // in the table even after release, until stop is called. In FMOD it finishes and
                // frees itself.
                s.playing = true;
                Print("start", s);
            }
            return r;
        }

        /// <summary>
        /// The mode is ignored and the stop is immediate, unlike FMOD, where ALLOWFADEOUT lets the
        /// event fade out first.
        /// </summary>
        public RESULT stop(STOP_MODE mode)
        {
            var s = Get(out var r);
            if (s != null && s.playing)
            {
                s.playing = false;
                Print("stop", s);
            }
            if (s != null && s.released) live.Remove(handle);
            return r;
        }

        // A released sound frees itself once it is no longer playing.
        public RESULT release()
        {
            var s = Get(out var r);
            if (s != null)
            {
                s.released = true;
                if (!s.playing) live.Remove(handle);
            }
            return r;
        }

        public RESULT getPlaybackState(out PLAYBACK_STATE state)
        {
            var s = Get(out var r);
            state = s != null && s.playing ? PLAYBACK_STATE.PLAYING : PLAYBACK_STATE.STOPPED;
            return r;
        }

        public RESULT setVolume(float volume)
        {
            var s = Get(out var r);
            if (s != null) s.volume = volume;
            return r;
        }

        public RESULT getVolume(out float volume, out float finalvolume)
        {
            var s = Get(out var r);
            volume = finalvolume = s?.volume ?? 0f;
            return r;
        }

        public RESULT setPitch(float pitch)
        {
            var s = Get(out var r);
            if (s != null) s.pitch = pitch;
            return r;
        }

        public RESULT setParameterValue(string name, float value)
        {
            var s = Get(out var r);
            if (s != null) s.parameters[name] = value;
            return r;
        }

        public RESULT getParameterValue(string name, out float value, out float finalvalue)
        {
            var s = Get(out var r);
            value = finalvalue = s != null && s.parameters.TryGetValue(name, out var v) ? v : 0f;
            return r;
        }

        public RESULT setParameterValueByIndex(int index, float value)
        {
            var s = Get(out var r);
            if (s != null) s.byIndex[index] = value;
            return r;
        }
    }

    public struct Bus
    {
        static readonly Dictionary<string, float> volumes = new();
        internal string path;

        public RESULT setVolume(float volume)
        {
            volumes[path] = volume;
            return RESULT.OK;
        }

        public RESULT getVolume(out float volume, out float finalvolume)
        {
            volume = finalvolume = volumes.TryGetValue(path, out var v) ? v : 1f;
            return RESULT.OK;
        }
    }
}

namespace FMODUnity
{
    [AttributeUsage(AttributeTargets.Field)]
    public class EventRefAttribute : Attribute { }

    public static class RuntimeManager
    {
        /// <summary>
        /// Any path is accepted here, whereas FMODUnity's CreateInstance throws
        /// EventNotFoundException for a path that no loaded bank holds.
        /// </summary>
        public static FMOD.Studio.EventInstance CreateInstance(string path) => FMOD.Studio.EventInstance.Create(path);
        public static FMOD.Studio.Bus GetBus(string path) => new FMOD.Studio.Bus { path = path };
    }
}
