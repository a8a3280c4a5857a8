/*
 * Defines four stop kinds: none, pause, stop before cut, abort.
 */
namespace Plugin.SEM.Infrastructure
{
  public enum StopType
  {
    None,
    Pause,
    StopBeforeCut,
    Abort
  }
}
