/*
 * Code-behind for a collapsible card whose tap handlers change notification settings on the
 * PreferencesViewModel taken from the BindingContext. The frequency handlers set daily and weekly
 * as an exclusive pair, while the email and SMS handlers each flip their own flag independently.
 */
using System;
using NordaVo.Utility;
using NordaVo.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NordaVo.Views
{	
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CINotificationPreferencesCard : ContentView
    {
        private PreferencesViewModel PreferenceVM
        {
            // Falls back to a newly created PreferencesViewModel on every read when the
            // BindingContext is null or of another type.
            get { return BindingContext as PreferencesViewModel ?? new PreferencesViewModel(); }
        }

        public CINotificationPreferencesCard()
        {
            InitializeComponent();
        }

        void OnExpandCollapseTapped(object sender, EventArgs e)
        {
            seperator.IsVisible = !seperator.IsVisible;
            detailsGrid.IsVisible = !detailsGrid.IsVisible;
            // The icon follows the details grid's new visibility: shown gives collapse.png, hidden
            // gives expand.png.
            expandCollapseIcon.Source = detailsGrid.IsVisible? "collapse.png" : "expand.png";
        }

        void OnDailyFrequencySelected(object sender, EventArgs e)
        {
            PreferenceVM.CINotificationPreferences.IsDaily = true;
            PreferenceVM.CINotificationPreferences.IsWeekly = false;
        }

        void OnWeeklyFrequencySelected(object sender, EventArgs e)
        {
            PreferenceVM.CINotificationPreferences.IsDaily = false;
            PreferenceVM.CINotificationPreferences.IsWeekly = true;
        }

        void OnEmailSelected(object sender, EventArgs e)
        {
            PreferenceVM.CINotificationPreferences.IsEmailSelected = !PreferenceVM.CINotificationPreferences.IsEmailSelected;
        }

        void OnSMSSelected(object sender, EventArgs e)
        {
            PreferenceVM.CINotificationPreferences.IsSMSSelected = !PreferenceVM.CINotificationPreferences.IsSMSSelected;
        }
    }
}
