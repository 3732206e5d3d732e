/*
 * Lets CustomScrollView switch scrolling and scroll bars on and off on Android. The renderer
 * subscribes to the element's PropertyChanged and, on any change, copies the horizontal and
 * vertical scroll bar flags onto itself and its first child. Touch handling is cut short whenever
 * IsScrollEnabled is false.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using NordaVo.Controls;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(CustomScrollView), typeof(NordaVo.Droid.Renderers.CustomScrollViewRenderer))]
namespace NordaVo.Droid.Renderers
{
    public class CustomScrollViewRenderer : ScrollViewRenderer
    {
        public CustomScrollViewRenderer(Context context) : base(context)
        {
        }
        protected override void OnElementChanged(VisualElementChangedEventArgs e)
        {
            base.OnElementChanged(e);

            if (e == null || e.NewElement == null)
            {
                return;
            }

            // The handler moves from the old element to the new one, so only the current element
            // drives this renderer.
            if (e.OldElement != null)
            {
                e.OldElement.PropertyChanged -= OnElementPropertyChanged;
            }
            e.NewElement.PropertyChanged += OnElementPropertyChanged;

        }
        protected void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                if (!(Element is CustomScrollView ScrollView))
                {
                    return;
                }

                this.HorizontalScrollBarEnabled = ScrollView.IsHorizontalScrollBarEnabled;
                this.VerticalScrollBarEnabled = ScrollView.IsVerticalScrollBarEnabled;

                // The same flags also go to the first child view when one exists, so any scroll
                // bars it draws follow the element's settings.
                if (this.ChildCount > 0 && this.GetChildAt(0) != null)
                {
                    this.GetChildAt(0).HorizontalScrollBarEnabled = ScrollView.IsHorizontalScrollBarEnabled;
                    this.GetChildAt(0).VerticalScrollBarEnabled = ScrollView.IsVerticalScrollBarEnabled;
                }
            }
            catch (Exception ex)
            {
            }

        }
        public override bool OnTouchEvent(MotionEvent ev)
        {
            // Returning false both here and in OnInterceptTouchEvent means the view neither
            // consumes nor steals touches. Children still receive them, but no scrolling happens.
            if (Element is CustomScrollView customScrollView && !customScrollView.IsScrollEnabled)
            {
                return false;
            }

            return base.OnTouchEvent(ev);
        }
        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            if (Element is CustomScrollView ScrollView && !ScrollView.IsScrollEnabled)
            {
                return false;
            }

            return base.OnInterceptTouchEvent(ev);
        }
        public override void OnAttachedToWindow()
        {
            // An ObjectDisposedException thrown by the base attach is swallowed rather than
            // propagated.
            try
            {
                base.OnAttachedToWindow();
            }
            catch (ObjectDisposedException)
            {
                // ignore
            }
        }
    }
}
