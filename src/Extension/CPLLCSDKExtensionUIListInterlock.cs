using SOLNOTEC.BaseClass;

namespace SOLNOTEC.SDK.Extension
{
	// A button list of which one mode at most is on: turning one on turns the others off.
	public class CPLLCSDKExtensionUIListInterlock : CPLLCSDKExtensionUIButtonList
	{
		public CPLLCSDKExtensionUIListInterlock(SOLNOTECListButtonsDevice device, string coverType, int submit, string item, int number) : base(device, coverType, submit, item, number)
		{
		}

		// The mode that is on; empty before any.
		public string Current
		{
			get { return (this.on.Count > 0) ? this.on[0] : string.Empty; }
		}

		public void setMode(string mode)
		{
			this.on.Clear();
			this.on.Add(mode);
		}
	}
}
