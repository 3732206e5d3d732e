namespace NordaVo.Model
{
    public class Resource : _Microsoft.Android.Resource.Designer.Resource
    {
    }
}
