/*
 * Specialises a button-list device so its list is an interlock UI list: it builds that list, reads
 * its current value and passes mode changes on, logging through the console callback.
 */
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Extension;
using System;

namespace SOLNOTEC.SDK.Device
{
	public class CPLLCSDKDeviceListInterlock : CPLLCSDKDeviceButtonList
	{
		public CPLLCSDKDeviceListInterlock(
		    ICPLLCOwner owner,
		    SOLNOTECListButtonsDevice device,
		    string item,
		    int number = 10)
			: base(
				  owner,
				  device,
				  item,
				  number
			    )
		{
		}

		protected override CPLLCSDKExtensionUIButtonList newList(string item, int number)
		{
			onConsole?.Invoke($"[{owner().Name}] NewKeypad, File = {item}, Count = {number}");
			return new CPLLCSDKExtensionUIListInterlock(device(), this.settings().coverType, 100, item, number);
		}

		public string Current
		{
			get
			{
				// Gives an empty string when the list is null or not an interlock list.
				return (_list as CPLLCSDKExtensionUIListInterlock)?.Current ?? String.Empty;
			}
		}

		/// <summary>
		/// Always logs the mode, but the change is dropped unless the list is an interlock list.
		/// </summary>
		public void setMode(string mode)
		{
			onConsole?.Invoke($"[{owner().Name}] SetMode , Mode = {mode}");
			(_list as CPLLCSDKExtensionUIListInterlock)?.setMode(mode);
		}
	}
}
