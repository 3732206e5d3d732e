/*
 * Lets the user edit their mobile number and shows which number notifications go to. Init reads
 * email and mobile from the cached agent profile contacts, keeps the notification preferences
 * passed as the first navigation argument, and calls FillNotificationPhoneDetails to decide
 * whether a separate notification number is shown. The save command validates the mobile and may
 * update the notification preferences. When the mobile differs from the value loaded in Init, it
 * sends a profile update, patches the cached contacts list and broadcasts an "UPDATE_CONTACT"
 * message. existingMobile is set once in Init and is the baseline that decides whether the profile
 * update is sent.
 */
using System.Windows.Input;
using CommunityToolkit.Mvvm.Messaging;
using NordaVo.Business;
using NordaVo.Models;
using NordaVo.Utilities;

namespace NordaVo.ViewModels;

public class ContactInformationViewModel : BaseViewModel
{
    #region Properties

    /// <summary>
    /// Mobile number as loaded in Init; on save, an unchanged Mobile skips the profile update call.
    /// </summary>
    private string existingMobile;
    /// <summary>
    /// Notification preferences from the first Init argument, read both by
    /// FillNotificationPhoneDetails and by the save command.
    /// </summary>
    private NotificationPreferencesDetails preferencesDetails;

    private string mobile;
    public string Mobile
    {
        get { return mobile; }
        set { SetProperty(ref mobile, value); }
    }

    private string mobileError;
    public string MobileError
    {
        get { return mobileError; }
        set { SetProperty(ref mobileError, value); }
    }

    private string notificationPhoneNumberTitle;
    public string NotificationPhoneNumberTitle
    {
        get { return notificationPhoneNumberTitle; }
        set { SetProperty(ref notificationPhoneNumberTitle, value); }
    }

    private string notificationPhoneNumber;
    public string NotificationPhoneNumber
    {
        get { return notificationPhoneNumber; }
        set { SetProperty(ref notificationPhoneNumber, value); }
    }

    private bool displayNotificationPhoneNumber;
    public bool DisplayNotificationPhoneNumber
    {
        get { return displayNotificationPhoneNumber; }
        set { SetProperty(ref displayNotificationPhoneNumber, value); }
    }

    private bool isEsiNumber;
    public bool IsEsiNumber
    {
        get { return isEsiNumber; }
        set { SetProperty(ref isEsiNumber, value); }
    }

    private string successMessage;
    public string SuccessMessage
    {
        get { return successMessage; }
        set { SetProperty(ref successMessage, value); }
    }

    #endregion Properties

    #region Methods

    public override void Init(params object[] args)
    {
        base.Init(args);

        PageTitle = "Edit Contact Info";
        HasBackNavigation = true;

        Email = Helpers.GetContact(BusinessFacade.Instance.AgentProfile.Contacts, "Email");
        // Both fields get the same stored value, so until the user edits Mobile the save command
        // treats the number as unchanged.
        existingMobile = Mobile = Helpers.GetContact(BusinessFacade.Instance.AgentProfile.Contacts, "MobilePhone");
        // Must be set before FillNotificationPhoneDetails runs, which uses it to choose between
        // the ESI number and the notification mobile.
        IsEsiNumber = AgentHandler.IsESIPhoneNumber();

        if(args.HasValidItem(true))
        {
            // The null-coalescing means a null first argument still leaves preferencesDetails
            // holding an empty object.
            preferencesDetails = (NotificationPreferencesDetails)args[0] ?? new NotificationPreferencesDetails();
        }

        // Called last because it reads Mobile, IsEsiNumber and preferencesDetails, all set above.
        FillNotificationPhoneDetails();
    }

    public override void OnAppearing()
    {
        base.OnAppearing();
        Navigator.CurrentPage = PageName.ContactInformationPage;
        AnalyticsHelper.LogScreenToGoogleAnalytics("Edit Contact Info");
    }

    /// <summary>
    /// Picks a title and formatted number for the notification phone. With no notification mobile
    /// in the preferences, nothing is shown. If the profile has an "ApprovedESITextNumber" contact
    /// and the agent is flagged as ESI, that number is used; otherwise the preferences mobile is
    /// used.
    /// </summary>
    private void FillNotificationPhoneDetails()
    {
        if (string.IsNullOrWhiteSpace(preferencesDetails.MobileNo))
        {
            DisplayNotificationPhoneNumber = false;
            return;
        }

        string esiNumber = Helpers.GetContact(BusinessFacade.Instance.AgentProfile.Contacts, "ApprovedESITextNumber");

        if (!string.IsNullOrWhiteSpace(esiNumber) && IsEsiNumber)
        {
            NotificationPhoneNumberTitle = "Approved ESI Number";
            NotificationPhoneNumber = esiNumber.ToPhoneNumberFormat();
        }
        else
        {
            NotificationPhoneNumberTitle = "Notification Mobile";
            NotificationPhoneNumber = preferencesDetails.MobileNo.ToPhoneNumberFormat();
        }

        // Both sides pass through TrimSpecialCharacters before comparing, so the extra number is
        // shown only when those forms differ from the profile mobile.
        DisplayNotificationPhoneNumber = NotificationPhoneNumber.TrimSpecialCharacters() != Mobile.TrimSpecialCharacters();
    }

    #endregion Methods

    #region Commands

    public ICommand SaveContactInfoCommand
    {
        // Created on first read and then cached, so the binding gets the same command instance
        // each time.
        get => saveContactInfoCommand ?? (saveContactInfoCommand = new Command(async () => await ExecuteSaveContactInfoCommand()));
    }

    private ICommand saveContactInfoCommand;

    /// <summary>
    /// Each validation failure sets MobileError and returns early; the finally block still resets
    /// IsLoading on every exit path.
    /// </summary>
    private async Task ExecuteSaveContactInfoCommand()
    {
        IsLoading = true;

        try
        {
            AnalyticsHelper.LogEventsToGoogleAnalytics("Contact Information", "SaveContactInfoCommand", "Update contactcs - Save");

            // Cleared first so a message from an earlier save does not stay visible after a failed
            // or no-op save.
            SuccessMessage = "";

            if (string.IsNullOrWhiteSpace(Mobile))
            {
                MobileError = "Please enter your Mobile Number";
                return;
            }

            // Length is checked on the trimmed value, so at least 10 characters must remain after
            // TrimSpecialCharacters, and the raw value must also pass IsNumeric(true).
            if (Mobile.TrimSpecialCharacters().Length < 10 || !Mobile.IsNumeric(true))
            {
                MobileError = "Please enter a valid Mobile Number";
                return;
            }

            var preferences = preferencesDetails.NotificationPreferences.CategoryList;

            // Preferences are pushed only when there are categories, a separate notification
            // number is displayed and the agent is not on an ESI number.
            // DisplayNotificationPhoneNumber still holds the comparison made in Init, not one
            // against the edited Mobile.
            if (preferences.HasValidItem(false) && DisplayNotificationPhoneNumber && !IsEsiNumber)
            {
                await PreferenceHandler.UpdateNotificationPreferences(preferences, Mobile, preferencesDetails.UserConfirmed, true);
            }

            // An unchanged mobile ends here with no profile call, no success message and no cache
            // change, even if preferences were updated above.
            if (Mobile == existingMobile)
            {
                return;
            }

            // The update request resends the existing residence and business phones, preferred
            // name and email together with the new mobile.
            string residencePhone = Helpers.GetContact(BusinessFacade.Instance.AgentProfile.Contacts, "ResidencePhone");
            string businessPhone = Helpers.GetContact(BusinessFacade.Instance.AgentProfile.Contacts, "BusinessPhone");

            UpdateAgentProfileRequest request = new UpdateAgentProfileRequest()
            {
                PreferredName = BusinessFacade.Instance.AgentProfile.ProfileInfo.PreferredName,
                Email = Email,
                BusinessPhone = businessPhone,
                ResidencePhone = residencePhone,
                MobilePhone = Mobile.TrimSpecialCharacters()
            };

            var result = await AgentHandler.UpdateAgentProfile(request);

            // A false result ends the save before the cached profile is touched or the success
            // message is set.
            if(!HandleServiceCallErrors(result))
            {
                return;
            }

            SuccessMessage = "Contact Info updated successfully!";
            // Mirrors the saved mobile into the in-memory profile: an existing "MobilePhone" entry
            // is overwritten, a missing one is appended, and an empty or invalid list is replaced
            // by a one-item list. The cache stores Mobile as typed, while the request sent the
            // trimmed form.
            if (BusinessFacade.Instance.AgentProfile.Contacts.HasValidItem(false))
            {
                List<Contact> contacts = BusinessFacade.Instance.AgentProfile.Contacts;
                Contact Mobilecontact = contacts.FirstOrDefault(item => item.ContactType == "MobilePhone");
                if (Mobilecontact == null)
                {
                    contacts.Add(new Contact()
                    {
                        ContactType = "MobilePhone",
                        ContactInfo = Mobile
                    });
                }
                else
                {
                    Mobilecontact.ContactInfo = Mobile;
                }
            }
            else
            {
                List<Contact> contacts = new List<Contact>()
                {
                    new Contact()
                    {
                        ContactType = "MobilePhone",
                        ContactInfo = Mobile
                    }
                };
                BusinessFacade.Instance.AgentProfile.Contacts = contacts;
            }

            UserActivityLogHandler.LogUserActivity(UserActivityLogType.UPDATE_CONTACT_INFO_SUCCESSFUL);

            // Sent after the cache is patched, so recipients of "UPDATE_CONTACT" read the new
            // mobile.
            WeakReferenceMessenger.Default.Send(new StringValueChangedMessage("UPDATE_CONTACT", "change"));
        }
        catch (Exception e)
        {
            // Exceptions from any step are logged and swallowed; no error text is set for them.
            Logger.LogError(e);
        }
        finally
        {
            IsLoading = false;
        }
    }    
    #endregion Commands
}
