/*
 * Support page view that hands its scroll view to the base view, feeds each scroll offset through
 * the inherited handler, and reformats the phone entry as text changes.
 */
using NordaVo.Utilities;
using NordaVo.ViewModels;

namespace NordaVo.Views;

public partial class SupportView : LoggedInBaseView
{
    #region fields 

    #region fields

    private double prevScrollY = 0.0;

    #endregion fields

    #region constructor

    public SupportView()
    {
        InitializeComponent();

        // Must run after InitializeComponent, which creates scrollView.
        CurrentPageScrollView = scrollView;
    }

    #endregion constructor

    #endregion fields

    #region eventMethods

    #region OnPageScrolled

    private void OnPageScrolled(object sender, ScrolledEventArgs e)
    {
        // prevScrollY holds the last offset and is replaced by the handler's result.
        prevScrollY = OnContentScrolled(e, prevScrollY);
    }

    #endregion OnPageScrolled

    #region OnPhoneNumberChanged

    private void OnPhoneNumberChanged(object sender, TextChangedEventArgs e)
    {
        if(string.IsNullOrWhiteSpace(e.NewTextValue))
        {
            return;
        }

        string strNewValue = e.NewTextValue.Replace("-", "");
        string strOldValue = e.OldTextValue?.Replace("-", "");
        // Text that differs only in dashes, such as the formatter's own output, is not
        // reformatted.
        if (strNewValue == strOldValue)
        {
            return;
        }

        entryPhone.EntryText = strNewValue.ToPhoneNumberFormat();
    }

    #endregion OnPhoneNumberChanged

    #endregion eventMethods
}
