/*
 * A device's name, which the driver gives as its own Name, and its URL.
 */
namespace SOLNOTEC.BaseClass
{
	public class SOLNOTECBaseDevice
	{
		public string Name;
		public string URL;
	}
}
