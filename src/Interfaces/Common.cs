using System;

namespace Plugin.SEM.Interfaces
{
    public class Pair<T>
    {
        public Pair(T x, T y)
        {
            X = x;
            Y = y;
        }

        public T X { get; }

        public T Y { get; }
    }

    public static class PluginGuidHolder
    {
        public static readonly Guid Guid = new Guid("e2eea0fb-b02c-4cc7-8b7e-7d4da6ca9329");
        public const string ShortName = "SEM";
    }

    public static class EnumUtils
    {
        /// <summary>
        /// The member names of <typeparamref name="T"/>, in declaration order.
        /// </summary>
        public static string[] GetStringValues<T>() where T : Enum
        {
            return Enum.GetNames(typeof(T));
        }
    }

    public enum SemPluginState
    {
        Idle,
        Running,
        Paused,
        Aborted
    }

    /// <summary>
    /// States of the plug-in that other parts read; S is the one shared instance.
    /// </summary>
    public class PublicStates
    {
        public static readonly PublicStates S = new PublicStates();

        public readonly PublicState<bool> SBFIJob_IsRunning = new PublicState<bool>();
    }

    public class PublicState<T>
    {
        public T V { get; set; }
    }
}
