using System;
namespace NordaVo.Models
{
    /// <summary>
    /// Record set information class.
    /// </summary>
    public class RecordSetInfo
    {
        /// <summary>
        /// Page Index
        /// </summary>
        public int PageIndex { get; set; }
        /// <summary>
        /// Page Size
        /// </summary>
        public int PageSize { get; set; }
        /// <summary>
        /// Sort Expression
        /// </summary>
        public string SortExpression { get; set; }
        /// <summary>
        /// Sort Direction
        /// </summary>
        public string SortDirection { get; set; }
    }
}
