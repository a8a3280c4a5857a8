/*
 * Kinds of alignment that select the folder for aligning data.
 */
namespace Plugin.SEM.Interfaces.Enums
{
    public enum AligningType
    {
        VSAlign,
        VSRealign,
        VSAll,
        SatLive,
        SatOffline,
        SatShrink,
        SatAll
    }
}
