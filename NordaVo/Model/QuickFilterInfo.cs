/*
 * Represents one quick filter. Only FilterCount calls OnPropertyChanged when set; the icon and the
 * title do not.
 */
namespace NordaVo.Model
{
	public class QuickFilterInfo : BaseModel
	{
		private string filterCount;

		public string FilterIcon { get; set; }
		public string FilterTitle { get; set; }
		public string FilterCount
		{
			get { return filterCount; }
			set { filterCount = value; OnPropertyChanged(nameof(FilterCount)); }
		}
	}
}
