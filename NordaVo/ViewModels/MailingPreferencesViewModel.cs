/*
 * Loads mailing preferences for each agency from PreferenceHandler, offers the agency names for
 * picking, and for the chosen agency builds three delivery rows (Agent "P", Client "O", Agency
 * "A") marked as selected for Life or Annuity. Agent numbers of exactly five characters are
 * treated as Life and longer ones as Annuity throughout. Init fetches the data, then
 * FillSelectedAgencyDetails must run before UpdateAddressPreferences, because both the helpers and
 * the update read and change selectedAgencyDetails in place. An update edits the option codes
 * directly on those shared objects, sends every preference of the agency, and puts the old codes
 * back if saving does not succeed.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using NordaVo.Business;
using NordaVo.Models;
using NordaVo.Utilities;

namespace NordaVo.ViewModels
{
    /// <summary>
    /// This class is used to handle the business logic for the Mailing Preferences page.
    /// </summary>
    public class MailingPreferencesViewModel : BaseViewModel
    {
        #region Properties

        /// <summary>
        /// Full service result, searched by agency name in FillSelectedAgencyDetails; assigned only
        /// when the fetch succeeds and returns a valid item.
        /// </summary>
        private List<MailingPreferenceResponse> agencyDetailsList;

        /// <summary>
        /// Entry for SelectedAgency whose Preferences are read by the fill helpers and changed in
        /// place by UpdateAddressPreferences.
        /// </summary>
        private MailingPreferenceResponse selectedAgencyDetails;

        private List<DeliveryAddressDetails> deliveryAddressList;

        /// <summary>
        /// Rows shown on the page; the list is replaced as a whole rather than edited, so
        /// SetProperty raises a change notification each time.
        /// </summary>
        public List<DeliveryAddressDetails> DeliveryAddressList
        {
            get { return deliveryAddressList; }
            set { SetProperty(ref deliveryAddressList, value); }
        }

        private string agentEmailId;

        /// <summary>
        /// This method is used to get or set the Agent Email Id
        /// </summary>
        public string AgentEmailId
        {
            get { return agentEmailId; }
            set { SetProperty(ref agentEmailId, value); }
        }

        /// <summary>
        /// Counted on every agency returned by the service, including those later left out of
        /// AgencyList for having no valid preferences.
        /// </summary>
        private bool hasMultipleAgencies;

        /// <summary>
        /// This method is used to get or set the flag HasMultipleAgencies
        /// </summary>
        public bool HasMultipleAgencies
        {
            get { return hasMultipleAgencies; }
            set { SetProperty(ref hasMultipleAgencies, value); }
        }

        /// <summary>
        /// Names of agencies that have at least one valid preference, in the order the service
        /// returned them.
        /// </summary>
        private List<string> agencyList;

        /// <summary>
        /// This method is used to get or set the values for AgencyList
        /// </summary>
        public List<string> AgencyList
        {
            get { return agencyList; }
            set { SetProperty(ref agencyList, value); }
        }

        private string selectedAgency;

        /// <summary>
        /// This method is used to get or set the selected agency
        /// </summary>
        public string SelectedAgency
        {
            get { return selectedAgency; }
            set { SetProperty(ref selectedAgency, value); }
        }

        /// <summary>
        /// Empty when the agency mixes five-character and longer agent numbers; otherwise it names
        /// the only product that can be set.
        /// </summary>
        private string mailingPreferenceNote1;

        /// <summary>
        /// This method is used to get or set the mailing preference note1 value
        /// </summary>
        public string MailingPreferenceNote1
        {
            get { return mailingPreferenceNote1; }
            set { SetProperty(ref mailingPreferenceNote1, value); }
        }

        private string mailingPreferenceNote2;

        /// <summary>
        /// This method is used to get or set the mailing preference note2 value
        /// </summary>
        public string MailingPreferenceNote2
        {
            get { return mailingPreferenceNote2; }
            set { SetProperty(ref mailingPreferenceNote2, value); }
        }

        #endregion Properties

        #region Constructor Functions

        /// <summary>
        /// This method is used to initialize the Mailing Preferences page
        /// </summary>
        public override async void Init(params object[] args)
        {
            try
            {
                // Cleared in finally, so the loading state ends even when an exception is logged.
                IsLoading = true;
                base.Init(args);
                PageTitle = "Policy Delivery";
                HasBackNavigation = true;
                AgentEmailId = Helpers.GetContact(BusinessFacade.Instance.AgentProfile.Contacts, "Email");
                // Init is async void, so callers cannot await it; the page data arrives after Init
                // has returned.
                await FillPageData();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                IsLoading = false;
            }
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, not only on Init, so the current page and the analytics
            // screen log stay current after back navigation.
            Navigator.CurrentPage = PageName.PolicyDelivery;
            AnalyticsHelper.LogScreenToGoogleAnalytics("Policy Delivery");
        }

        /// <summary>
        /// This method is used to get the data for Mailing Preferences page
        /// </summary>
        private async Task FillPageData()
        {
            try
            {
                var agencyDetailsResponse = await PreferenceHandler.GetMailingPreferences();
                // On a failed call or an empty result the lists stay unset and no agency is
                // selected.
                if (!HandleServiceCallErrors(agencyDetailsResponse, true, true)
                    || !agencyDetailsResponse.Result.HasValidItem(true))
                {
                    return;
                }

                agencyDetailsList = agencyDetailsResponse.Result;
                // Agencies without valid preferences remain in agencyDetailsList but cannot be
                // picked.
                AgencyList = agencyDetailsList.Where(item => item.Preferences.HasValidItem())
                                                .Select(item => item.AgencyName).ToList();
                // The first listed agency becomes the default; its details are loaded only when
                // FillSelectedAgencyDetails is called.
                SelectedAgency = AgencyList[0];
                HasMultipleAgencies = agencyDetailsList.Count > 1;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }

        #endregion Constructor Functions

        #region Public Functions

        /// <summary>
        /// This method is used to fill the details for the agency selected
        /// </summary>
        public void FillSelectedAgencyDetails()
        {
            // If two agencies share a name, the first match is used.
            selectedAgencyDetails = agencyDetailsList.FirstOrDefault(item => item.AgencyName == SelectedAgency);
            // Reset so that a note from a previously selected agency does not carry over.
            MailingPreferenceNote1 = string.Empty;
            // All is true on an empty sequence, so with no preferences both checks pass and the
            // Annuity text from the second check wins. With agent numbers "12345" and "123456"
            // neither check passes and the note stays empty.
            if (selectedAgencyDetails.Preferences.All(item => item.AgentNumber.Length == 5))
            {
                MailingPreferenceNote1 = string.Format("Delivery settings are only available for {0} policies as you do not have {1} agent number assigned.",
                        "Life",
                        "an Annuity");
            }
            if (selectedAgencyDetails.Preferences.All(item => item.AgentNumber.Length > 5))
            {
                MailingPreferenceNote1 = string.Format("Delivery settings are only available for {0} policies as you do not have {1} agent number assigned.",
                        "Annuity",
                        "a Life");
            }

            // The first preference with a non-blank agent zip code supplies the Agent row address.
            var agentAddress = selectedAgencyDetails.Preferences.HasValidItem()
                                        ? selectedAgencyDetails.Preferences.FirstOrDefault(item => !string.IsNullOrWhiteSpace(item.AgentAddress?.ZipCode))
                                        : null;

            var agencyCompleteAddress = Helpers.GetFullAddress(selectedAgencyDetails.AgencyAddress);
            // The Agent row shows an empty address when no preference has an agent address with a
            // zip code.
            var agentCompleteAddress = agentAddress != null && agentAddress.AgentAddress != null 
                                       ? Helpers.GetFullAddress(agentAddress.AgentAddress)
                                       : string.Empty;

            // Each row's MailingOptionId is later compared with the preferences' option codes to
            // decide which row is selected per product.
            var addressList = new List<DeliveryAddressDetails>
            {
                new DeliveryAddressDetails
                {
                    AddressOwner = "Agent",
                    MailingOptionId = "P",
                    FullAddress = agentCompleteAddress,
                },
                new DeliveryAddressDetails
                {
                    AddressOwner = "Client",
                    MailingOptionId = "O",
                    FullAddress = "Policy will be mailed to client’s address in file."
                },
                new DeliveryAddressDetails
                {
                    AddressOwner = "Agency",
                    MailingOptionId = "A",
                    FullAddress = agencyCompleteAddress
                }
            };

            // Selection flags are set before the note, and both read the same
            // selectedAgencyDetails.
            FillAddressPreferences(addressList);
            FillMailingPreferenceNote();
        }

        /// <summary>
        /// This method is used to update the address source values for the given product.
        /// </summary>
        public async Task UpdateAddressPreferences(string product, string option)
        {
            IsLoading = true;
            // Old codes are kept by position so the finally block can restore them index by index.
            List<string> previousOptions = null;
            var isSaved = false;
            try
            {
                var addressPreferences = selectedAgencyDetails.Preferences;
                previousOptions = addressPreferences.Select(item => item.Preference.MailingOptionId).ToList();
                // Any product other than "Life" or "Annuity" changes nothing, but the preferences
                // are still sent to the service.
                switch (product)
                {
                    case "Life":
                        {
                            var agentPreferences = addressPreferences.Where(item => item.AgentNumber.Length == 5);
                            if (agentPreferences.HasValidItem())
                            {
                                // The option is written onto the Preference objects shared with
                                // selectedAgencyDetails, not onto copies made by ToList.
                                agentPreferences.ToList().ForEach(item => { item.Preference.MailingOptionId = option; });
                            }
                        }
                        break;
                    case "Annuity":
                        var nonAgentPrefences = addressPreferences.Where(item => item.AgentNumber.Length > 5);
                        if (nonAgentPrefences.HasValidItem())
                        {
                            nonAgentPrefences.ToList().ForEach(item => { item.Preference.MailingOptionId = option; });
                        }
                        break;
                }

                // The options were already changed on the objects in selectedAgencyDetails, so
                // they are put back to their previous values when this call fails.
                var updateMailingPreferencesResponse = await PreferenceHandler.UpdateMailingPreferences(addressPreferences);
                if (!HandleServiceCallErrors(updateMailingPreferencesResponse, true, true))
                {
                    return;
                }
                isSaved = true;
                // Recomputes the flags from the saved codes on a cloned list, so a new list
                // instance is assigned and the page refreshes.
                FillAddressPreferences(DeliveryAddressList.Clone());
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                // After an exception isSaved is still false, so the finally block restores the
                // previous codes.
                DisplayAlertPopup(string.Empty, string.Empty);
            }
            finally
            {
                // Restores after both a failed service call and an exception. This relies on
                // Preferences keeping the same order and count across the await.
                if (!isSaved && previousOptions != null)
                {
                    for (var i = 0; i < previousOptions.Count; i++)
                    {
                        selectedAgencyDetails.Preferences[i].Preference.MailingOptionId = previousOptions[i];
                    }
                }
                IsLoading = false;
            }
        }

        /// <summary>
        /// This methos is used to fill the details for Life and Annuity preferences.
        /// </summary>
        /// <param name="addressList"></param>
        private void FillAddressPreferences(List<DeliveryAddressDetails> addressList)
        {
            // The Annuity choice is read from the first longer agent number only, since updates
            // set every Annuity preference to the same code. Example: if that code is "A", only
            // the Agency row gets IsAnnuitySelected.
            if (selectedAgencyDetails.Preferences.Any(item => item.AgentNumber.Length > 5))
            {
                var annuityMailingOption = selectedAgencyDetails.Preferences.FirstOrDefault(item => item.AgentNumber.Length > 5)
                                                                                        .Preference.MailingOptionId;
                addressList.ForEach(item =>
                {
                    item.IsAnnuitySelected = item.MailingOptionId == annuityMailingOption;
                    item.IsAnnuityVisible = true;
                });
            }
            // The same as the Annuity case, but for five-character agent numbers and the Life
            // column.
            if (selectedAgencyDetails.Preferences.Any(item => item.AgentNumber.Length == 5))
            {
                var lifeMailingOption = selectedAgencyDetails.Preferences.FirstOrDefault(item => item.AgentNumber.Length == 5)
                                                                                .Preference.MailingOptionId;
                addressList.ForEach(item =>
                {
                    item.IsLifeSelected = item.MailingOptionId == lifeMailingOption;
                    item.IsLifeVisible = true;
                });
            }
            // A product column with no matching agent numbers keeps its default flags and is not
            // made visible.
            DeliveryAddressList = addressList;
        }

        /// <summary>
        /// This method is used to fill the mailing preference note on the page based on the available preferences.
        /// </summary>
        private void FillMailingPreferenceNote()
        {
            // The distinct lines of business decide which note text applies.
            var preferenceList = selectedAgencyDetails.Preferences.Select(item => item.Preference.LineOfBusiness).Distinct().ToList();
            MailingPreferenceNote2 = string.Empty;

            // && binds tighter than ||, so this holds when there are several lines of business and
            // any option is "R", or when Life is the only line. Example: lines "Life" and
            // "Annuity" with one "R" option show the Annuity note.
            if (preferenceList.Count > 1 && selectedAgencyDetails.Preferences.Any(item => item.Preference.MailingOptionId == "R")
                || preferenceList.Count == 1 && preferenceList[0] == "Life")
            {
                MailingPreferenceNote2 = string.Format("Note: Delivery preference for {0} is based on Agency policy mailing rules.", "Annuity");
                return;
            }
            // For an Annuity-only agency, only the first preference's code decides the text: "R"
            // gives "Life and Annuity", and any other code gives "Life".
            if (preferenceList.Count == 1 && preferenceList[0] == "Annuity")
            {
                var preference = selectedAgencyDetails.Preferences[0].Preference.MailingOptionId == "R"
                                ? "Life and Annuity" : "Life";
                MailingPreferenceNote2 = string.Format("Note: Delivery preference for {0} is based on Agency policy mailing rules.", preference);
            }
        }

        #endregion Public Functions
    }
}
