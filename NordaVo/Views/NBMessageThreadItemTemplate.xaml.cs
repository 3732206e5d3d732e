/*
 * Shows one message in a thread and wires copy and dial gestures on its title and body labels to
 * two commands. The commands forward the tapped value to the parent's view model when it is a
 * NewBusinessPolicyDetailsViewModel. Document-link and close taps are raised again as events for
 * the hosting view.
 */
using System;
using System.Windows.Input;
using CommunityToolkit.Maui.Behaviors;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using NordaVo.Framework;
using NordaVo.ViewModels;

namespace NordaVo.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class NBMessageThreadItemTemplate : ContentView
{
    private ICommand copyMessageCommand;
    public ICommand CopyMessageCommand
    {
        get
        {
            // The command is built on first read and cached, so every later read returns the same
            // instance.
            if (copyMessageCommand == null)
            {
                copyMessageCommand = new Command(new Action<object>(async (obj) =>
                {
                    // The parent's binding context is checked on each run; if it is any other
                    // type, the tap does nothing.
                    if (Parent.BindingContext is NewBusinessPolicyDetailsViewModel policyDetailsViewModel)
                        await policyDetailsViewModel.CopyMessageToClipboard(obj);
                }));
            }
            return copyMessageCommand;
        }
    }

    private ICommand dialPhoneNumberCommand;
    public ICommand DialPhoneNumberCommand
    {
        get
        {
            if (dialPhoneNumberCommand == null)
            {
                dialPhoneNumberCommand = new Command(new Action<object>((obj) =>
                {
                    // get hold of the ViewModel                    
                    if (Parent.BindingContext is NewBusinessPolicyDetailsViewModel policyDetailsViewModel)
                        policyDetailsViewModel.DialPhoneNumber(obj);
                }));
            }
            return dialPhoneNumberCommand;
        }
    }

    public NBMessageThreadItemTemplate()
    {
        // This must run first, because it creates titleLabel and messageLabel, which the behaviors
        // below are added to.
        InitializeComponent();

        //Creating touch behavior which using for copy feature  
        var titleBehavior = UIHelpers.GetCopyTouchBehavior(CopyMessageCommand, "MessageTitle");
        titleLabel.Behaviors.Add(titleBehavior);

        //Creating touch behavior which using for copy && call feature 
        var bodyBehavior = UIHelpers.GetCopyAndDialTouchBehavior(CopyMessageCommand, DialPhoneNumberCommand, "MessageBody.FormattedBodyText");
        messageLabel.Behaviors.Add(bodyBehavior);

    }

    public event EventHandler DocumentLinkTapped;
    /// <summary>
    /// Passes the original sender on, so subscribers receive the element that was tapped rather
    /// than this view.
    /// </summary>
    private void OnDocumentLinkTapped(object sender, EventArgs e)
    {
        DocumentLinkTapped?.Invoke(sender, e);
    }

    public event EventHandler CloseTapped;

    public void OnCloseTapped(object sender, EventArgs e)
    {
        CloseTapped?.Invoke(sender, e);
    }
}
