/*
 * Gives a derived device list its owning driver, its device and the driver's settings, and builds
 * the list's buttons through newList.
 */
using System;

using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Extension;

namespace SOLNOTEC.SDK.Device
{
	// A device's button list, owned by a driver; the list itself is made by newList.
	public abstract class CPLLCSDKDeviceButtonList
	{
		private readonly ICPLLCOwner _owner;
		private readonly SOLNOTECListButtonsDevice _device;
		protected readonly CPLLCSDKExtensionUIButtonList _list;

		protected CPLLCSDKDeviceButtonList(ICPLLCOwner owner, SOLNOTECListButtonsDevice device, string item, int number)
		{
			this._owner = owner;
			this._device = device;
			// newList runs inside this base constructor, before the derived constructor's body, so
			// fields that body assigns are still unset when it runs.
			this._list = this.newList(item: item, number: number);
		}

		protected Action<string> onConsole
		{
			get { return this._owner.onConsole; }
		}

		protected ICPLLCOwner owner()
		{
			return this._owner;
		}

		protected SOLNOTECListButtonsDevice device()
		{
			return this._device;
		}

		protected CPLLCSDKDeviceSettings settings()
		{
			return this._owner.Settings;
		}

		protected abstract CPLLCSDKExtensionUIButtonList newList(string item, int number);
	}
}
