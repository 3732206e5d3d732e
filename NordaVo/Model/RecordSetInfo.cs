/*
 * Paging and sorting request: a page index and size, plus the sort expression and direction as
 * strings.
 */
namespace NordaVo.Model
{
    public class RecordSetInfo
    {
        public int PageIndex { get; set; }

        public int PageSize { get; set; }

        public string SortExpression { get; set; }

        public string SortDirection { get; set; }
    }
}
