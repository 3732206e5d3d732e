using _Microsoft.Android.Resource.Designer;

namespace NordaVo.Data {
	public class Resource : _Microsoft.Android.Resource.Designer.Resource {
		public Resource() {
		}
	}
}
