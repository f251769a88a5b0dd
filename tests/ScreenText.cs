using System;
using System.Linq;
using Bravatec.Stubs;

namespace Tests
{
    /// <summary>Acts on the screen by what it shows, as a user would: the first line that holds the text.</summary>
    public static class ScreenText
    {
        public static string Number(string screen, string text)
        {
            var lines = screen.Split('\n');
            int at = Array.FindIndex(lines, l => l.Contains(text));
            if (at < 0)
                throw new InvalidOperationException($"'{text}' is not on the screen:\n{screen}");
            return lines[at].Split(' ')[0];
        }

        /// <summary>Taps the text, or the nearest area around it above that takes a tap; after names a line above it.</summary>
        public static string Tap(string screen, string text, string after = null)
        {
            var lines = screen.Split('\n');
            int from = after == null ? 0 : Array.FindIndex(lines, l => l.Contains(after));
            int at = Array.FindIndex(lines, Math.Max(0, from), l => l.Contains(text));
            if (at < 0)
                throw new InvalidOperationException($"'{text}' is not on the screen:\n{screen}");
            while (at > 0 && !lines[at].EndsWith("(tap)"))
                at--;
            return Screen.Do("tap " + lines[at].Split(' ')[0]);
        }

        /// <summary>Holds down the list row that shows the text (the nearest row above it that has context actions).</summary>
        public static string Hold(string screen, string text)
        {
            var lines = screen.Split('\n');
            int at = Array.FindIndex(lines, l => l.Contains(text));
            while (at > 0 && !lines[at].EndsWith("(hold) (tap)"))
                at--;
            return Screen.Do("hold " + lines[at].Split(' ')[0]);
        }

        /// <summary>The lines from the one holding from up to the one holding to.</summary>
        public static string Section(string screen, string from, string to)
        {
            int start = screen.IndexOf(from);
            return screen.Substring(start, screen.IndexOf(to, start) - start);
        }

        public static string Type(string screen, string field, string value) => Screen.Do($"type {Number(screen, field)} {value}");
    }
}
