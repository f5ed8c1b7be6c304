/*
 * A page button whose caption names both its state property and its action; pressing runs
 * onButtonPressed, and createUI writes its HTML line from the ui text.
 */
using System;

using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Host;

namespace SOLNOTEC.SDK.Extension
{
	// A button: its action, under its caption, presses it, and its state (ID, label, visible, dim) is a
	// property.
	public class CPLLCSDKExtensionUIButton : CPLLCSDKExtensionUIControl
	{
		private readonly string caption;
		private readonly CPLLCSDKUIXButton ui;
		private SOLNOTECProperty<string> prState;

		public Action onButtonPressed;

		public CPLLCSDKExtensionUIButton(CPLLCSDKExtension owner, string caption, int submit, CPLLCSDKUIXButton ui) : base(owner, submit)
		{
			this.caption = caption;
			this.ui = ui;
		}

		public void establishProperties()
		{
			// Sharing the caption with the action, a second button of the same caption replaces
			// both.
			this.prState = new SOLNOTECProperty<string>(owner: this.owner, name: this.caption, value: string.Empty);
		}

		public void establishActions()
		{
			this.newAction(name: this.caption).onExecuted += (action, usrParams) =>
			{
				this.onConsole?.Invoke($"{this.caption}: pressed");
				this.onButtonPressed?.Invoke();
			};
		}

		public void updateUI(string ID, string label, bool visible, bool dim)
		{
			// ID "b1", label "Up", visible and not dim give "b1,Up,True,False"; an unchanged
			// string is not published again.
			this.prState.Value = string.Join(",", ID, label, visible, dim);
		}

		public void initializeUI()
		{
			// Publishes even an unchanged state, which the Value setter would skip.
			this.prState.publish();
		}

		public string createUI(int pos)
		{
			return CPLLCSDKUIX.line(pos: pos, text: $"<button id=\"{this.ui.text}\">{this.ui.uiText}</button>");
		}
	}
}
