// Stand-in for Universal Image Loader (Com.Nostra13.Universalimageloader.Core, .Assist, .Display,
// .Listener): fetches the image URL over HTTP, keeps it in memory when the options say so, and sets
// the bitmap on the ImageView on the main thread, then tells the listener.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Com.Nostra13.Universalimageloader.Core.Assist;
using Com.Nostra13.Universalimageloader.Core.Listener;

namespace Com.Nostra13.Universalimageloader.Core
{
    public class DisplayImageOptions : Java.Lang.Object
    {
        internal bool CacheInMemory { get; private set; }
        internal bool ResetViewBeforeLoading { get; private set; }

        public class Builder
        {
            readonly DisplayImageOptions options = new DisplayImageOptions();

            public Builder CacheInMemory() { options.CacheInMemory = true; return this; }
            /// <summary>The stand-in keeps no disc cache.</summary>
            public Builder CacheOnDisc() => this;
            /// <summary>
            /// The scale type is ignored here; Universal Image Loader uses it to scale the decoded
            /// image to the view.
            /// </summary>
            public Builder ImageScaleType(ImageScaleType scaleType) => this;
            public Builder ResetViewBeforeLoading() { options.ResetViewBeforeLoading = true; return this; }
            public DisplayImageOptions Build() => options;
        }
    }

    public class ImageLoaderConfiguration : Java.Lang.Object
    {
        internal int ThreadPoolSize { get; private set; } = 3;
        internal DisplayImageOptions DefaultDisplayImageOptions { get; private set; } = new DisplayImageOptions();

        public class Builder
        {
            readonly ImageLoaderConfiguration configuration = new ImageLoaderConfiguration();

            public Builder(Context context) { }

            public Builder ThreadPoolSize(int threadPoolSize) { configuration.ThreadPoolSize = threadPoolSize; return this; }
            /// <summary>
            /// Thread priority and debug logging are ignored here; the library applies them to its
            /// loading threads and log.
            /// </summary>
            public Builder ThreadPriority(int threadPriority) => this;
            public Builder WriteDebugLogs() => this;
            public Builder DefaultDisplayImageOptions(DisplayImageOptions options) { configuration.DefaultDisplayImageOptions = options; return this; }
            public ImageLoaderConfiguration Build() => configuration;
        }
    }

    public class ImageLoader : Java.Lang.Object
    {
        static readonly HttpClient http = new HttpClient();
        /// <summary>
        /// This cache grows without limit, unlike the library's memory cache, which evicts images
        /// by size.
        /// </summary>
        readonly Dictionary<string, Bitmap> memoryCache = new Dictionary<string, Bitmap>();
        // The URL each view shows last, so a reused view does not get an older request's image.
        readonly ConditionalWeakTable<ImageView, string> requested = new ConditionalWeakTable<ImageView, string>();
        ImageLoaderConfiguration configuration;
        SemaphoreSlim loaders;

        public static ImageLoader Instance { get; } = new ImageLoader();

        /// <summary>
        /// A second Init here replaces the configuration and the loader limit, unlike the library,
        /// which keeps its first configuration and only logs a warning.
        /// </summary>
        public void Init(ImageLoaderConfiguration configuration)
        {
            this.configuration = configuration;
            loaders = new SemaphoreSlim(configuration.ThreadPoolSize);
        }

        public void DisplayImage(string uri, ImageView imageView, IImageLoadingListener listener)
        {
            if (configuration == null) throw new InvalidOperationException("ImageLoader must be init with configuration before using");
            var options = configuration.DefaultDisplayImageOptions;
            requested.AddOrUpdate(imageView, uri);
            Bitmap cached;
            lock (memoryCache) memoryCache.TryGetValue(uri ?? "", out cached);
            if (cached != null)
            {
                imageView.SetImageBitmap(cached);
                listener?.OnLoadingComplete(uri, imageView, cached);
                return;
            }
            if (options.ResetViewBeforeLoading) imageView.SetImageBitmap(null);
            Task.Run(async () =>
            {
                Bitmap bitmap;
                await loaders.WaitAsync().ConfigureAwait(false);
                try
                {
                    bitmap = Decode(await http.GetByteArrayAsync(uri).ConfigureAwait(false));
                }
                catch (Exception ex)
                {
                    // A failed load is only logged here; the library also reports it to the
                    // listener's OnLoadingFailed.
                    Android.Util.Log.Error("ImageLoader", "loading " + uri + " failed: " + ex.Message);
                    return;
                }
                finally
                {
                    loaders.Release();
                }
                if (options.CacheInMemory) lock (memoryCache) memoryCache[uri] = bitmap;
                Android.App.Phone.Post(() =>
                {
                    if (!requested.TryGetValue(imageView, out var latest) || latest != uri) return;
                    imageView.SetImageBitmap(bitmap);
                    listener?.OnLoadingComplete(uri, imageView, bitmap);
                });
            });
        }

        /// <summary>Reads the size from the PNG header (the server's images are PNG).</summary>
        static Bitmap Decode(byte[] data)
        {
            if (data.Length <= 24 || data[0] != 0x89 || data[1] != 'P') throw new FormatException("not a PNG image");
            return new Bitmap(data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19], data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23]);
        }
    }
}

namespace Com.Nostra13.Universalimageloader.Core.Assist
{
    public enum ImageScaleType { Exactly }
}

namespace Com.Nostra13.Universalimageloader.Core.Display
{
    public class FadeInBitmapDisplayer : Java.Lang.Object
    {
        /// <summary>The stand-in renderer draws no animation; the image is already shown.</summary>
        public static void Animate(View imageView, int durationMillis) { }
    }
}

namespace Com.Nostra13.Universalimageloader.Core.Listener
{
    public interface IImageLoadingListener
    {
        void OnLoadingComplete(string imageUri, View view, Bitmap loadedImage);
    }

    public class SimpleImageLoadingListener : Java.Lang.Object, IImageLoadingListener
    {
        public virtual void OnLoadingComplete(string imageUri, View view, Bitmap loadedImage) { }
    }
}
