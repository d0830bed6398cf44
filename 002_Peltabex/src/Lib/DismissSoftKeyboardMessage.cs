namespace Peltabex.Lib
{
  /// <summary>
  /// Asks the platform to hide the soft keyboard (published when the main page changes).
  /// </summary>
  public class DismissSoftKeyboardMessage : TinyMessenger.TinyMessageBase
  {
    public DismissSoftKeyboardMessage(object sender) : base(sender) { }
  }
}
