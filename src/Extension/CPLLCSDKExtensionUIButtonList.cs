using System.Collections.Generic;

using SOLNOTEC.BaseClass;

namespace SOLNOTEC.SDK.Extension
{
	// The buttons of a device's list that are on.
	public class CPLLCSDKExtensionUIButtonList
	{
		protected readonly List<string> on = new List<string>();

		public CPLLCSDKExtensionUIButtonList(SOLNOTECListButtonsDevice device, string coverType, int submit, string item, int number)
		{
		}
	}
}
