namespace NordaVo.Models;

/// <summary>
/// Commission Calendar Response
/// </summary>
public class CommissionCalendarResponse
{
    public List<CommissionCalender> CommissionCalenders { get; set; }
}

/// <summary>
/// Commission Calender
/// </summary>
public class CommissionCalender
{
    public string Company { get; set; }
    /// <summary>
    /// Dates are kept as the strings the service sends and are not parsed here.
    /// </summary>
    public string CommissionCutOffDate { get; set; }
    public string CommissionPayDate { get; set; }
}
