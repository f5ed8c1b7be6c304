using System;

using SOLNOTEC.BaseClass;

namespace SOLNOTEC.SDK.Extension
{
	// What the driver's controls share.
	public abstract class CPLLCSDKExtensionUIControl
	{
		protected readonly CPLLCSDKExtension owner;
		protected readonly int submit;

		public Action<string> onConsole;
		public Action<string, Exception> onException;
		// hasSequence offers the control's action to sequences; hasSave and hasEvent are turned off by
		// every caller.
		public bool hasSequence = true;
		public bool hasSave;
		public bool hasEvent;

		protected CPLLCSDKExtensionUIControl(CPLLCSDKExtension owner, int submit)
		{
			this.owner = owner;
			this.submit = submit;
		}

		public virtual void Dispose()
		{
		}

		// Registers the action afresh, for sequences or for the page only.
		protected SOLNOTECAction newAction(string name)
		{
			SOLNOTECAction.Remove(owner: this.owner, name: name);
			return (this.hasSequence) ? SOLNOTECAction.SQ(owner: this.owner, name: name, text: name) : SOLNOTECAction.UI(owner: this.owner, name: name);
		}
	}
}
