using Xamarin.Forms;

namespace Peltabex.Lib
{

  /// <summary>
  /// Fired just after app startup.
  /// 
  /// Generally it means the app has just become foregrounded and should attempt to resume whatever
  /// it was doing at the time it entered an inactive state.
  /// </summary>
  public class AppStartMessage : TinyMessenger.TinyMessageBase
  {
    /// <summary>
    /// Carries only the sender; subscribers react to the message type alone.
    /// </summary>
    public AppStartMessage(object sender) : base(sender) { }
  }

  /// <summary>
  /// Fired whenever an app has just resumed from a suspended state (often due to the Home button)
  /// </summary>
  public class AppResumeMessage : TinyMessenger.TinyMessageBase
  {
    /// <summary>
    /// Separate from AppStartMessage so a resume can be handled apart from a cold start.
    /// </summary>
    public AppResumeMessage(object sender) : base(sender) { }
  }

  /// <summary>
  /// Fired when an app reports the os operating system has activated app
  /// </summary>
  public class AppActivatedMessage : TinyMessenger.TinyMessageBase
  {
    /// <summary>
    /// Activation and suspension are reported by the platform and may arrive apart from the start
    /// and resume messages.
    /// </summary>
    public AppActivatedMessage(object sender) : base(sender) { }
  }

  /// <summary>
  /// Fired when an app reports the os operating system has deactivated app
  /// </summary>
  public class AppSuspendedMessage : TinyMessenger.TinyMessageBase
  {
    public AppSuspendedMessage(object sender) : base(sender) { }
  }

  /// <summary>
  /// Fired when the main page of the app changes
  /// </summary>
  public class MainPageChangedMessage : TinyMessenger.TinyMessageBase
  {
    public Page Page { get; private set; }
    /// <summary>
    /// Page is set once here and is read-only to subscribers.
    /// </summary>
    public MainPageChangedMessage(object sender, Page page) : base(sender) { Page = page; }
  }

  /// <summary>
  /// Fired when the device locale changes
  /// </summary>
  public class DeviceLocaleChangedMessage : TinyMessenger.TinyMessageBase
  {
    /// <summary>
    /// Carries no locale data; subscribers must read the current locale themselves.
    /// </summary>
    public DeviceLocaleChangedMessage(object sender) : base(sender) { }
  }

  /// <summary>
  /// Broadcast when a significant time change occurs
  /// </summary>
  public class SignificantTimeChangeMessage : TinyMessenger.TinyMessageBase
  {
    /// <summary>
    /// Carries no time value; subscribers must recompute anything that depends on the clock.
    /// </summary>
    public SignificantTimeChangeMessage(object sender) : base(sender) { }

  }
}
