/*
 * Hides the soft keyboard when a view loses focus.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;


namespace BelsaZa
{
    public class HideKeyboardOnTouchListener : Java.Lang.Object, View.IOnFocusChangeListener
    {
        Context context;

        public HideKeyboardOnTouchListener(Context context)
        {
            this.context = context;
        }

        /// <summary>
        /// Only losing focus does anything; gaining focus leaves the keyboard as it is.
        /// </summary>
        public void OnFocusChange(View v, bool hasFocus)
        {
            if (!hasFocus)
            {
                HideKeyboard(v);
            }
        }

        public void HideKeyboard(View view)
        {
            InputMethodManager inputMethodManager = (InputMethodManager)context.GetSystemService(Context.InputMethodService);
            // The view's window token identifies which window's keyboard to close; flag 0 means no
            // extra hide options.
            inputMethodManager.HideSoftInputFromWindow(view.WindowToken, 0);
        }
    }
}
