/*
 * Declares a parameterless change notification event for the types that implement it.
 */
namespace Plugin.SEM.Infrastructure
{
  public interface IValueChanged
  {
    event ValueChangedDelegate ValueChanged;
  }
}
