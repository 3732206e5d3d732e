#pragma warning disable 1591

namespace NordaVo.Utility {
    
    
    public class Resource : _Microsoft.Android.Resource.Designer.Resource {

        public Resource() : base() {
        }

    }
}
#pragma warning restore 1591
