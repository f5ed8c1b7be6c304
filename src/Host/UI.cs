namespace SOLNOTEC.SDK.Host
{
	// Names of the properties and events the host shows.
	public static class UI
	{
		public const string TURN_ON = "TURN_ON";
		public const string TURN_OFF = "TURN_OFF";
		public const string STATUS = "STATUS";
		public const string UI_STATUS = "UI_STATUS";
		public const string LABEL = "LABEL";
		public const string HAS_CONTROLS = "HAS_CONTROLS";
		public const string UI_OPEN = "UI_OPEN";
	}
}
