/*
 * Declares device services the shared code calls through one interface: phone calls, toast
 * messages, cookie clearing, notification badge updates, and saving, locating and sharing PDF
 * files by file name.
 */
namespace NordaVo.Utilities
{
    /// <summary>
    /// The platform's own services that the shared code calls.
    /// </summary>
    public interface IPlatformUtilities
    {
        void MakePhoneCall(string name, string number);

        void DisplayToastMessage(string message);

        void ClearCookies();

        void UpdateNotificationBadgeNumber(int countToBeDecreased, bool clearAll = false);

        string GetPdfUrl(string fileName);

        string GetPdfFileLocation(string fileName = "");

        string SavePdf(MemoryStream fileStream, string fileName);

        void SharePdf(string title, string fileName);
    }
}
