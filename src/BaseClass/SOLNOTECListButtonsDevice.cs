namespace SOLNOTEC.BaseClass
{
	// A device with a list of buttons.
	public class SOLNOTECListButtonsDevice : SOLNOTECBaseDevice
	{
	}
}
