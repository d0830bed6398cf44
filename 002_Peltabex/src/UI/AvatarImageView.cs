/*
 * Cached image for avatars, cropped to a circle, with one placeholder used both while loading and
 * on error.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using FFImageLoading.Work;
using FFImageLoading.Transformations;

namespace Peltabex.UI
{
	public class AvatarImageView : FFImageLoading.Forms.CachedImage
	{
		public AvatarImageView ()
		{
			Aspect = Aspect.AspectFit;
			DownsampleToViewSize = true;
			LoadingPlaceholder = "avatar_placeholder.png";
			ErrorPlaceholder = "avatar_placeholder.png";
			VerticalOptions = LayoutOptions.Start;
			Transformations = new List<ITransformation> {
				new CircleTransformation ()
			};
		}

		/// <summary>
		/// Sets width and height together to keep the circle round, e.g. 40 gives 40×40; the getter
		/// reports only HeightRequest.
		/// </summary>
		public double SizeRequest {
			get {
				return HeightRequest;
			}
			set {
				HeightRequest = value;
				WidthRequest = value;
			}
		}
	}
}
