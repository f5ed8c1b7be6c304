// Stand-in for Crestron Home's driver SDK (Crestron.DeviceDrivers.*), which cannot be had here: only the
// types and members that the driver and the SOLNOTEC SDK call, doing the plain work the host needs.
using System;
using System.Collections.Generic;

using Crestron.DeviceDrivers.EntityModel;
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK.EntityModel;

namespace Crestron.DeviceDrivers.EntityModel.Data
{
	// One value of a property, a parameter or a configuration item: a bool, a long or a string.
	public struct DriverEntityValue
	{
		public readonly object Value;

		private DriverEntityValue(object value)
		{
			this.Value = value;
		}

		public static implicit operator DriverEntityValue(bool value) => new DriverEntityValue(value);
		public static implicit operator DriverEntityValue(long value) => new DriverEntityValue(value);
		public static implicit operator DriverEntityValue(string value) => new DriverEntityValue(value);
	}
}

namespace Crestron.DeviceDrivers.EntityModel
{
	// An error message per configuration item key.
	public class ConfigurationItemErrors : Dictionary<string, string>
	{
		public ConfigurationItemErrors(IDictionary<string, string> errors) : base(errors)
		{
		}
	}

	public delegate ConfigurationItemErrors ApplyConfigurationItemsHandler(DataDrivenConfigurationController.ApplyConfigurationAction action, string stepId, IDictionary<string, DriverEntityValue?> values);

	// The host applies configuration through it, one step at a time.
	public class DataDrivenConfigurationController
	{
		public enum ApplyConfigurationAction
		{
			Apply
		}

		private readonly ApplyConfigurationItemsHandler applyConfigurationItems;

		public DataDrivenConfigurationController(ApplyConfigurationItemsHandler applyConfigurationItems)
		{
			this.applyConfigurationItems = applyConfigurationItems;
		}

		public ConfigurationItemErrors ApplyStep(string stepId, IDictionary<string, DriverEntityValue?> values)
		{
			return this.applyConfigurationItems(ApplyConfigurationAction.Apply, stepId, values);
		}
	}
}

namespace Crestron.DeviceDrivers.SDK.EntityModel
{
	// Passes property changes to the host: at once, or, inside a batch, each property once with its last
	// value when the batch is disposed.
	public class PropertyChangeTracker : IDisposable
	{
		public event Action<string, object> PropertyChanged;

		private readonly Dictionary<string, object> batch = new Dictionary<string, object>();
		private int depth;

		public void Changed(string name, object value)
		{
			lock (this.batch)
			{
				if (this.depth > 0)
				{
					this.batch[name] = value;
					return;
				}
			}
			this.PropertyChanged?.Invoke(name, value);
		}

		public IDisposable StartBatchedUpdate(bool forceUpdate)
		{
			lock (this.batch)
			{
				this.depth++;
			}
			return this;
		}

		public void Dispose()
		{
			List<KeyValuePair<string, object>> changes;
			lock (this.batch)
			{
				if (--this.depth > 0) { return; }
				changes = new List<KeyValuePair<string, object>>(this.batch);
				this.batch.Clear();
			}
			foreach (var change in changes)
			{
				this.PropertyChanged?.Invoke(change.Key, change.Value);
			}
		}
	}
}

namespace Crestron.DeviceDrivers.SDK
{
	public class DriverControllerCreationArgs
	{
	}

	// The host's store of the driver's saved values, kept between starts.
	public class DriverImplementationResources
	{
		public readonly IDictionary<string, object> DataStore = new Dictionary<string, object>();
	}

	// The base of an extension driver: what the host hears from it and applies configuration through.
	public abstract class DriverExtension
	{
		public event Action DefinitionChanged;
		public event Action<string> EventTriggered;

		public PropertyChangeTracker PropertyChangeTracker { get; } = new PropertyChangeTracker();
		public DataDrivenConfigurationController ConfigurationController { get; protected set; }

		protected void RaiseDefinitionChangedEvent()
		{
			this.DefinitionChanged?.Invoke();
		}

		public void TriggerEvent(string name)
		{
			this.EventTriggered?.Invoke(name);
		}
	}
}
