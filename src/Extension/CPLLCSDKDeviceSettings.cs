namespace SOLNOTEC.SDK.Extension
{
	public class CPLLCSDKDeviceSettings
	{
		public bool isExtension;
		public string licenseKey;
		public string licenseBundle;
		public bool hasEnableDisable;
		public string coverType;
		public string uiTitle;
		public string iconClose;
		public bool promptScreen;
		public bool promptPin;
		public bool promptClick;
		public bool promptTileOnly;
		public bool promptTransition;
		public bool promptAuto;
		public bool promptStop;
		public bool promptFields;
		public bool promptFeedback;
		public bool promptIcons;
		public bool promptPolling;
		public bool defClick;
		public bool defFeedback;
		public bool defHome;
		public bool defRoom;
		public bool defTileOnly;
		// Filled from the screen's configuration: show a Home or a Room button in the page header.
		public bool hasHome;
		public bool hasRoom;
	}
}
