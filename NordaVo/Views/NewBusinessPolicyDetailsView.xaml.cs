/*
 * Shows a new-business policy's details as a carousel of tabs. The overview tab is built when the
 * controls initialize, and a second tab is added later when the view model asks for it. That tab
 * is either a messages tab or a case-communication tab. One PropertyChanged handler turns
 * view-model flags into UI work such as flipping tabs, scrolling and focusing entries, and clears
 * one-shot flags back to false afterwards. Attach, reply and send actions from child controls go
 * through an upload action sheet or straight into view-model calls, and closing the new-message or
 * upload popup clears the draft state.
 */
using NordaVo.Models;
using NordaVo.ViewModels;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace NordaVo.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class NewBusinessPolicyDetailsView : LoggedInBaseView
{
    /// <summary>
    /// Set after the message categories are first expanded; once true, leaving the messages tab
    /// collapses them again.
    /// </summary>
    private bool isMessagesTabViewed;
    
    /// <summary>
    /// If BindingContext is not this view-model type, each access builds a new instance, so values
    /// written through it are not kept between accesses.
    /// </summary>
    private NewBusinessPolicyDetailsViewModel NBPolicyDetailsVM => BindingContext as NewBusinessPolicyDetailsViewModel ?? new NewBusinessPolicyDetailsViewModel();

    private NBPolicyOverviewTabContent overviewTabContent;
    public NBPolicyMessagesTabContent messagesTabContent;
    
    public NewBusinessPolicyDetailsView()
    {
        InitializeComponent();
    }

    public override void InitializeControls()
    {
        base.InitializeControls();
        // Subscribed before the overview tab is built, so flag changes arriving later can rely on
        // overviewTabContent and the carousel source being in place.
        CurrentViewModel.PropertyChanged += OnNBPolicyDetailsViewModelPropertyChanged;
        SetupOverviewTab();
    }

    private async void OnNBPolicyDetailsViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // One-shot flag: resetting it to false raises PropertyChanged again, but the true check
        // stops the handler from acting a second time.
        if (e.PropertyName == nameof(NBPolicyDetailsVM.SetupCommunicationTab) && NBPolicyDetailsVM.SetupCommunicationTab)
        {
            SetupCommunicationTab();
            NBPolicyDetailsVM.SetupCommunicationTab = false;
        }
        if (e.PropertyName == nameof(NBPolicyDetailsVM.DismissContextMenu) && NBPolicyDetailsVM.DismissContextMenu)
        {
            overviewTabContent.OnOverlayTapped(sender, e);
        }
        if (e.PropertyName == nameof(NBPolicyDetailsVM.HasUnreadMessages))
        {
            // Writes into the item at index 1, so the second tab must already exist. For example,
            // three unread messages show the badge text "3", and no unread messages clear it to
            // empty.
            carouselView.ItemSource[1].TabContentCount = NBPolicyDetailsVM.HasUnreadMessages 
                ? NBPolicyDetailsVM.UnreadNBMessageList.Count.ToString() : string.Empty;
        }
        if (e.PropertyName == nameof(NBPolicyDetailsVM.FlipToMessagesTab) && NBPolicyDetailsVM.FlipToMessagesTab)
        {
            carouselView.CurrentPosition = 1;
            NBPolicyDetailsVM.FlipToMessagesTab = false;
        }
        if (e.PropertyName == nameof(NBPolicyDetailsVM.ScrollToEnd) && NBPolicyDetailsVM.ScrollToEnd)
        {
            // Scrolls the messages list without animation, then also scrolls an open message
            // thread to its newest entry.
            messagesTabContent.ScrollToEnd(false);
            if (NBPolicyDetailsVM.IsNBPolicyMessageThreadVisible)
            {
                await nbPolicyMessageThread.ScrollToEnd();
            }
            NBPolicyDetailsVM.ScrollToEnd = false;
        }
        if (e.PropertyName == nameof(NBPolicyDetailsVM.IsNBPolicyMessageThreadVisible))
        {
            if (NBPolicyDetailsVM.IsNBPolicyMessageThreadVisible)
            {
                await nbPolicyMessageThread.ScrollToEnd();
            }
            else
            {
                // When the thread becomes hidden, the thread control's own close logic runs.
                nbPolicyMessageThread.OnCloseTapped(sender, e);
            }
        }
        if (e.PropertyName == nameof(NBPolicyDetailsVM.IsMessageEntryFocused) && NBPolicyDetailsVM.IsMessageEntryFocused)
        {
            await nbPolicyMessageThread.FocusMessageReplyEntry();
            NBPolicyDetailsVM.IsMessageEntryFocused = false;
        }
        if (e.PropertyName == nameof(NBPolicyDetailsVM.IsNBNewMessageLayoutVisible))
        {
            if (NBPolicyDetailsVM.IsNBNewMessageLayoutVisible)
            {
                await newMessageLayout.FocusNewMessageEntry();
            }
            else
            {
                // Hiding the new-message layout runs the same cleanup used when an upload popup
                // closes.
                OnCloseMessageUploadPopup(sender, e);
            }
        }
        if (e.PropertyName == nameof(NBPolicyDetailsVM.IsNBPolicyUploadDetailsVisible) && !NBPolicyDetailsVM.IsNBPolicyUploadDetailsVisible)
        {
            OnCloseMessageUploadPopup(sender, e);
        }
    }

    private void SetupOverviewTab()
    {
        // Shares the page's BindingContext, and forwards its scroll events with the carousel as
        // the sender.
        overviewTabContent = new NBPolicyOverviewTabContent
        {
            BindingContext = BindingContext
        };
        overviewTabContent.ContentScrolled += (sender, e) => OnCarouselTabContentScrolled(carouselView, e);
        // Requirement uploads reuse the attach-icon handler, which reads the requirement from the
        // template to pick the message category.
        overviewTabContent.RequirementUploadClicked += OnMessageEntryAttachIconClicked;
        overviewTabContent.RequirementReplyClicked += OnRequirementReplyClicked;
        var carouselItemSource = new ObservableCollection<CarouselItemInfo>
        {
            new CarouselItemInfo
            {
                Position = 0,
                Title = "OVERVIEW",
                CarouselItemTemplate = overviewTabContent,
                ContentScrollView = overviewTabContent.ContentScrollView
            }
        };
        carouselView.ItemSource = carouselItemSource;
        carouselView.CarouselFlipped += OnCarouselFlipped;
    }

    private void SetupCommunicationTab()
    {
        // Builds a new source that keeps the existing overview item at index 0, so
        // SetupOverviewTab must have run first.
        var carouselItemSource = new ObservableCollection<CarouselItemInfo>
        {
            carouselView.ItemSource[0]
        };

        if (NBPolicyDetailsVM.NBPolicyInfo.IsResonantPolicy)
        {
            messagesTabContent = new NBPolicyMessagesTabContent
            {
                BindingContext = BindingContext
            };
            carouselItemSource.Add(new CarouselItemInfo
            {
                Position = 1,
                Title = "MESSAGES",
                CarouselItemTemplate = messagesTabContent,
                ContentScrollView = messagesTabContent.ContentScrollView
            });
        }
        else
        {
            // The overview tab gets 140 and case communication gets App.ScreenWidth minus 140, so
            // the two fill the width. On a 390-wide screen that gives 140 and 250.
            carouselItemSource[0].TabWidth = 140;    
            var nbCaseCommunicationTabContent = new NBCaseCommunicationTabContent
            {
                BindingContext = BindingContext
            };
            nbCaseCommunicationTabContent.ContentScrolled += (sender, e) => OnCarouselTabContentScrolled(carouselView, e);
            carouselItemSource.Add(new CarouselItemInfo
            {
                Position = 1,
                Title = "CASE COMMUNICATION",
                CarouselItemTemplate = nbCaseCommunicationTabContent,
                ContentScrollView = nbCaseCommunicationTabContent.ContentScrollView,
                TabWidth = App.ScreenWidth - 140
            });
        }
        carouselView.ItemSource = carouselItemSource;
    }

    private async void OnCarouselFlipped(object sender, CurrentItemChangedEventArgs e)
    {
        // Ignores flips whose item is not a CarouselItemInfo.
        if (e.CurrentItem is not CarouselItemInfo carouselItemInfo)
        {
            return;
        }
        if (NBPolicyDetailsVM.IsNewFeatureHighlightVisible)
        {
            NBPolicyDetailsVM.IsNewFeatureHighlightVisible = false;
        }
        SetPageScrollOnCarouselFlipped(carouselItemInfo);
        UserActivityLogHandler.LogUserActivity(LogEvent.NBPolicyTabFlip, carouselItemInfo.Title);
        
        // Assigns HideBottomNavigationBar from the title test and branches on that same value, so
        // the bar is hidden only while MESSAGES is selected.
        if (NBPolicyDetailsVM.HideBottomNavigationBar = carouselItemInfo.Title == "MESSAGES")
        {
            NBPolicyDetailsVM.MessageEntryText = "";
            NBPolicyDetailsVM.UpdateNewMessagesAsRead();
            messagesTabContent.ScrollToEnd(false);
            carouselItemInfo.TabContentCount = string.Empty;
            // Only on the first visit while communication is allowed: loading is shown and there
            // is a 200 ms pause before the category layout expands.
            if (NBPolicyDetailsVM.IsCommunicationAllowed && !isMessagesTabViewed)
            {
                NBPolicyDetailsVM.IsLoading = true;
                await Task.Delay(200);
                await messagesTabContent.ExpandMessageCategoryLayout(sender);
                isMessagesTabViewed = true;
            }
            await NBPolicyDetailsVM.DisplayNewFeatureHighlightForMessageCategories();
            // Loading is cleared on every MESSAGES visit after the highlight call, even when it
            // was never set.
            NBPolicyDetailsVM.IsLoading = false;
        }
        else if (isMessagesTabViewed)
        {
            messagesTabContent.CollapseMessageCategoryLayout();
        }
    }

    private void OnRequirementReplyClicked(object sender, EventArgs e)
    {
        if (sender is NBPolicyRequirementTemplate requirementTemplate)
        {
            NBPolicyDetailsVM.ReplyToPolicyRequirement((NBPolicyRequirement)requirementTemplate.BindingContext);
        }
    }

    private async void OnNewMessageEntryAttachIconClicked(object sender, EventArgs e)
    {
        await DisplayUploadActionSheet();
    }

    /// <summary>
    /// Shared by the message attach icon and requirement upload; the sender decides whether a
    /// category is preselected.
    /// </summary>
    private async void OnMessageEntryAttachIconClicked(object sender, EventArgs e)
    {
        // Only when no upload session is already open are the category, scan counter and document
        // list reset; otherwise the new choice adds to the open session.
        if (!NBPolicyDetailsVM.IsNBPolicyUploadDetailsVisible)
        {
            if (sender is NBPolicyRequirementTemplate requirementTemplate)
            {
                var requirementInfo = (NBPolicyRequirement)requirementTemplate.BindingContext;
                NBPolicyDetailsVM.SelectedMessageCategory = requirementInfo.Requirement;
            }
            NBPolicyDetailsVM.ScannedDocumentSNo = 0;
            NBPolicyDetailsVM.UploadDocumentList = [];
        }
        await DisplayUploadActionSheet();
    }

    private async Task DisplayUploadActionSheet()
    {
        const string scanDoc = "Scan Document";
        const string photoLibrary = "Photo Library";
        const string files = "Files";
        const string cancel = "Cancel";
        // The chosen button's text comes back and is compared with the same constants; Cancel or
        // any other result falls to default and nothing happens.
        var actionSheetRes = await DisplayActionSheet("Upload", cancel, default,
            scanDoc, photoLibrary, files);
        switch (actionSheetRes)
        {
            case scanDoc:
                await NBPolicyDetailsVM.GetUploadDocumentPage("Scan");
                break;
            case photoLibrary:
                await NBPolicyDetailsVM.GetUploadDocumentPage("Pick");
                break;
            case files:
                await NBPolicyDetailsVM.ChooseDocument();
                break;
            default:
                break;
        }
    }

    private async void OnMessageEntrySendIconClicked(object sender, EventArgs e)
    {
        await NBPolicyDetailsVM.SendMessage();
    }

    private void OnCloseMessageUploadPopup(object sender, EventArgs e)
    {
        NBPolicyDetailsVM.MessageEntryText = "";
        NBPolicyDetailsVM.SelectedMessageCategory = "";
        // The list is cleared to null here, while a fresh upload session starts it as an empty
        // list.
        NBPolicyDetailsVM.UploadDocumentList = null;
        NBPolicyDetailsVM.UploadDocumentListHeight = 0;
        NBPolicyDetailsVM.ScannedDocumentSNo = 0;
        NBPolicyDetailsVM.IsNBPolicyUploadDetailsVisible = false;
        NBPolicyDetailsVM.IsNBNewMessageLayoutVisible = false;
        NBPolicyDetailsVM.IsRequirementReply = false;
        // The detail content closes only when no message thread is still open behind the popup.
        if (!NBPolicyDetailsVM.IsNBPolicyMessageThreadVisible)
        {
            OnCloseDetailContent(sender, e);
        }
    }

    public override async void LoadScannedDocument(List<Stream> imageList)
    {
        // Passes the scanned images on together with the ScannedDocumentSNo value read at this
        // point.
        await NBPolicyDetailsVM.NavigateToDocumentPreview("VisionKitScan", imageList, ScannedDocumentSNo);
    }

    protected override bool OnBackButtonPressed()
    {
        // Refreshes unread-message state before the base back handling runs.
        NBPolicyDetailsVM.UpdateUnreadMessages();
        return base.OnBackButtonPressed();
    }
}
