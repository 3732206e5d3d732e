/*
 * Holds one fund's number, name, crediting-method description, value and allocation percentage,
 * with the snake_case names kept as they stand.
 */
namespace NordaVo.Model
{
    public class ELLATECFundInfo
    {
        public string fund_number { get; set; }
        public string fund_name { get; set; }
        public string fund_credit_meth_desc { get; set; }
        public double fund_value { get; set; }
        public double allocation_pct { get; set; }
    }
}
