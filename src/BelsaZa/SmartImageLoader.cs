/*
 * Wraps the Universal Image Loader library to display images by URL in image views.
 * InitializeUniversalImageLoader must run once before either DisplayImage overload. Each URL first
 * goes through the shared URL handler. The overload without a callback fades in an image the first
 * time its URI loads. The overload with a callback forwards only load completion to the caller.
 */
using System;

using Android.Widget;
using Android.Graphics;
using Android.Views;

using Com.Nostra13.Universalimageloader.Core;
using Com.Nostra13.Universalimageloader.Core.Display;
using Com.Nostra13.Universalimageloader.Core.Listener;

namespace BelsaZa
{
    public class SmartImageLoader
    {
        public static void DisplayImage(string imageUrl, ImageView imageView)
        {
            var url = RenriTec.ImageLoading.SpecialUrlHandler.ReplaceUrlIfNecessary(imageUrl);
            ImageLoader.Instance.DisplayImage(url, imageView, new ImageDisplayAnimator());
        }

        public static void DisplayImage(string imageUrl, ImageView imageView, Action<string, View, Bitmap> callback)
        {
            var url = RenriTec.ImageLoading.SpecialUrlHandler.ReplaceUrlIfNecessary(imageUrl);
            var listener = new ImageLoadingListenerWrapper(callback);
            ImageLoader.Instance.DisplayImage(url, imageView, listener);
        }


        public static void InitializeUniversalImageLoader(Android.Content.Context context)
        {
            var displayOptions = new DisplayImageOptions.Builder()
            .CacheInMemory()
            .CacheOnDisc()
            .ImageScaleType(Com.Nostra13.Universalimageloader.Core.Assist.ImageScaleType.Exactly)
            .ResetViewBeforeLoading()
            .Build();

            var config = new ImageLoaderConfiguration.Builder(context)
            .ThreadPoolSize(Java.Lang.Runtime.GetRuntime().AvailableProcessors())
            .ThreadPriority(1)
            .WriteDebugLogs()
            .DefaultDisplayImageOptions(displayOptions)
            .Build();
            ImageLoader.Instance.Init(config);
        }


        public SmartImageLoader() { }
    }

    class ImageDisplayAnimator : SimpleImageLoadingListener
    {
        /// <summary>
        /// Static, so it is shared by every animator and remembers each distinct URI for the life
        /// of the process.
        /// </summary>
        static System.Collections.Generic.List<string> alreadyLoaded = new System.Collections.Generic.List<string>();

        public override void OnLoadingComplete(string imageUri, View view, Bitmap loadedImage)
        {
            // A failed or empty load has no bitmap and skips the animation; the view must be an
            // ImageView for the cast.
            if (loadedImage != null)
            {
                var imageView = (ImageView)view;
                AnimateImageOnFirstLoad(imageUri, imageView);
            }
        }

        void AnimateImageOnFirstLoad(string imageUri, ImageView imageView)
        {
            // Only a URI's first completed load fades in over 500 ms; later loads of the same URI,
            // often from cache, show without animation.
            if (!alreadyLoaded.Contains(imageUri))
            {
                alreadyLoaded.Add(imageUri);
                FadeInBitmapDisplayer.Animate(imageView, 500);
            }
        }
    }

    class ImageLoadingListenerWrapper : SimpleImageLoadingListener
    {
        Action<string, View, Bitmap> callback;

        public ImageLoadingListenerWrapper(Action<string, View, Bitmap> callback)
        {
            this.callback = callback;
        }

        public override void OnLoadingComplete(string imageUri, View imageView, Bitmap loadedImage)
        {
            // Completion is the only event forwarded; failures and cancellations use the base
            // class's empty handlers and never reach the callback.
            callback(imageUri, imageView, loadedImage);
        }
    }
}
