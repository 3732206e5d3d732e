/*
 * Describes one quick filter with light and dark icons and a title. FilterCount calls
 * OnPropertyChanged on each set, so its count can update after display.
 */
namespace NordaVo.Models;

public class QuickFilterInfo : BaseModel
{
    private string filterCount;

    public string FilterIconLight { get; set; }
    public string FilterIconDark { get; set; }
    public string FilterTitle { get; set; }

    public string FilterCount
    {
        get => filterCount;
        set
        {
            filterCount = value;
            OnPropertyChanged(nameof(FilterCount));
        }
    }
}
