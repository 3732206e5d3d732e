/*
 * Holds two string-to-string dictionaries, one of phone values and one of email values.
 */
using System.Collections.Generic;
namespace NordaVo.Model
{
    public class ServiceContactConfiguration
    {
        public Dictionary<string, string> DiamondClubPhone { get; set; }
        public Dictionary<string, string> DiamondClubEmail { get; set; }
    }
}
