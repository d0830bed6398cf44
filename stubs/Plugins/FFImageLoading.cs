// Stand-in for FFImageLoading (Xamarin.FFImageLoading.Forms and .Transformations): the cached image view is a
// plain Xamarin.Forms Image that keeps the placeholders and transformations it is given; nothing is drawn.
using System.Collections.Generic;
using Xamarin.Forms;

namespace FFImageLoading.Work
{
    public interface ITransformation { }
}

namespace FFImageLoading.Transformations
{
    public class CircleTransformation : FFImageLoading.Work.ITransformation { }
}

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public bool DownsampleToViewSize { get; set; }
        public ImageSource LoadingPlaceholder { get; set; }
        public ImageSource ErrorPlaceholder { get; set; }
        public List<FFImageLoading.Work.ITransformation> Transformations { get; set; }
    }
}

namespace FFImageLoading.Forms.Platform
{
    public class CachedImageRenderer
    {
        public static void Init(bool? enableFastRenderer) { }
    }
}
