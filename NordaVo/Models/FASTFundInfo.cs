/*
 * Holds one fund strategy row of a policy, as strings.
 */
namespace NordaVo.Models
{
    public class FASTFundInfo
    {
        public string StrategyName { get; set; }
        public string StrategyValue { get; set; }
        public string StrategyPercent { get; set; }
    }
}
