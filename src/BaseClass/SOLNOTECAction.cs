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

		private SOLNOTECAction(string name)
		{
			this.Name = name;
		}

		// The host runs the action.
		public void execute(IDictionary<string, DriverEntityValue> usrParams)
		{
			this.onExecuted?.Invoke(this.Name, usrParams);
		}

		// ==== FACTORIES ====

		// An action already registered under the name is returned as it is. The host runs every action
		// alike, by name, so the text, caption, range and format of a definition are not kept.
		private static SOLNOTECAction add(CPLLCSDKExtension owner, string name)
		{
			if (!owner.Actions.TryGetValue(name, out SOLNOTECAction action))
			{
				action = new SOLNOTECAction(name: name);
				owner.Actions[name] = action;
			}
			return action;
		}

		public static SOLNOTECAction UI(CPLLCSDKExtension owner, string name)
		{
			return SOLNOTECAction.add(owner: owner, name: name);
		}

		public static SOLNOTECAction SQ(CPLLCSDKExtension owner, string name, string text)
		{
			return SOLNOTECAction.add(owner: owner, name: name);
		}

		public static SOLNOTECAction get<T>(CPLLCSDKExtension owner, string name, string text, string caption, string condition, (T min, T max, T step) range, string format)
		{
			return SOLNOTECAction.add(owner: owner, name: name);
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
