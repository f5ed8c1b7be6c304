/*
 * Fires one named event through its driver's TriggerEvent; the constructor does not add it to the
 * driver's Events, so callers put it there.
 */
using SOLNOTEC.SDK.Extension;

namespace SOLNOTEC.BaseClass
{
	public class SOLNOTECEvent
	{
		private readonly CPLLCSDKExtension owner;
		private readonly string name;

		public SOLNOTECEvent(CPLLCSDKExtension owner, string name, string caption, bool feedback)
		{
			this.owner = owner;
			this.name = name;
		}

		public void Trigger()
		{
			this.owner.TriggerEvent(this.name);
		}

		public static void Remove(CPLLCSDKExtension owner, string name)
		{
			owner.Events.Remove(name);
		}
	}
}
