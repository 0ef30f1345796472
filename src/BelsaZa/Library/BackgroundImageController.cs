/*
 * Holds a single shared instance, set by Init, that reads the background image URL from the app
 * config once, when it is created. SetBackground applies that URL to a screen implementing
 * IBackgroundImageActivity. If no URL is known, or showing it throws, the bg_header drawable is
 * used instead. Instance is null until Init has been called.
 */
using System;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;
using BelsaZa.Activities;
using BelsaZa.Library;
using RenriTec;
using RenriTec.Controllers;

namespace BelsaZa.Library
{
    public class BackgroundImageController
    {
        private string backgroundUrl;

        public static BackgroundImageController Instance { get; private set; }

        public static void Init(string dbPath)
        {
            Instance = new BackgroundImageController(dbPath);
        }

        /// <summary>
        /// Any error while reading the config leaves backgroundUrl null, so every later
        /// SetBackground call shows the default image.
        /// </summary>
        public BackgroundImageController(string dbPath)
        {
            try
            {
                backgroundUrl = new AppConfigController(dbPath).GetBackgroundUrl();
            }
            catch(Exception ex)
            {
                IntelligentLogger.LogError("Error fetching Background Image URL from Settings", ex);
            }
        }

        public void SetBackground(IBackgroundImageActivity activity)
        {
            var imageView = activity.GetBackgroundImageView();

            // The black background shows through the half-transparent image set below, which
            // darkens it.
            imageView.SetBackgroundColor(new Color(0, 0, 0));

            if (backgroundUrl != null)
            {
                // An alpha of 128 out of 255 is about 50% opacity.
                imageView.ImageAlpha = 128;
                try
                {
                    SmartImageLoader.DisplayImage(backgroundUrl, imageView);
                }
                catch(Exception e)
                {
                    IntelligentLogger.LogError("Error setting Background image to url: " + backgroundUrl, e);
                    SetDefaultImage(imageView, activity);
                }
            }
            else
            {
                SetDefaultImage(imageView, activity);
            }
        }

        /// <summary>
        /// The default image is set at full alpha unless ImageAlpha was already lowered by the
        /// remote-URL path.
        /// </summary>
        private void SetDefaultImage(ImageView imageView, IBackgroundImageActivity activity)
        {
            Drawable drawable = activity.GetDrawable(Resource.Drawable.bg_header);
            imageView.SetImageDrawable(drawable);
        }
    }
}
