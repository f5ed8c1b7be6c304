/*
 * Adds the Home and Room configuration items when the settings ask for them, and copies their
 * values into the shared settings, where the page header reads them.
 */
using SOLNOTEC.BaseClass;

namespace SOLNOTEC.SDK.Extension
{
	// The page header: whether it shows a Home and a Room button.
	public class CPLLCSDKExtensionUIScreen : CPLLCSDKExtensionUIControl
	{
		private const string HOME = "Home";
		private const string ROOM = "Room";

		private readonly CPLLCSDKDeviceSettings settings;

		public CPLLCSDKExtensionUIScreen(CPLLCSDKExtension owner, SOLNOTECBaseDevice device, CPLLCSDKDeviceSettings settings, int submit) : base(owner, submit)
		{
			this.settings = settings;
		}

		public void establishAttributes()
		{
			// Without promptScreen the items are not added, and retrieveAttributes reads both as
			// false, as getBool does for a missing item.
			if (!this.settings.promptScreen) { return; }
			this.owner.nvData.addBoolean(key: HOME, name: "Home Button", description: "Yes = a Home button in the page header", defValue: this.settings.defHome, rebootReq: false, readOnly: false);
			this.owner.nvData.addBoolean(key: ROOM, name: "Room Button", description: "Yes = a Room button in the page header", defValue: this.settings.defRoom, rebootReq: false, readOnly: false);
		}

		public void retrieveAttributes()
		{
			// Writes into the settings object shared with the driver, so the header reflects this
			// after the next page build.
			this.settings.hasHome = this.owner.nvData.getBool(key: HOME);
			this.settings.hasRoom = this.owner.nvData.getBool(key: ROOM);
			this.onConsole?.Invoke($"Screen: Home [{this.settings.hasHome}], Room [{this.settings.hasRoom}]");
		}
	}
}
