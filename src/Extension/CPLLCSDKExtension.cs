/*
 * Base of a driver: it reads the licence once on creation, then a derived class defines its items,
 * properties and actions between beginExtension and onEnd. Properties, events and actions are kept
 * by name in dictionaries that the control classes fill. Each configuration step the host applies
 * is first checked item by item and stored only when all items pass; a change of the Debug item is
 * then reported through debuggingChanged.
 */
using System;
using System.Collections.Generic;

using Crestron.DeviceDrivers.EntityModel;
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK;

using Licensing;

using SOLNOTEC.BaseClass;
using SOLNOTEC.Support;
using SOLNOTEC.SDK.Host;

namespace SOLNOTEC.SDK.Extension
{
	public abstract class CPLLCSDKExtension : DriverExtension, ICPLLCOwner, IDisposable
	{
		// ==== DEFINITIONS ====

		public const string EVENT_CLICK = "EVENT_CLICK";
		public const string UI_ICON = "UI_ICON";
		public const string UI_CAPTION = "UI_CAPTION";
		public const string PAGE_ID = "PAGE_ID";
		private const string DEBUG = "Debug";

		/// <summary>
		/// Starts the console lines this class writes, such as the licence line.
		/// </summary>
		public readonly string prefix;
		public readonly SOLNOTECBaseDevice Device;
		public readonly SOLNOTECNVData nvData;
		public readonly Dictionary<string, object> Properties = new Dictionary<string, object>();
		public readonly Dictionary<string, SOLNOTECEvent> Events = new Dictionary<string, SOLNOTECEvent>();
		public readonly Dictionary<string, SOLNOTECAction> Actions = new Dictionary<string, SOLNOTECAction>();
		// The errors of the configuration step being applied, by item key.
		public readonly Dictionary<string, string> configurationErrors = new Dictionary<string, string>();

		// ==== FIELDS ====

		public bool isEnabled;
		public bool isInitialized;
		public bool initializing;
		/// <summary>
		/// onException sets it; no method here clears it.
		/// </summary>
		public bool _hasError;

		public CPLLCSDKDeviceSettings Settings { get; }
		public Action<string> onConsole { get; set; }
		public bool isLicensed { get; internal set; }
		public string Name { get { return this.Device.Name; } }
		/// <summary>
		/// Reads false until beginExtension adds the Debug item, as getBool does for a missing
		/// item.
		/// </summary>
		public bool isTesting { get { return this.nvData.getBool(key: DEBUG); } }

		// ==== CONSTRUCTOR ====

		protected CPLLCSDKExtension(DriverControllerCreationArgs args, DriverImplementationResources resources, SOLNOTECBaseDevice device, CPLLCSDKDeviceSettings settings, string prefix)
		{
			this.prefix = prefix;
			this.Device = device;
			this.Settings = settings;
			// Set before the licence line below, so that line reaches standard error.
			this.onConsole = this.toConsole;
			this.nvData = new SOLNOTECNVData(store: resources.DataStore);
			// The licence server is asked once; nothing but a test sets isLicensed after it.
			this.isLicensed = LicenseServer.isLicensed(licenseKey: settings.licenseKey);
			this.onConsole?.Invoke($"{this.prefix}: isLicensed [{this.isLicensed}]");
		}

		public virtual void Dispose()
		{
			// Properties are left in place.
			this.Actions.Clear();
			this.Events.Clear();
		}

		// ==== CONSOLE ====

		public void toConsole(string message)
		{
			Console.Error.WriteLine(message);
		}

		public void onException(string message, Exception e)
		{
			this._hasError = true;
			this.toConsole($"{message}: {e}");
		}

		// ==== DEFINITION ====

		protected void beginExtension(bool attributes, bool serialize)
		{
			// Stays true until onEnd clears it.
			this.initializing = true;
			if (attributes)
			{
				this.nvData.addBoolean(key: DEBUG, name: "Debug", description: "Yes = write the driver's log", defValue: false, rebootReq: false, readOnly: false);
			}
		}

		protected void endExtension(ApplyConfigurationItemsHandler applyConfigurationItems)
		{
			// The host applies every configuration step through this controller, so it must exist
			// before the first step is applied.
			this.ConfigurationController = new DataDrivenConfigurationController(applyConfigurationItems: applyConfigurationItems);
		}

		protected void establishPropertiesUI()
		{
			new SOLNOTECProperty<string>(owner: this, name: UI.UI_OPEN, value: string.Empty);
			new SOLNOTECProperty<string>(owner: this, name: UI_ICON, value: this.Settings.iconClose);
			new SOLNOTECProperty<string>(owner: this, name: UI_CAPTION, value: string.Empty);
			new SOLNOTECProperty<bool>(owner: this, name: UI.HAS_CONTROLS, value: false);
		}

		protected void establishPropertiesMain()
		{
			new SOLNOTECProperty<string>(owner: this, name: UI.STATUS, value: string.Empty);
			new SOLNOTECProperty<string>(owner: this, name: UI.UI_STATUS, value: string.Empty);
			new SOLNOTECProperty<string>(owner: this, name: UI.LABEL, value: string.Empty);
		}

		// ==== CONFIGURATION ====

		// Stores the step's values; a value for no item, or of the wrong type, goes into
		// configurationErrors and then none of the step is stored.
		protected virtual ConfigurationItemErrors ApplyConfigurationItems(DataDrivenConfigurationController.ApplyConfigurationAction action, string stepId, IDictionary<string, DriverEntityValue?> values)
		{
			// Cleared first so the errors of an earlier step do not block this one.
			this.configurationErrors.Clear();
			foreach (var item in values)
			{
				string error = this.nvData.checkItem(key: item.Key, value: item.Value);
				if (error != null) { this.configurationErrors[item.Key] = error; }
			}
			if (this.configurationErrors.Count > 0) { return this.handleApplyConfigurationItemsReturn(); }
			// Read before storing, so debuggingChanged runs only when the step flips Debug: false
			// to true calls it with true, while a step that sets Debug to its current value calls
			// nothing.
			bool debugging = this.isTesting;
			foreach (var item in values)
			{
				this.nvData.setItem(key: item.Key, value: item.Value);
			}
			if (this.isTesting != debugging)
			{
				this.debuggingChanged(on: this.isTesting);
			}
			return this.handleApplyConfigurationItemsReturn();
		}

		protected ConfigurationItemErrors handleApplyConfigurationItemsReturn()
		{
			// Null tells the host the step was stored; ConfigurationItemErrors copies the
			// dictionary, so the next Clear leaves the returned errors intact.
			return (this.configurationErrors.Count == 0) ? null : new ConfigurationItemErrors(errors: this.configurationErrors);
		}

		// Ends initialising: the page is disabled when not licensed, then the driver initializes.
		protected void onEnd()
		{
			// Cleared before disableUIDefinition and onInitialize, so both run as after
			// initialising.
			this.initializing = false;
			if (!this.isLicensed)
			{
				this.disableUIDefinition(message: "Not licensed");
			}
			this.onInitialize();
		}

		// ==== DRIVER ====

		public abstract void updateUiDefinition();
		public abstract void disableUIDefinition(string message = "", bool click = false, bool tile = true);
		public abstract void onInitialize();
		public abstract void debuggingChanged(bool on);
	}
}
