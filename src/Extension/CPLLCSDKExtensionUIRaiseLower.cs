/*
 * A slider of type T: its key comes from the condition format and the submit number, and names its
 * value property, its shown flag and its action. The action's parameter is passed on to
 * onValueChanged; setValue and updateUI change what the host shows, and createUI writes the page
 * line from the current value and range.
 */
using System;

using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Host;

namespace SOLNOTEC.SDK.Extension
{
	// A slider: its value and whether it is shown are properties, and its action, under its key, sends a
	// new value in the parameter of the same name.
	public class CPLLCSDKExtensionUIRaiseLower<T> : CPLLCSDKExtensionUIControl
	{
		private readonly string caption;
		private readonly string format;
		private readonly string key;
		private SOLNOTECProperty<T> prValue;
		private SOLNOTECProperty<bool> prShown;

		public Action<T> onValueChanged;

		public CPLLCSDKExtensionUIRaiseLower(CPLLCSDKExtension owner, string caption, int submit, string format, string condition) : base(owner, submit)
		{
			this.caption = caption;
			this.format = format;
			// condition is a format string with the submit number as {0}: "LEVEL_{0}" with submit
			// 3 gives key "LEVEL_3".
			this.key = string.Format(condition, submit);
		}

		/// <summary>
		/// Holds default values until setRange runs; createUI reads it then.
		/// </summary>
		public (T min, T max, T step) prRange { get; private set; }

		public void setRange(T min, T max, T step)
		{
			this.prRange = (min, max, step);
		}

		public void setValue(T value)
		{
			this.prValue.Value = value;
		}

		public void establishProperties()
		{
			this.prValue = new SOLNOTECProperty<T>(owner: this.owner, name: this.key, value: default(T));
			// The shown flag is the key plus "_SHOWN", e.g. "LEVEL_3_SHOWN".
			this.prShown = new SOLNOTECProperty<bool>(owner: this.owner, name: $"{this.key}_SHOWN", value: true);
		}

		public void establishActions()
		{
			SOLNOTECAction.Remove(owner: this.owner, name: this.key);
			SOLNOTECAction.get<T>(owner: this.owner, name: this.key, text: (this.hasSequence) ? this.caption : null, caption: this.caption, condition: this.key, range: this.prRange, format: this.format).onExecuted += (action, usrParams) =>
			{
				this.onConsole?.Invoke($"{this.caption} [{this.key}]: {usrParams[this.key].Value}");
				// The cast unboxes, so T must match the sent type exactly: a long sent to a slider
				// of int throws, and so does a missing parameter.
				this.onValueChanged?.Invoke((T)usrParams[this.key].Value);
			};
		}

		public void updateUI(bool hidden = false)
		{
			this.prShown.Value = !hidden;
		}

		public void initializeUI()
		{
			this.prValue.publish();
			this.prShown.publish();
		}

		public string createUI(int pos)
		{
			// With format "{0}%" and value 40 the span shows "40%"; with no format, the plain
			// value.
			string text = (this.format == null) ? $"{this.prValue.Value}" : string.Format(this.format, this.prValue.Value);
			return CPLLCSDKUIX.line(pos: pos, text: $"<div class=\"slider\" id=\"{this.key}\"><label>{this.caption}</label><input type=\"range\" min=\"{this.prRange.min}\" max=\"{this.prRange.max}\" step=\"{this.prRange.step}\" value=\"{this.prValue.Value}\"/><span>{text}</span></div>");
		}
	}
}
