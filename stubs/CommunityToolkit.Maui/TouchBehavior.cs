// Stand-in for CommunityToolkit.Maui (not served by NuGet here): the touch behavior the app attaches to
// labels: a tap runs Command, a press held for LongPressDuration runs LongPressCommand.
using System.Windows.Input;
using Microsoft.Maui.Controls;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Behaviors")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Converters")]

namespace CommunityToolkit.Maui.Behaviors
{
    /// <summary>
    /// Runs a command on a tap and another on a long press of the view it is attached to; it takes the
    /// view's binding context.
    /// </summary>
    public class TouchBehavior : Behavior<View>
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(TouchBehavior));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(TouchBehavior));
        public static readonly BindableProperty LongPressCommandProperty = BindableProperty.Create(nameof(LongPressCommand), typeof(ICommand), typeof(TouchBehavior));
        public static readonly BindableProperty LongPressCommandParameterProperty = BindableProperty.Create(nameof(LongPressCommandParameter), typeof(object), typeof(TouchBehavior));
        public static readonly BindableProperty LongPressDurationProperty = BindableProperty.Create(nameof(LongPressDuration), typeof(int), typeof(TouchBehavior), 500);

        private readonly TapGestureRecognizer tapGesture = new();
        private readonly PointerGestureRecognizer pointerGesture = new();
        private DateTime pressedAt;

        public TouchBehavior()
        {
            tapGesture.Tapped += (sender, e) =>
            {
                if (DateTime.UtcNow - pressedAt < TimeSpan.FromMilliseconds(LongPressDuration))
                {
                    Run(Command, CommandParameter);
                }
            };
            pointerGesture.PointerPressed += (sender, e) => pressedAt = DateTime.UtcNow;
            // This stub runs LongPressCommand only when the pointer is released after
            // LongPressDuration, whereas the toolkit's TouchBehavior runs it once the duration has
            // passed while the view is still pressed.
            pointerGesture.PointerReleased += (sender, e) =>
            {
                if (DateTime.UtcNow - pressedAt >= TimeSpan.FromMilliseconds(LongPressDuration))
                {
                    Run(LongPressCommand, LongPressCommandParameter);
                }
            };
        }

        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }

        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }

        public ICommand LongPressCommand { get => (ICommand)GetValue(LongPressCommandProperty); set => SetValue(LongPressCommandProperty, value); }

        public object LongPressCommandParameter { get => GetValue(LongPressCommandParameterProperty); set => SetValue(LongPressCommandParameterProperty, value); }

        public int LongPressDuration { get => (int)GetValue(LongPressDurationProperty); set => SetValue(LongPressDurationProperty, value); }

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnViewBindingContextChanged;
            bindable.GestureRecognizers.Add(tapGesture);
            bindable.GestureRecognizers.Add(pointerGesture);
        }

        protected override void OnDetachingFrom(View bindable)
        {
            bindable.BindingContextChanged -= OnViewBindingContextChanged;
            bindable.GestureRecognizers.Remove(tapGesture);
            bindable.GestureRecognizers.Remove(pointerGesture);
            base.OnDetachingFrom(bindable);
        }

        private void OnViewBindingContextChanged(object sender, EventArgs e) => BindingContext = ((View)sender).BindingContext;

        private static void Run(ICommand command, object parameter)
        {
            if (command?.CanExecute(parameter) == true)
            {
                command.Execute(parameter);
            }
        }
    }
}
