/*
 * Backs a page listing the third-party status history of one new-business requirement. Init takes
 * the requirement and a full history list, shows loading cards for half a second, then publishes
 * only that requirement's entries through NBRequirementStatusList. OnAppearing marks the page as
 * current and logs the screen view.
 */
using NordaVo.Business;
using NordaVo.Model;
using NordaVo.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace NordaVo.ViewModel
{
    public class NewBusinessRequirementHistoryViewModel : BaseViewModel
    {
        List<NBThirdPartyRequirement> nbRequirementStatusList;
        public List<NBThirdPartyRequirement> NBRequirementStatusList
        {
            get => nbRequirementStatusList;
            set => SetProperty(ref nbRequirementStatusList, value);
        }
        public override async void Init(params object[] args)
        {

            try
            {
                base.Init(args);
                HasBackNavigation = true;
                IsCardsLoading = Animate = true;
                // With fewer than two arguments the list stays unset, but the finally block still
                // clears the loading flags.
                if (null == args || args.Count() < 2)
                {
                    return;
                }
                NBPolicyRequirement requirement = (NBPolicyRequirement)args[0];
                List<NBThirdPartyRequirement> thirdpartyRequirementHistory = (List<NBThirdPartyRequirement>)args[1];
                PageTitle = requirement.Requirement;
                await Task.Delay(500);
                // Keeps entries whose RequirementCode matches the first argument's; three entries
                // with one matching code yield a one-item list.
                var groupbyThirdPartyRequirement = thirdpartyRequirementHistory.Where(item => item.RequirementCode == requirement.RequirementCode);
                NBRequirementStatusList = groupbyThirdPartyRequirement.ToList();


            }
            catch (Exception)
            {

            }
            finally
            {
                IsCardsLoading = Animate = false;
            }
        }
        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.NEW_BUSINESS_REQUIREMENT_HISTORY;
            AnalyticsService.LogScreenToGoogleAnalytics("New_Business_Requirement_History");
        }
    }
}
