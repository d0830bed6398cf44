/*
 * Shakes a visual element sideways with a shrinking back-and-forth animation.
 */
using Plugin.Settings;
using Xamarin.Forms;

namespace Peltabex.Lib
{
  public static class ViewWiggleExtension
  {

    /// <summary>
    /// Adds a "wiggle" animation
    /// </summary>
    public static void Wiggle(this VisualElement view)
    {
      Animation wiggleAnimation = new Animation();
      var last = 1.0;
      // Splits the run into seven equal segments, each about 0.143 of the timeline.
      var _ = 7;

      // Offsets go 0, -10, 10, -8, 6, -4, 2, 0, scaled by last, so the swing decays and ends at
      // rest.
      wiggleAnimation.Add(0, 1.0 / _, new Animation((x) => view.TranslationX = x, 0, -last * 10));
      wiggleAnimation.Add(1.0 / _, 2.0 / _, new Animation((x) => view.TranslationX = x, -last * 10, last * 10));
      wiggleAnimation.Add(2.0 / _, 3.0 / _, new Animation((x) => view.TranslationX = x, last * 10, -last * 8));
      wiggleAnimation.Add(3.0 / _, 4.0 / _, new Animation((x) => view.TranslationX = x, -last * 8, last * 6));
      wiggleAnimation.Add(4.0 / _, 5.0 / _, new Animation((x) => view.TranslationX = x, last * 6, -last * 4));
      wiggleAnimation.Add(5.0 / _, 6.0 / _, new Animation((x) => view.TranslationX = x, -last * 4, last * 2));
      wiggleAnimation.Add(6.0 / _, 1.0, new Animation((x) => view.TranslationX = x, last * 2, 0));

      // Runs for 750 ms in 16 ms steps, with CubicOut easing applied across the whole timeline.
      wiggleAnimation.Commit(view, $"Wiggle", rate: 16, length: 750, easing: Easing.CubicOut);
    }

  }
}
