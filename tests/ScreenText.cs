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

        /// <summary>Taps the text, or the nearest area around it above that takes a tap.</summary>
        public static string Tap(string screen, string text)
        {
            var lines = screen.Split('\n');
            int at = Array.FindIndex(lines, l => l.Contains(text));
            if (at < 0)
                throw new InvalidOperationException($"'{text}' is not on the screen:\n{screen}");
            while (at > 0 && !lines[at].EndsWith("(tap)"))
                at--;
            return Screen.Do("tap " + lines[at].Split(' ')[0]);
        }

        public static string Type(string screen, string field, string value) => Screen.Do($"type {Number(screen, field)} {value}");
    }
}
