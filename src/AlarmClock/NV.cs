namespace SOLNOTEC.SDK.AlarmClock
{
	// Keys of the alarm's configuration item and saved values.
	public static class NV
	{
		public const string IS_12_HOUR = "IS_12_HOUR";
		public const string ALARM_HOUR = "ALARM_HOUR";
		public const string ALARM_MINUTE = "ALARM_MINUTE";
		public const string ALARM_STATE = "ALARM_STATE";
	}
}
