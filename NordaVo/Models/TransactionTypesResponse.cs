/*
 * Response holding the list of transaction filter values.
 */
using System.Collections.Generic;

namespace NordaVo.Models
{
    public class TransactionTypesResponse
    {
        public List<string> TransactionFilterList { get; set; }
    }
}
