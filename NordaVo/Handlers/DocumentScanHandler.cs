/*
 * Offers a static document-scanner initialization method whose body is empty, so calling it does
 * nothing.
 */
using Microsoft.Maui.Handlers;
using NordaVo.Controls;
using NordaVo.Utilities;

namespace NordaVo.Handlers;

public class DocumentScanHandler
{
    #region Public Methods
    public static void InitializeIOSDocumentScanner()
    {
    }
    #endregion public Static Methods
}
