using System.Collections.Generic;

using Crestron.DeviceDrivers.EntityModel.Data;

namespace SOLNOTEC.Support
{
	// The driver's configuration items, and its saved values, which live in the host's store.
	public class SOLNOTECNVData
	{
		private readonly Dictionary<string, object> items = new Dictionary<string, object>();
		private readonly IDictionary<string, object> store;

		public SOLNOTECNVData(IDictionary<string, object> store)
		{
			this.store = store;
		}

		// ==== CONFIGURATION ITEMS ====

		public void addBoolean(string key, string name, string description, bool defValue, bool rebootReq, bool readOnly)
		{
			this.items[key] = defValue;
		}

		// An item never added reads false.
		public bool getBool(string key)
		{
			return (this.items.TryGetValue(key, out object value) && (bool)value);
		}

		// Why value cannot be the item's, or null when it can.
		public string checkItem(string key, DriverEntityValue? value)
		{
			if (!this.items.TryGetValue(key, out object current)) { return "no such configuration item"; }
			return (value?.Value?.GetType() == current.GetType()) ? null : $"takes a {current.GetType().Name}, not '{value?.Value}'";
		}

		public void setItem(string key, DriverEntityValue? value)
		{
			this.items[key] = value.Value.Value;
		}

		// ==== SAVED VALUES ====

		public void addSaved(string key, object value)
		{
			this.store.TryAdd(key, value);
		}

		public void storeSaved(string key, object value)
		{
			this.store[key] = value;
		}

		public T getSaved<T>(string key, T defValue)
		{
			return (this.store.TryGetValue(key, out object value) && (value is T saved)) ? saved : defValue;
		}
	}
}
