/*
 * Declares the parameterless void callback type that IValueChanged's event uses.
 */
namespace Plugin.SEM.Infrastructure
{
  public delegate void ValueChangedDelegate();
}
