/*
 * Lists every SemPluginState value as strings.
 */
namespace Plugin.SEM.Infrastructure
{
    using Plugin.SEM.Interfaces;

    public static class SemPluginStateStates
    {
        public static string[] GetPossibleStates()
        {
            return EnumUtils.GetStringValues<SemPluginState>();
        }
    }
}
