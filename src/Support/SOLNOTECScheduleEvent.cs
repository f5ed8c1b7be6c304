/*
 * One scheduled moment: the key handed back to handlers, and the time it is due.
 */
using System;

namespace SOLNOTEC.Support
{
	public class SOLNOTECScheduleEvent
	{
		public readonly string key;
		public readonly DateTime time;

		public SOLNOTECScheduleEvent(string key, DateTime time)
		{
			this.key = key;
			this.time = time;
		}
	}
}
