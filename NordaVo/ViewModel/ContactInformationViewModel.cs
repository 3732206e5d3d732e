/*
 * Lets the agent edit their mobile number and shows which number receives notifications. Init must
 * run before a save: it loads email and mobile from the shared agent profile contacts, keeps the
 * loaded mobile for later comparison, takes the notification preferences passed as the first
 * argument, and then works out the notification number row. The save command checks the mobile and
 * may push the notification preferences with the new number. When the mobile differs from the
 * loaded one, it sends a profile update and, on success, writes the new mobile into the in-memory
 * profile contacts and broadcasts "UPDATE_CONTACT".
 */
using System;
using System.Windows.Input;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Collections.Generic;
using System.Linq;
using NordaVo.Business;
using NordaVo.Utility;
using NordaVo.Model;

namespace NordaVo.ViewModel
{
    public class ContactInformationViewModel : BaseViewModel
    {
        #region Constructor
        #endregion

        #region Fields
        /// <summary>
        /// Mobile as loaded in Init; the save compares the current entry to it with plain string
        /// equality, so the same digits typed in another format count as a change.
        /// </summary>
        private String existingMobile;
        /// <summary>
        /// Read by FillNotificationPhoneDetails and by the save command for the mobile number and
        /// categories. Init sets it from the first argument, and a null first item is replaced by
        /// an empty instance.
        /// </summary>
        private NotificationPreferencesDetails preferencesDetails;
        #endregion

        #region Properties

        String mobile;
        public String Mobile
        {
            get { return mobile; }
            set { SetProperty(ref mobile, value); }
        }

        /// <summary>
        /// Receives the validation message when the save command rejects the entered mobile.
        /// </summary>
        String mobileError;
        public String MobileError
        {
            get { return mobileError; }
            set { SetProperty(ref mobileError, value); }
        }

        private String notificationPhoneNumberTitle;
        public String NotificationPhoneNumberTitle
        {
            get { return notificationPhoneNumberTitle; }
            set { SetProperty(ref notificationPhoneNumberTitle, value); }
        }

        private String notificationPhoneNumber;
        public String NotificationPhoneNumber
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

        /// <summary>
        /// Set once in Init from AgentHandler.IsESIPhoneNumber. When true, the notification row can
        /// show the approved ESI number, and the save skips the notification preference update.
        /// </summary>
        private bool isEsiNumber;
        public bool IsEsiNumber
        {
            get { return isEsiNumber; }
            set { SetProperty(ref isEsiNumber, value); }
        }

        /// <summary>
        /// Emptied at the start of each save and set only after the profile update call passes its
        /// error check.
        /// </summary>
        private string successMessage;
        public string SuccessMessage
        {
            get { return successMessage; }
            set { SetProperty(ref successMessage, value); }
        }

        #endregion

        #region Methods

        public override void Init(params object[] args)
        {
            base.Init(args);

            PageTitle = "Edit Contact Info";
            HasBackNavigation = true;

            //Data Init
            Email = BusinessFacade.Instance.AgentProfile.Contacts.GetContact("Email");
            // The chained assignment stores the same loaded value as both the editable Mobile and
            // the baseline used to detect a change.
            existingMobile = Mobile = BusinessFacade.Instance.AgentProfile.Contacts.GetContact("MobilePhone");
            IsEsiNumber = AgentHandler.IsESIPhoneNumber();

            // Only when this check on args passes is the first argument cast to the preferences
            // type; otherwise preferencesDetails keeps its earlier value.
            if (args.HasValidItem(true))
            {
                preferencesDetails = (NotificationPreferencesDetails)args[0] ?? new NotificationPreferencesDetails();
            }
            // Runs last because it reads Mobile and IsEsiNumber, which are set just above.
            FillNotificationPhoneDetails();
        }

        public override void OnAppearing()
        {
            base.OnAppearing();

            Navigator.CurrentPage = PageName.ContactInformationPage;
            AnalyticsService.LogScreenToGoogleAnalytics("Edit Contact Info");
        }

        /// <summary>
        /// Picks the title and number for the notification row. With IsEsiNumber true and a
        /// non-blank ApprovedESITextNumber contact, it shows that number as "Approved ESI Number";
        /// otherwise it shows the preferences' MobileNo as "Notification Mobile". The row is then
        /// shown only when that number differs from Mobile once both pass through
        /// TrimSpecialCharacters.
        /// </summary>
        private void FillNotificationPhoneDetails()
        {
            if (string.IsNullOrWhiteSpace(preferencesDetails.MobileNo))
            {
                DisplayNotificationPhoneNumber = false;
            }

            var esiNo = BusinessFacade.Instance.AgentProfile.Contacts.GetContact("ApprovedESITextNumber");
            // Both conditions must hold; an agent flagged as ESI without a stored ESI number falls
            // back to the preferences number.
            if (!string.IsNullOrWhiteSpace(esiNo) && IsEsiNumber)
            {
                NotificationPhoneNumberTitle = "Approved ESI Number";
                NotificationPhoneNumber = esiNo.ToPhoneNumberFormat();
            }
            else
            {
                NotificationPhoneNumberTitle = "Notification Mobile";
                NotificationPhoneNumber = preferencesDetails.MobileNo.ToPhoneNumberFormat();
            }

            //VP-5005-> Display number if its different than the one one mobile phone number.
            DisplayNotificationPhoneNumber = NotificationPhoneNumber.TrimSpecialCharacters() != Mobile.TrimSpecialCharacters();
        }

        #endregion

        #region ICommands

        ICommand saveContactInfoCommand;
        public ICommand SaveContactInfoCommand
        {
            get
            {
                // Built once on first access, so every binding reuses the same Command instance.
                return saveContactInfoCommand ?? (saveContactInfoCommand = new Command(async () => await ExecuteSaveContactInfoCommand()));
            }
        }

        /// <summary>
        /// Validates the mobile, optionally updates notification preferences, and then saves a
        /// changed mobile to the profile. Every early return still reaches the finally block, so
        /// IsLoading is cleared on every path.
        /// </summary>
        private async Task ExecuteSaveContactInfoCommand()
        {
            IsLoading = true;
            try
            {
                //send event to Google Analytics
                AnalyticsService.LogEventsToGoogleAnalytics("Contact Information", "SaveContactInfoCommand", "Update contactcs - Save", 0);

                // Cleared first so a success text from an earlier save does not stay visible
                // during this attempt.
                SuccessMessage = "";

                //Validations per VP-1507
                if (string.IsNullOrWhiteSpace(Mobile))
                {
                    MobileError = "Please enter your Mobile Number";
                    return;
                }
                //VP-4109 Info trimmed so validation should needs to be trimmed aswell.
                if (Mobile.TrimSpecialCharacters().Length < 10 || !Mobile.IsNumeric())
                {
                    MobileError = "Please enter a valid Mobile Number";
                    return;
                }

                var categoryList = preferencesDetails.NotificationPreferences.CategoryList;

                //--------------VP-5005: Notification Prefs------------------------

                if (categoryList.HasValidItem() && DisplayNotificationPhoneNumber && !IsEsiNumber)
                {
                    await PreferenceHandler.UpdateNotificationPreferences(categoryList, Mobile, preferencesDetails.UserConfirmed, true);
                }
                //-------------------------------------------------------------------

                if (Mobile == existingMobile)
                {
                    return;
                }

                var resContact = BusinessFacade.Instance.AgentProfile.Contacts.GetContact("ResidencePhone");
                var busContact = BusinessFacade.Instance.AgentProfile.Contacts.GetContact("BusinessPhone");

                // The request carries the profile's current preferred name, email, business and
                // residence phones alongside the trimmed new mobile.
                var request = new UpdateAgentProfileRequest
                {
                    PreferredName = BusinessFacade.Instance.AgentProfile.ProfileInfo.PreferredName,
                    Email = Email,
                    BusinessPhone = busContact,
                    ResidencePhone = resContact,
                    MobilePhone = Mobile.TrimSpecialCharacters()
                };

                var response = await AgentHandler.UpdateAgentProfile(request);

                //handle HTTP level errors
                if (!HandleServiceCallErrors(response, showAlert: true))
                {
                    return;
                }

                SuccessMessage = "Contact Info updated successfully!";
                // Keeps the cached contacts in step with the server. An existing MobilePhone entry
                // is updated in place, a missing one is appended, and with no contacts at all the
                // list is replaced by a single entry. The cached value is Mobile as entered, while
                // the request sent the trimmed form.
                if (BusinessFacade.Instance.AgentProfile.Contacts.HasValidItem())
                {
                    var contacts = BusinessFacade.Instance.AgentProfile.Contacts;
                    var modifieldMobile = contacts.FirstOrDefault(item => item.ContactType == "MobilePhone");
                    if (modifieldMobile == null)
                    {
                        contacts.Add(new Contact
                        {
                            ContactType = "MobilePhone",
                            ContactInfo = Mobile
                        });
                    }
                    else
                    {
                        modifieldMobile.ContactInfo = Mobile;
                    }

                }
                else
                {
                    var modifiedContacts = new List<Contact>()
                    {
                        new Contact
                        {
                            ContactType = "MobilePhone",
                            ContactInfo = Mobile
                        }
                    };

                    //This will runs only if there is no contact info.
                    BusinessFacade.Instance.AgentProfile.Contacts = modifiedContacts;
                }

                UserActivityLogHandler.LogUserActivity(UserActivityLog.ContactInformation_SaveContactInfo);
                // Notifies MessagingCenter subscribers of "UPDATE_CONTACT", with this view model
                // as the sender, only after a successful save.
                MessagingCenter.Send(this, "UPDATE_CONTACT");
            }
            catch (Exception)
            {

            }
            finally
            {
                IsLoading = false;
            }
        }
        #endregion
    }
}
