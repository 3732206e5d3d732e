/*
 * A projection result with monthly contribution, retirement age, current age, four projected ages
 * with their incomes as text, and four bar heights.
 */
using Newtonsoft.Json;
namespace NordaVo.Models;

public class GLIRProjectionsResponse
{
    public double MonthlyContribution { get; set; }

    public int RetirementAge { get; set; }

    public string CurrentAge { get; set; }

    /// <summary>
    /// Each of these properties reads the JSON key numbered one higher. Age1 takes "Age2" up to
    /// Age4 taking "Age5", and IncomeAtAge1 to 4 take IncomeAtAge2 to 5, so JSON keys Age1 and
    /// IncomeAtAge1 are never read.
    /// </summary>
    [JsonProperty("Age2")]
    public string Age1 { get; set; }
    [JsonProperty("Age3")]
    public string Age2 { get; set; }
    [JsonProperty("Age4")]
    public string Age3 { get; set; }
    [JsonProperty("Age5")]
    public string Age4 { get; set; }

    [JsonProperty("IncomeAtAge2")]
    public string IncomeAtAge1 { get; set; }
    [JsonProperty("IncomeAtAge3")]
    public string IncomeAtAge2 { get; set; }
    [JsonProperty("IncomeAtAge4")]
    public string IncomeAtAge3 { get; set; }
    [JsonProperty("IncomeAtAge5")]
    public string IncomeAtAge4 { get; set; }

    /// <summary>
    /// The bar heights have no JsonProperty, so they bind to JSON keys of their own names.
    /// </summary>
    public double BarHeightAge1 { get; set; }
    public double BarHeightAge2 { get; set; }
    public double BarHeightAge3 { get; set; }
    public double BarHeightAge4 { get; set; }
}
