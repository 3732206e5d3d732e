/*
 * Sets up the history screen for one new-business requirement. Navigation passes in the
 * requirement and its list of third-party status entries, and Init copies the page title, policy
 * number and facility name out of them for binding. Init has to run with those arguments before
 * OnAppearing records the current page and logs the screen view. The loading flags are cleared in
 * a finally block, so they end up false whether setup succeeds, returns early or throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls;
using CommunityToolkit.Mvvm.Input;
using NordaVo.Utilities;
using NordaVo.Models;

namespace NordaVo.ViewModels
{
    public class NewBusinessRequirementHistoryViewModel : BaseViewModel
    {

        #region Properties
        NBPolicyRequirement requirement;
        public NBPolicyRequirement Requirement { get { return requirement; } set { SetProperty(ref requirement, value); } }

        List<NBThirdPartyRequirement> nbRequirementStatusList;
        public List<NBThirdPartyRequirement> NBRequirementStatusList { get { return nbRequirementStatusList; } set { SetProperty(ref nbRequirementStatusList, value); } }

        string policyNumber;
        public string PolicyNumber { get { return policyNumber; } set { SetProperty(ref policyNumber, value); } }

        string facilityName;
        public string FacilityName { get { return facilityName; } set { SetProperty(ref facilityName, value); } }

        #endregion Properties

        #region OnNavigation

        public override void Init(params object[] args)
        {
            try
            {
                base.Init(args);
                HasBackNavigation = true;
                if (!args.HasValidItem())
                {
                    return;
                }

                IsCardsLoading = Animate = true;


                // The first argument is expected to be the requirement and the second the status
                // list; a wrong type throws InvalidCastException, which is logged below.
                Requirement = (NBPolicyRequirement)args[0];
                NBRequirementStatusList = (List<NBThirdPartyRequirement>)args[1];
                PageTitle = Requirement.Requirement;
                // Both values come from the first status entry, so an empty list makes
                // FirstOrDefault return null and the dereference throws, leaving both properties
                // unset.
                PolicyNumber = NBRequirementStatusList.FirstOrDefault().PolicyNumber;
                FacilityName = NBRequirementStatusList.FirstOrDefault().FacilityName.ReplaceIfNull();
            }
            catch (Exception e)
            {
                Logger.LogError(e);
                return;
            }
            finally
            {
                IsCardsLoading = Animate = false;
            }
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.NewBusinessRequirementHistory;
            AnalyticsHelper.LogScreenToGoogleAnalytics("New_Business_Requirement_History");
        }
        #endregion OnNavigation

    }
}
