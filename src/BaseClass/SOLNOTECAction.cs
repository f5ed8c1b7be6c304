using System;
using System.Collections.Generic;

using Crestron.DeviceDrivers.EntityModel.Data;

using SOLNOTEC.SDK.Extension;

namespace SOLNOTEC.BaseClass
{
	public class SOLNOTECAction
	{
		public event Action<string, IDictionary<string, DriverEntityValue>> onExecuted;

		public readonly string Name;
		// The text it is offered to sequences under (none for the page and the tile only), and its one
		// parameter, if any.
		public readonly string Text;
		public readonly string Parameter;

		private SOLNOTECAction(string name, string text, string parameter)
		{
			this.Name = name;
			this.Text = text;
			this.Parameter = parameter;
		}

		// The host runs the action.
		public void execute(IDictionary<string, DriverEntityValue> usrParams)
		{
			this.onExecuted?.Invoke(this.Name, usrParams);
		}

		// ==== FACTORIES ====

		// An action already registered under the name is returned as it is.
		private static SOLNOTECAction add(CPLLCSDKExtension owner, string name, string text, string parameter)
		{
			if (!owner.Actions.TryGetValue(name, out SOLNOTECAction action))
			{
				action = new SOLNOTECAction(name: name, text: text, parameter: parameter);
				owner.Actions[name] = action;
			}
			return action;
		}

		public static SOLNOTECAction UI(CPLLCSDKExtension owner, string name)
		{
			return SOLNOTECAction.add(owner: owner, name: name, text: null, parameter: null);
		}

		public static SOLNOTECAction SQ(CPLLCSDKExtension owner, string name, string text)
		{
			return SOLNOTECAction.add(owner: owner, name: name, text: text, parameter: null);
		}

		public static SOLNOTECAction get<T>(CPLLCSDKExtension owner, string name, string text, string caption, string condition, (T min, T max, T step) range, string format)
		{
			return SOLNOTECAction.add(owner: owner, name: name, text: text, parameter: condition);
		}

		public static void Remove(CPLLCSDKExtension owner, string name)
		{
			owner.Actions.Remove(name);
		}

		public static long getLong(IDictionary<string, DriverEntityValue> usrParams, string param)
		{
			return (long)usrParams[param].Value;
		}
	}
}
