// Stands in for Xam.Plugin.SimpleAudioPlayer: loads the sound and keeps play, pause and position
// state (the machine has no sound device, so nothing is heard).
using System;
using System.Diagnostics;
using System.IO;

namespace Plugin.SimpleAudioPlayer
{
    public static class CrossSimpleAudioPlayer
    {
        public static ISimpleAudioPlayer CreateSimpleAudioPlayer() => new SimpleAudioPlayerImplementation();
    }

    public interface ISimpleAudioPlayer : IDisposable
    {
        bool IsPlaying { get; }
        double CurrentPosition { get; }
        bool Load(Stream audioStream);
        bool Load(string fileName);
        void Play();
        void Pause();
        void Stop();
    }

    class SimpleAudioPlayerImplementation : ISimpleAudioPlayer
    {
        readonly Stopwatch clock = new Stopwatch();
        byte[] sound;

        public bool IsPlaying => clock.IsRunning;

        /// <summary>Seconds played since the start.</summary>
        public double CurrentPosition => clock.Elapsed.TotalSeconds;

        public bool Load(Stream audioStream)
        {
            Stop();
            using (var copy = new MemoryStream())
            {
                audioStream.CopyTo(copy);
                sound = copy.ToArray();
            }
            return sound.Length > 0;
        }

        /// <summary>A sound shipped with the app (beside its assemblies); false when there is none.</summary>
        public bool Load(string fileName)
        {
            var path = Path.Combine(AppContext.BaseDirectory, fileName);
            if (!File.Exists(path))
                return false;
            using (var stream = File.OpenRead(path))
                return Load(stream);
        }

        public void Play() { if (sound != null) clock.Start(); }
        public void Pause() => clock.Stop();
        public void Stop() => clock.Reset();
        public void Dispose() { Stop(); sound = null; }
    }
}

// A namespace the app imports without using anything from it.
namespace Plugin.SimpleAudioPlayer.Abstractions { internal static class Imported { } }
