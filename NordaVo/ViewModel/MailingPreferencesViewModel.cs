/*
 * Drives the policy delivery page. Init reads the agent's email and runs FillPageData, which loads
 * the mailing preferences of every agency into agencyDetailsList and lists the names of agencies
 * that have preferences. FillSelectedAgencyDetails must run after SelectedAgency is set and before
 * UpdateAddressPreferences, because it sets selectedAgencyDetails, which the update and both
 * private fill methods read. It builds the agent, client and agency address rows, marks which row
 * is chosen for Life and Annuity, and sets the two notes. Throughout, an agent number of exactly
 * five characters counts as Life and a longer one counts as Annuity.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NordaVo.Business;
using NordaVo.Model;
using NordaVo.Utility;

namespace NordaVo.ViewModel
{
    public class MailingPreferencesViewModel : BaseViewModel
    {
        /// <summary>
        /// Whole service result for all agencies; stays null until FillPageData gets a valid
        /// response.
        /// </summary>
        private List<MailingPreferenceResponse> agencyDetailsList;
        /// <summary>
        /// Entry for SelectedAgency. Its Preferences list is changed in place by
        /// UpdateAddressPreferences and read by FillAddressPreferences and
        /// FillMailingPreferenceNote.
        /// </summary>
        private MailingPreferenceResponse selectedAgencyDetails;

        /// <summary>
        /// Rows shown on the page, in the order agent, client, agency, each carrying per-product
        /// selected and visible flags.
        /// </summary>
        private List<DeliveryAddressDetails> deliveryAddressList;
        public List<DeliveryAddressDetails> DeliveryAddressList
        {
            get => deliveryAddressList;
            set { SetProperty(ref deliveryAddressList, value); }
        }

        private string agentEmailId;
        public string AgentEmailId
        {
            get => agentEmailId;
            set { SetProperty(ref agentEmailId, value); }
        }

        /// <summary>
        /// Set from the full agency count, so it can be true even when AgencyList holds fewer
        /// names.
        /// </summary>
        private bool hasMultipleAgencies;
        public bool HasMultipleAgencies
        {
            get => hasMultipleAgencies;
            set { SetProperty(ref hasMultipleAgencies, value); }
        }

        private List<string> agencyList;
        public List<string> AgencyList
        {
            get => agencyList;
            set { SetProperty(ref agencyList, value); }
        }

        private string selectedAgency;
        public string SelectedAgency 
        {
            get => selectedAgency;
            set { SetProperty(ref selectedAgency, value); }
        }

        private string mailingPreferenceNote1;
        public string MailingPreferenceNote1
        {
            get => mailingPreferenceNote1;
            set { SetProperty(ref mailingPreferenceNote1, value); }
        }

        private string mailingPreferenceNote2;
        public string MailingPreferenceNote2
        {
            get => mailingPreferenceNote2;
            set { SetProperty(ref mailingPreferenceNote2, value); }
        }

        /// <summary>
        /// Because this is async void, callers cannot await the load; any exception is swallowed
        /// here and the finally block still clears IsLoading.
        /// </summary>
        public override async void Init(params object[] args)
        {
            try
            {
                IsLoading = true;
                base.Init(args);
                PageTitle = "Policy Delivery";

                HasBackNavigation = true;

                // The email is looked up by the "Email" contact type in the signed-in agent's
                // profile.
                AgentEmailId = Utility.Helpers.GetContact(BusinessFacade.Instance.AgentProfile.Contacts, "Email");                             

                await FillPageData();
            }
            catch (System.Exception)
            {
            }
            finally
            {
                IsLoading = false;
            }
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.MailingPreferences;
            AnalyticsService.LogScreenToGoogleAnalytics("Policy Delivery");
        }

        private async Task FillPageData()
        {
            try
            {
                ServiceResponse<List<MailingPreferenceResponse>> response = await PreferenceHandler.GetMailingPreferences();
                // On a failed call or a result with no valid item, the method returns without
                // setting the lists, so the page stays empty.
                if (!HandleServiceCallErrors(response, true, true) || !response.Result.HasValidItem(true))
                {
                    return;
                }

                agencyDetailsList = response.Result;

                // Agencies with no valid preference items are left out, so they can never become
                // SelectedAgency.
                AgencyList = agencyDetailsList.Where(item => item.Preferences.HasValidItem(false)).Select(item => item.AgencyName).ToList();
                // The first listed agency is selected by default; if AgencyList is empty, the
                // indexing throws and the catch below leaves SelectedAgency unset.
                SelectedAgency = AgencyList[0];

                // Counts all agencies, including any filtered out of AgencyList above.
                HasMultipleAgencies = agencyDetailsList.Count > 1;
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Fill the selected agency in the mailing preferences page
        /// </summary>
        public void FillSelectedAgencyDetails()
        {
            selectedAgencyDetails = agencyDetailsList.FirstOrDefault(item => item.AgencyName == SelectedAgency);

            // Cleared first so a note from a previously selected agency does not linger. If
            // Preferences is empty, both All checks are true and the Annuity text set second is
            // kept.
            MailingPreferenceNote1 = string.Empty;
            if (selectedAgencyDetails.Preferences.All(item => item.AgentNumber.Length == 5))
            {
                MailingPreferenceNote1 = string.Format("Delivery settings are only available for {0} policies as you do not have {1} agent number assigned.", "Life", "an Annuity");
            }
            if (selectedAgencyDetails.Preferences.All(item => item.AgentNumber.Length > 5))
            {
                MailingPreferenceNote1 = string.Format("Delivery settings are only available for {0} policies as you do not have {1} agent number assigned.", "Annuity", "a Life");
            }

            // The agent address comes from the first preference whose agent address has a
            // non-blank zip code; when none has one, agentDetails is null and the agent row shows
            // an empty address.
            var agentDetails = selectedAgencyDetails.Preferences.HasValidItem(false) ? selectedAgencyDetails.Preferences.FirstOrDefault(item => !string.IsNullOrWhiteSpace(item.AgentAddress?.ZipCode)) : null;

            var agencyAddress = Utility.Helpers.GetFullAddress(selectedAgencyDetails.AgencyAddress);
            var agentAddress = agentDetails?.AgentAddress != null ? Utility.Helpers.GetFullAddress(agentDetails.AgentAddress) : string.Empty;

            // The option codes P, O and A are matched against each preference's MailingOptionId in
            // FillAddressPreferences to decide which row is selected.
            var addressList = new List<DeliveryAddressDetails>
            {
                new DeliveryAddressDetails
                {
                    AddressOwner = "Agent",
                    MailingOptionId = "P",
                    FullAddress = agentAddress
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
                    FullAddress = agencyAddress
                }
            };

            // Both calls read selectedAgencyDetails, so it must be assigned above before they run.
            FillAddressPreferences(addressList);
            FillMailingPreferenceNote();
        }

        /// <summary>
        /// Update the address preferences in the page
        /// </summary>
        public async Task UpdateAddressPreferences(string product, string option)
        {
            // isSaved and previousOptions drive the rollback in the finally block.
            IsLoading = true;
            List<string> previousOptions = null;
            var isSaved = false;

            try
            {
                // request is the same list object as selectedAgencyDetails.Preferences, not a
                // copy.
                List<MailingPreference> request = selectedAgencyDetails.Preferences;
                // Options are captured in list order, so the finally block can restore each one by
                // index.
                previousOptions = request.Select(item => item.Preference.MailingOptionId).ToList();

                // Any product other than "Life" or "Annuity" changes nothing, but the unchanged
                // list is still sent to the service.
                switch (product)
                {
                    case "Life":
                        // Where is deferred, so ToList below takes a snapshot of the matching
                        // items before they are changed. The items are the same objects held in
                        // selectedAgencyDetails, so the local state changes before the save and
                        // is put back if the save fails.
                        var lifeList = request.Where(item => item.AgentNumber.Length == 5);
                        if (lifeList.HasValidItem(false))
                        {
                            lifeList.ToList().ForEach(item => item.Preference.MailingOptionId = option);
                        }
                        break;
                    case "Annuity":
                        var annuityList = request.Where(item => item.AgentNumber.Length > 5);
                        if (annuityList.HasValidItem(false))
                        {
                            annuityList.ToList().ForEach(item => item.Preference.MailingOptionId = option);
                        }

                        break;
                }

                ServiceResponse<List<MailingPreference>> response = await PreferenceHandler.UpdateMailingPreferences(request);
                // On an error response the method returns with isSaved still false, so the finally
                // block puts back the earlier options.
                if (!HandleServiceCallErrors(response, true, true))
                {
                    return;
                }

                isSaved = true;
                // Recomputes the selection flags on a copy of the current rows from the now saved
                // options and assigns that copy to DeliveryAddressList.
                FillAddressPreferences(DeliveryAddressList.Clone());
            }
			catch (System.Exception)
			{
                // An exception shows an alert with an empty title and message; the finally block
                // still rolls the options back.
                DisplayAlertPopup(string.Empty, string.Empty);
            }
            finally
            {
                // previousOptions is null only if the failure came before the snapshot was taken,
                // and then nothing had been changed.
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
        /// Fill the address preferences based on the data in database
        /// </summary>
        /// <param name="addressList"></param>
        private void FillAddressPreferences(List<DeliveryAddressDetails> addressList)
        {
            // The first Annuity preference decides the Annuity selection. For example, with its
            // option "A", only the agency row gets IsAnnuitySelected true.
            if (selectedAgencyDetails.Preferences.Any(item => item.AgentNumber.Length > 5))
            {
                string annuityMailingOption = selectedAgencyDetails.Preferences.FirstOrDefault(item => item.AgentNumber.Length > 5).Preference.MailingOptionId;
                addressList.ForEach(item =>
                {
                    item.IsAnnuitySelected = item.MailingOptionId == annuityMailingOption;
                    item.IsAnnuityVisible = true;
                });
            }

            // Same rule for Life, using the first preference with a five-character agent number.
            if (selectedAgencyDetails.Preferences.Any(item => item.AgentNumber.Length == 5))
            {
                string lifeMailingOption = selectedAgencyDetails.Preferences.FirstOrDefault(item => item.AgentNumber.Length == 5).Preference.MailingOptionId;
                addressList.ForEach(item =>
                {
                    item.IsLifeSelected = item.MailingOptionId == lifeMailingOption;
                    item.IsLifeVisible = true;
                });
            }

            // Flags for a product with no preference keep the values the rows already had.
            DeliveryAddressList = addressList;
        }

        /// <summary>
        /// Method to fill the mailing preference note as required by the requirement
        /// </summary>
        private void FillMailingPreferenceNote()
        {
            // Distinct line-of-business values across the selected agency's preferences; the note
            // below depends on how many there are.
            List<string> lineOfBusinessList = selectedAgencyDetails.Preferences.Select(item => item.Preference.LineOfBusiness).Distinct().ToList();
            MailingPreferenceNote2 = string.Empty;
            // The Annuity note is shown when several lines of business exist and any preference
            // uses option "R", or when the only line is Life. Returning skips the check below.
            if ((lineOfBusinessList.Count > 1 && selectedAgencyDetails.Preferences.Any(item => item.Preference.MailingOptionId == "R")) || (lineOfBusinessList.Count == 1 && lineOfBusinessList[0] == "Life"))
            {
                MailingPreferenceNote2 = string.Format("Note: Delivery preference for {0} is based on Agency policy mailing rules.", "Annuity");
                return;
            }

            if (lineOfBusinessList.Count == 1 && lineOfBusinessList[0] == "Annuity")
            {
                // With Annuity as the only line, the first preference's option decides the
                // wording: "R" gives "Life and Annuity", anything else gives "Life".
                var preText = selectedAgencyDetails.Preferences[0].Preference.MailingOptionId == "R" ? "Life and Annuity" : "Life";
                MailingPreferenceNote2 = string.Format("Note: Delivery preference for {0} is based on Agency policy mailing rules.", preText);
            }
        }
    }
}
