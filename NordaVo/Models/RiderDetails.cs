/*
 * Holds one rider's name, two numeric values and a string indicator.
 */
namespace NordaVo.Models;

public class RiderDetails
{
	public string RiderName { get; set; }

	public double RiderFaceValue { get; set; }

	public double RiderValue { get; set; }

	public string RiderIndicator { get; set; }
}
