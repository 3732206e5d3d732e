/*
 * Builds its children from a bound collection: each item in ItemSource gets a fresh view from
 * ItemTemplate, with the item as that view's binding context. Populate rebuilds every child. It
 * runs when either bindable property or the binding context changes. When IsItemSelectable is set,
 * each generated view gets a tap recognizer, and a tap raises ItemSelected carrying the tapped
 * view's binding context.
 */
using System.Collections;

namespace NordaVo.Controls;

public class CustomFlexLayout : FlexLayout
{
    public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(
        nameof(ItemTemplate),
        typeof(DataTemplate),
        typeof(CustomFlexLayout),
        default,
        BindingMode.TwoWay);


    public static readonly BindableProperty ItemSourceProperty = BindableProperty.Create(
        nameof(ItemSource),
        typeof(IEnumerable),
        typeof(CustomFlexLayout),
        default,
        BindingMode.TwoWay);


    public DataTemplate ItemTemplate
    {
        get => (DataTemplate)GetValue(ItemTemplateProperty);
        set => SetValue(ItemTemplateProperty, value);
    }

    public IEnumerable ItemSource
    {
        get => (IEnumerable)GetValue(ItemSourceProperty);
        set => SetValue(ItemSourceProperty, value);
    }

    /// <summary>
    /// Read only inside Populate, so a change takes effect on the next rebuild and does not touch
    /// views already built.
    /// </summary>
    public bool IsItemSelectable { get; set; }

    protected override void OnPropertyChanged(string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);

        if (propertyName == ItemTemplateProperty.PropertyName
            || propertyName == ItemSourceProperty.PropertyName)
        {
            Populate();
        }
    }

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();
        Populate();
    }

    public void Populate()
    {
        // Nothing is cleared while either value is null, so resetting the source to null leaves
        // the previous children in place.
        if (ItemSource is null || ItemTemplate is null)
        {
            return;
        }

        // Clearing first keeps each rebuild from appending a second copy of the views.
        Children.Clear();

        foreach (var item in ItemSource)
        {
            // If the template yields something that is not a View, the method returns at once and
            // items later in the source get no view.
            if (ItemTemplate.CreateContent() is not View view)
            {
                return;
            }

            view.BindingContext = item;

            if (IsItemSelectable)
            {
                var tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.Tapped += OnItemTapped;
                view.GestureRecognizers.Add(tapGestureRecognizer);
            }

            Children.Add(view);
        }
    }

    public event EventHandler<TappedEventArgs> ItemSelected;

    private void OnItemTapped(object sender, EventArgs e)
    {
        if (sender is not View view)
        {
            return;
        }

        // The sender is the tapped view, so its binding context is the source item the view was
        // built for.
        ItemSelected?.Invoke(this, new TappedEventArgs(view.BindingContext));
    }
}
