/*
 * Holds one rider's name, face value, value and indicator string.
 */
namespace NordaVo.Model
{
	public class RiderDetails
	{
		public string RiderName { get; set; }
		public double RiderFaceValue { get; set; }
		public double RiderValue { get; set; }
		public string RiderIndicator { get; set; }
	}
}
