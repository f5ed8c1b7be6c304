/*
 * Holds the device's on or off state under its caption: the configuration item seeds it, and the
 * Enable and Disable actions set it. establishProperties must run before retrieveAttributes or
 * State, which read prState. An Enable or Disable event fires only when the state really changes.
 */
using System;

using SOLNOTEC.BaseClass;

namespace SOLNOTEC.SDK.Extension
{
	// Enables or disables the device: a configuration item, a property, the actions "Enable" and
	// "Disable", and an event of each name when the state changes.
	public class CPLLCSDKExtensionUIEnableDisable : CPLLCSDKExtensionUIControl
	{
		private const string ENABLE = "Enable";
		private const string DISABLE = "Disable";

		private readonly string caption;
		private SOLNOTECProperty<bool> prState;

		public Action<bool> onValueChanged;

		public CPLLCSDKExtensionUIEnableDisable(CPLLCSDKExtension owner, string caption, int submit) : base(owner, submit)
		{
			this.caption = caption;
		}

		public bool State
		{
			get { return this.prState.Value; }
		}

		public void establishAttributes()
		{
			this.owner.nvData.addBoolean(key: this.caption, name: this.caption, description: "Yes = the device works; No = it is offline", defValue: true, rebootReq: false, readOnly: false);
		}

		public void retrieveAttributes()
		{
			// Assigning through Value publishes only when the saved state differs from the current
			// one.
			this.prState.Value = this.owner.nvData.getBool(key: this.caption);
		}

		public void establishProperties()
		{
			// Starts true, like the configuration item's default.
			this.prState = new SOLNOTECProperty<bool>(owner: this.owner, name: this.caption, value: true);
		}

		public void establishActions()
		{
			this.newAction(name: ENABLE).onExecuted += (action, usrParams) => this.setState(value: true);
			this.newAction(name: DISABLE).onExecuted += (action, usrParams) => this.setState(value: false);
		}

		public void establishEvents()
		{
			foreach (string name in new[] { ENABLE, DISABLE })
			{
				SOLNOTECEvent.Remove(owner: this.owner, name: name);
				this.owner.Events[name] = new SOLNOTECEvent(owner: this.owner, name: name, caption: name, feedback: true);
			}
		}

		private void setState(bool value)
		{
			this.onConsole?.Invoke($"{this.caption}: {value}");
			// Compared before the assignment: Disable run twice fires the Disable event once but
			// calls onValueChanged twice.
			bool changed = (this.State != value);
			// The new state is not written to the configuration item, so retrieveAttributes sets
			// the item's value back.
			this.prState.Value = value;
			if (changed && this.owner.Events.TryGetValue((value) ? ENABLE : DISABLE, out SOLNOTECEvent ev))
			{
				ev.Trigger();
			}
			this.onValueChanged?.Invoke(value);
		}
	}
}
