/*
 * Renders BorderlessEntry on Android as an EditText with no padding, no selection menu and a
 * background that is either removed or tinted. Focus changes recolor bordered entries and are
 * forwarded to NotifyEntryFocused or NotifyEntryUnfocused. The return key's label comes from
 * KeypadReturnType, and pressing it raises OnKeypadReturnKeyTapped. Later changes to the border or
 * the invalid color are applied through OnElementPropertyChanged.
 */
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Java.Lang;
using NordaVo.Controls;
using NordaVo.Model;
using NordaVo.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using EventArgs = System.EventArgs;
using Color = Xamarin.Forms.Color;

[assembly: ExportRenderer(typeof(BorderlessEntry), typeof(NordaVo.Droid.Renderers.BorderlessEntryRenderer))]
namespace NordaVo.Droid.Renderers
{
    public class BorderlessEntryRenderer : EntryRenderer
    {
        public BorderlessEntryRenderer(Android.Content.Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            // Control is null before the native view exists, and NewElement is null when the
            // renderer is detached, so there is nothing to configure in either case.
            if (Control == null || e.NewElement == null)
            {
                return;
            }

            // Callback refuses to create an action mode, so selecting text shows no cut, copy or
            // paste menu; with long clicks also disabled, pressing cannot open it either.
            Control.CustomSelectionActionModeCallback = new Callback();
            Control.LongClickable = false;
            Control.SetPadding(0, 0, 0, 0);
            // The handler is detached first so that a reused renderer attaches it only once.
            Control.FocusChange -= OnControlFocusChanged;
            Control.FocusChange += OnControlFocusChanged;

            SetEntryReturnKeyProperties();

            // A borderless entry loses its background drawable and with it the underline, while a
            // bordered one starts in the INPUT_NORMAL color.
            if (Element is BorderlessEntry borderControl && borderControl.IsBorderLess)
            {
                Control.Background = null;
            }
            else
            {
                ApplyColor(Color.FromHex(Constants.Colors.INPUT_NORMAL));
            }
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (!(sender is BorderlessEntry control))
            {
                return;
            }

            // Only a true IsBorderLess removes the background here; a false value leaves the
            // current background as it is.
            if (e.PropertyName == BorderlessEntry.IsBorderLessPropertyChanged)
            {
                if (control.IsBorderLess)
                {
                    Control.Background = null;
                }
            }
            else if (e.PropertyName == BorderlessEntry.InValidColorPropertyChanged)
            {
                // The underline is tinted with InValidColor until a focus change on a bordered
                // entry paints over it.
                ApplyColor(control.InValidColor);
            }
        }

        private void OnControlFocusChanged(object sender, FocusChangeEventArgs e)
        {
            if (!(Element is BorderlessEntry control))
            {
                return;
            }

            if (!control.IsBorderLess)
            {
                // A bordered entry gets one color while focused and another once focus leaves,
                // replacing any invalid color set earlier.
                ApplyColor(Color.FromHex(e.HasFocus ? "#3D9B35" : "#616365"));
            }

            if (e.HasFocus)
            {
                control.NotifyEntryFocused(new FocusEventArgs(control, true));
            }
            else
            {
                control.NotifyEntryUnfocused(new FocusEventArgs(control, true));
            }
        }

        private void SetEntryReturnKeyProperties()
        {
            var control = Element;

            if (!(control is BorderlessEntry entryControl))
            {
                return;
            }

            SetReturnType(entryControl.KeypadReturnType);

            Control.EditorAction -= OnControlEditorAction;
            Control.EditorAction += OnControlEditorAction;
        }

        private void OnControlEditorAction(object sender, TextView.EditorActionEventArgs args)
        {
            if (!(Element is BorderlessEntry entryControl))
            {
                return;
            }

            // With Next, the entry keeps focus and the keyboard. Every other return type unfocuses
            // the element and hides the keyboard before the tap is reported.
            if (entryControl.KeypadReturnType != KeypadReturnType.Next)
            {
                entryControl.Unfocus();
                IocContainer.Instance.Resolve<IUtilities>().DismissKeyboard();
            }

            entryControl.OnKeypadReturnKeyTapped();
        }

        /// <summary>
        /// Sets both the IME action and its visible label: Next gives Next, Search gives Go, and
        /// any other value gives Done.
        /// </summary>
        private void SetReturnType(KeypadReturnType type)
        {
            switch (type)
            {
                case KeypadReturnType.Next:
                    Control.ImeOptions = ImeAction.Next;
                    Control.SetImeActionLabel("Next", ImeAction.Next);
                    break;
                case KeypadReturnType.Search:
                    Control.ImeOptions = ImeAction.Go;
                    Control.SetImeActionLabel("Go", ImeAction.Go);
                    break;
                default:
                    Control.ImeOptions = ImeAction.Done;
                    Control.SetImeActionLabel("Done", ImeAction.Done);
                    break;
            }
        }

        private void ApplyColor(Color color)
        {
            var borderColor = color.ToAndroid();

            // On SDK 21 and later the background is tinted through a color state list; earlier
            // versions put a color filter straight on the background drawable. In both cases
            // SrcAtop keeps the drawable's shape and paints the color over it.
            if ((int)Build.VERSION.SdkInt >= 21)
            {
                Control.BackgroundTintList = ColorStateList.ValueOf(borderColor);
                Control.BackgroundTintMode = PorterDuff.Mode.SrcAtop;
            }
            else
            {
                Control.Background.SetColorFilter(borderColor, PorterDuff.Mode.SrcAtop);
            }
        }
    }
    /// <summary>
    /// Its OnCreateActionMode returns false, which stops the text-selection menu from appearing.
    /// </summary>
    public class Callback : Java.Lang.Object, ActionMode.ICallback
    {
        public bool OnActionItemClicked(ActionMode mode, IMenuItem item)
        {
            return false;
        }
        public bool OnCreateActionMode(ActionMode mode, IMenu menu)
        {
            return false;
        }
        public void OnDestroyActionMode(ActionMode mode)
        { }
        public bool OnPrepareActionMode(ActionMode mode, IMenu menu)
        {
            return false;
        }
    }
}
