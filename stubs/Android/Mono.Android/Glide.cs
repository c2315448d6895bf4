// Stand-in for the Glide image loader (Xamarin.Android.Glide): the calls the native cells make. No
// pixels here: Into shows the address in the view as its image.
using Android.Content;
using Android.Graphics.Drawables;
using Android.Widget;
using Bumptech.Glide.Load.Engine;
using Bumptech.Glide.Request;

namespace Bumptech.Glide
{
    public class Glide
    {
        public static RequestManager With(Context context)
        {
            return new RequestManager();
        }
    }

    public class RequestManager
    {
        public RequestBuilder Load(string model)
        {
            return new RequestBuilder(model);
        }

        /// <summary>
        /// Loads here end at once, so clearing leaves the view without the loaded image.
        /// </summary>
        public void Clear(ImageView view)
        {
            view.SetImageDrawable(null);
        }
    }

    public class RequestBuilder
    {
        private readonly string model;

        internal RequestBuilder(string model)
        {
            this.model = model;
        }

        public RequestOptions Options { get; private set; }

        public RequestBuilder Apply(RequestOptions options)
        {
            Options = options;
            return this;
        }

        public void Into(ImageView view)
        {
            view.SetImageDrawable(new BitmapDrawable(model));
        }
    }
}

namespace Bumptech.Glide.Request
{
    public class RequestOptions
    {
        public DiskCacheStrategy DiskCacheStrategy { get; private set; }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public RequestOptions SetDiskCacheStrategy(DiskCacheStrategy strategy)
        {
            DiskCacheStrategy = strategy;
            return this;
        }

        public RequestOptions Override(int width, int height)
        {
            Width = width;
            Height = height;
            return this;
        }
    }
}

namespace Bumptech.Glide.Load.Engine
{
    public class DiskCacheStrategy
    {
        public static readonly DiskCacheStrategy All = new DiskCacheStrategy();
    }
}
