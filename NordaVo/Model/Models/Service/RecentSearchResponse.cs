/*
 * Internal response shape holding a list of recent search strings.
 */
using System.Collections.Generic;

namespace NordaVo.Model.Models.Service
{
    class RecentSearchResponse
    {
        public List<string> RecentSearchList { get; set; }

    }
}
