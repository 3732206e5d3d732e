namespace NordaVo.Views;

/// <summary>
/// The documents to upload to a new business policy, with their message.
/// </summary>
public partial class NBPolicyUploadDetails : MessagePanel
{
    public NBPolicyUploadDetails()
    {
        InitializeComponent();
    }
}
