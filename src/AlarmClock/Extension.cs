/*
 * Runs an alarm clock as a device-driver extension. It keeps one daily alarm time (hour, minute)
 * and an on/off state, saves them to non-volatile data, and hands the next occurrence to a
 * scheduler. The constructor wires the scheduler and the UI controls to handlers and declares the
 * configuration items. When configuration is applied without errors, saved values are loaded and
 * actions, events and the UI are built. Sliders, buttons, actions and scheduler callbacks all end
 * in setAlarmHour, setAlarmMinute, turnOn, turnOff or onAlarmFired. Those methods change the
 * shared alarm fields under alarmLock and then refresh the UI properties.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Crestron.DeviceDrivers.EntityModel;
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK;
using Crestron.DeviceDrivers.SDK.EntityModel;

using SOLNOTEC.BaseClass;
using SOLNOTEC.Support;
using SOLNOTEC.SDK.Host;
using SOLNOTEC.SDK.Extension;

namespace SOLNOTEC.SDK.AlarmClock
{
	/// <summary>
	/// Owns the alarm state and UI controls for one extension instance; the base class supplies
	/// nvData, Properties, Events, Settings, the console and exception hooks, and the enabled and
	/// licensed flags.
	/// </summary>
	public class Extension : CPLLCSDKExtension
	{
		// ==== DEFINITIONS ====

		private SOLNOTECScheduler scheduler;

		private CPLLCSDKExtensionUIScreen controlScreen;
		private CPLLCSDKExtensionUIEnableDisable controlEnabler;
		private CPLLCSDKExtensionUIRaiseLower<long> controlHour;
		private CPLLCSDKExtensionUIRaiseLower<long> controlHour12;
		private CPLLCSDKExtensionUIRaiseLower<long> controlMinute;
		private CPLLCSDKExtensionUIButton controlAM;
		private CPLLCSDKExtensionUIButton controlPM;
		private CPLLCSDKExtensionUIButton controlTurnOn;
		private CPLLCSDKExtensionUIButton controlTurnOff;

		// ==== FIELDS ====
		
		private readonly object alarmLock = new object();
		/// <summary>
		/// Default alarm time of 06:30; these values also serve as the saved-data defaults and as
		/// fallbacks when loading.
		/// </summary>
		private long alarmHour = 06;
		private long alarmMinute = 30;
		/// <summary>
		/// True while an alarm is armed; it is read and changed together with the schedule under
		/// alarmLock.
		/// </summary>
		private bool alarmState = false;
		/// <summary>
		/// Chooses the 12-hour or 24-hour layout and caption format; it is read from the IS_12_HOUR
		/// setting each time configuration is applied.
		/// </summary>
		private bool clock12 = false;
		/// <summary>
		/// Next local time the alarm is due, rebuilt by scheduleAlarm each time the alarm is armed
		/// or rescheduled.
		/// </summary>
		private DateTime alarmTime;

		// ==== CONSTRUCTOR ====
		
		public Extension(DriverControllerCreationArgs args, DriverImplementationResources resources) : base
		(
			args: args, 
			resources: resources, 
			device: Extension.createDeviceInfo(),
			settings: Extension.createDeviceSettings(),
			prefix: "SOLNOTEC.SDK.AlarmClock"
		)
		{
			// Construction errors are passed to onException rather than thrown, so the object can
			// still exist in a partly set up state.
			try
			{
				onConsole?.Invoke(string.Format("{0}: Is testing mode on? {1}", prefix, isTesting));

				// create scheduler
				this.scheduler = new SOLNOTECScheduler();
				// Scheduler logging only goes to the console in testing mode; debuggingChanged
				// switches it on and off later.
				this.scheduler.onConsole = (isTesting) ? toConsole : null;
				this.scheduler.onException = onException;
				// Both a fired and a missed schedule event lead to onAlarmFired, and a clock
				// change leads to a reschedule.
				this.scheduler.onEventFired = this.onSchedulerFired;
				this.scheduler.onEventMissed = onSchedulerMissed;
				this.scheduler.onClockChanged = this.onSchedulerChanged;

				// create controls
				this.controlEnabler = new CPLLCSDKExtensionUIEnableDisable(owner: this, caption: "Enable", submit: 0);
				// The screen control gets the device info and settings so it can declare and read
				// its own configuration attributes.
				this.controlScreen = new CPLLCSDKExtensionUIScreen(owner: this, device: this.Device, settings: Settings, submit: 10);
				this.controlHour = new CPLLCSDKExtensionUIRaiseLower<long>(owner: this, caption: "Hour", submit: 1, format: null, condition: "{0}00");
				this.controlHour12 = new CPLLCSDKExtensionUIRaiseLower<long>(owner: this, caption: "Hour", submit: 2, format: null, condition: "{0}00");
				this.controlMinute = new CPLLCSDKExtensionUIRaiseLower<long>(owner: this, caption: "Minute", submit: 3, format: null, condition: "{0}00");
				this.controlAM = this.createButton(caption: "A.M.", submit: 11);
				this.controlPM = this.createButton(caption: "P.M.", submit: 12);
				this.controlTurnOn = this.createButton(caption: "Turn On", submit: 13);
				this.controlTurnOff = this.createButton(caption: "Turn Off", submit: 14);

				// configure controls
				this.controlHour.setRange(0, 23, 1);
				// The 12-hour slider runs from 1 to 12, so midnight and noon both appear as 12 on
				// it; the handlers map 12 back to hour 0 or 12.
				this.controlHour12.setRange(1, 12, 1);
				this.controlMinute.setRange(0, 59, 1);
				// The three sliders share the same setup: no sequence, no save of their own, and
				// the extension's console and exception hooks.
				foreach (var r in new[] { this.controlHour, this.controlHour12, this.controlMinute })
				{
					// Saving is turned off here because the alarm hour and minute are stored
					// through nvData by setAlarmHour and setAlarmMinute.
					r.hasSequence = false;
					r.hasSave = false;
					r.onConsole = toConsole;
					r.onException = onException;
				}
				this.controlHour.onValueChanged = this.controlHour_onValueChanged;
				this.controlHour12.onValueChanged = this.controlHour12_onValueChanged;
				this.controlMinute.onValueChanged = this.controlMinute_onValueChanged;
				this.controlAM.onButtonPressed = this.controlAM_onButtonPressed;
				this.controlPM.onButtonPressed = this.controlPM_onButtonPressed;
				this.controlTurnOn.onButtonPressed = this.controlTurnOn_onButtonPressed;
				this.controlTurnOff.onButtonPressed = this.controlTurnOff_onButtonPressed;
				this.controlEnabler.onConsole = toConsole;
				this.controlEnabler.onException = onException;
				// Toggling the enabler runs onEnabledChanged, which can disarm the alarm and
				// rebuild the UI.
				this.controlEnabler.onValueChanged = this.onEnabledChanged;
				this.controlScreen.onConsole = toConsole;
				this.controlScreen.onException = onException;
				
				// establish definition
				this.onEstablishDefinition();

				// establish properties
				this.onEstablishProperties();
			}
			catch (Exception e)
			{
				onException($"{prefix}: Initialization Exception", e);
			}
		}
		
		/// <summary>
		/// Builds a plain button whose caption is also its UI text, with no sequence or event of
		/// its own, wired to the extension's console and exception hooks.
		/// </summary>
		private CPLLCSDKExtensionUIButton createButton(string caption, int submit)
		{
			var btn = new CPLLCSDKExtensionUIButton
			(
				owner: this, 
				caption: caption, 
				submit: submit, 
				ui: new CPLLCSDKUIXButton() { text = caption, uiText = caption, noAttributes = true }
			);
			btn.hasSequence = false;
			btn.hasEvent = false;
			btn.onConsole = toConsole;
			btn.onException = onException;
			return btn;
		}

		/// <summary>
		/// Stops the scheduler first so that no alarm callback runs against controls that are being
		/// torn down, then disposes the controls and the base.
		/// </summary>
		public override void Dispose()
		{
			this.onConsole?.Invoke($"{prefix}: Dispose");
			this.scheduler?.Dispose();
			this.controlScreen?.Dispose();
			this.controlEnabler?.Dispose();
			base.Dispose();
		}

		/// <summary>
		/// Turns scheduler console output on or off to follow the debugging flag after
		/// construction.
		/// </summary>
		public override void debuggingChanged(bool on)
		{
			onConsole?.Invoke($"{prefix}.debuggingChanged({on})");
			if (this.scheduler != null)
			{
				this.scheduler.onConsole = (on) ? toConsole : null;
			}
		}
		
		// ==== DEFINITION ====

		private static SOLNOTECBaseDevice createDeviceInfo()
		{
			// Device identity passed to the base constructor.
			return new SOLNOTECBaseDevice()
			{
				Name = "SOLNOTEC.SDK.AlarmClock",
				URL = "https://github.com/CPL-LLC/SOLNOTEC.SDK.AlarmClock"
			};
		}

		/// <summary>
		/// Static device settings for an extension with an enable/disable switch, where only the
		/// screen prompt is turned on.
		/// </summary>
		private static CPLLCSDKDeviceSettings createDeviceSettings()
		{
			return new CPLLCSDKDeviceSettings()
			{
				isExtension = true,
				licenseKey = "SOLNOTEC_ALARM_01",
				licenseBundle = "SOLNOTEC.SDK.AlarmClock.cplz",
				hasEnableDisable = true,
				coverType = "SOLNOTEC.SDK.AlarmClock",
				uiTitle = "SOLNOTEC.SDK.AlarmClock",
				iconClose = "Alarm Clock",
				promptScreen = true,
				promptPin = false,
				promptClick = false,
				promptTileOnly = false,
				promptTransition = false,
				promptAuto = false,
				promptStop = false,
				promptFields = false,
				promptFeedback = false,
				promptIcons = false,
				promptPolling = false,
				defClick = true,
				defFeedback = false,
				defHome = false,
				defRoom = true,
				defTileOnly = false
			};
		}
		
		// ==== EVENTS ====

		private void onEstablishDefinition()
		{
			this.onConsole?.Invoke($"{prefix}: EstablishDefinition");
			// Configuration items have to be declared between beginExtension and endExtension.
			// ApplyConfigurationItems is registered as the callback that later reads them back.
			this.beginExtension(attributes: true, serialize: true);
			this.controlScreen.establishAttributes();
			// Exposes the 12-hour choice as a user setting and registers saved slots for hour,
			// minute and state, so the alarm survives a restart.
			this.nvData.addBoolean(key: NV.IS_12_HOUR, name: "Use 12 Hour Clock", description: "Yes = 12-Hour Clock; No = 24-Hour Clock", defValue: false, rebootReq: false, readOnly: false);
			this.nvData.addSaved(key: NV.ALARM_HOUR, value: this.alarmHour);
			this.nvData.addSaved(key: NV.ALARM_MINUTE, value: this.alarmMinute);
			this.nvData.addSaved(key: NV.ALARM_STATE, value: false);
			this.controlEnabler.establishAttributes();
			this.endExtension(applyConfigurationItems: ApplyConfigurationItems);
		}
		
		/// <summary>
		/// Creates the UI properties and then the properties of each control; updateUIDefinition
		/// and onEnabledChanged later cast and write these properties.
		/// </summary>
		private void onEstablishProperties()
		{
			this.onConsole?.Invoke($"{prefix}: establishProperties");
			this.establishPropertiesUI();
			this.establishPropertiesMain();
			this.controlEnabler.establishProperties();
			foreach (var slider in new[] { this.controlHour, this.controlHour12, this.controlMinute }) { slider.establishProperties(); }
			foreach (var btn in new[] { this.controlAM, this.controlPM, this.controlTurnOn, this.controlTurnOff }) { btn.establishProperties(); }
		}

		/// <summary>
		/// Runs on each configuration pass without errors. Each named action is removed before it
		/// is added again, so that repeated passes do not stack handlers.
		/// </summary>
		private void onEstablishActions()
		{
			this.onConsole?.Invoke($"{prefix}: establishActions");
			this.controlEnabler.establishActions();
			foreach (var slider in new[] { this.controlHour, this.controlHour12, this.controlMinute }) { slider.establishActions(); }
			foreach (var btn in new[] { this.controlAM, this.controlPM, this.controlTurnOn, this.controlTurnOff }) { btn.establishActions(); }
			
			SOLNOTECAction.Remove(owner: this, name: "UI");
			// The UI action toggles the alarm between armed and disarmed.
			SOLNOTECAction.UI(owner: this, name: "UI").onExecuted += this.actionUI_Execute;
			SOLNOTECAction.Remove(owner: this, name: "Init");
			SOLNOTECAction.Remove(owner: this, name: "Refresh");
			SOLNOTECAction.Remove(owner: this, name: "Hour");
			SOLNOTECAction.Remove(owner: this, name: "Minute");
			// In this extension the Init action arms the alarm and the Refresh action disarms it.
			SOLNOTECAction.SQ(owner: this, name: "Init", text: "Initialize Device").onExecuted += this.actionInit_Execute;
			SOLNOTECAction.SQ(owner: this, name: "Refresh", text: "Refresh Device").onExecuted += this.actionRefresh_Execute;
			// The Hour and Minute actions use the same ranges as their sliders, 0 to 23 and 0 to
			// 59.
			SOLNOTECAction.get<long>(owner: this, name: "Hour", text: "Set Hour", caption: "Hour", condition: "Hour", range: this.controlHour.prRange, format: null).onExecuted += this.actionHour_Execute;
			SOLNOTECAction.get<long>(owner: this, name: "Minute", text: "Set Minute", caption: "Minute", condition: "Minute", range: this.controlMinute.prRange, format: null).onExecuted += this.actionMinute_Execute;
		}

		/// <summary>
		/// Declares the three events the alarm raises: TURN_ON when armed, EVENT_CLICK when the
		/// alarm goes off, and TURN_OFF when disarmed.
		/// </summary>
		private void onEstablishEvents()
		{
			this.onConsole?.Invoke($"{prefix}: establishEvents");
			this.controlEnabler.establishEvents();
			this.createEvent(prop: UI.TURN_ON, caption: "Turn On");
			this.createEvent(prop: Extension.EVENT_CLICK, caption: "Click");
			this.createEvent(prop: UI.TURN_OFF, caption: "Turn Off");
		}

		private void createEvent(string prop, string caption)
		{
			this.onConsole?.Invoke($"{prefix}: createEvent('{prop}', '{caption}')");
			// Removes any earlier event of the same name first, because this also runs on every
			// successful configuration pass.
			SOLNOTECEvent.Remove(owner: this, name: prop);
			this.Events[prop] = new SOLNOTECEvent(owner: this, name: prop, caption: caption, feedback: true);
		}

		private void fireEvent(string prop)
		{
			this.onConsole?.Invoke($"{prefix}: {prop} [Fire Event]");
			// Before onEstablishEvents has run, the key is missing and firing does nothing.
			if (this.Events.ContainsKey(prop))
			{
				this.Events[prop].Trigger();
			}
		}
		
		// ==== PRIVATE METHODS ====

		private bool isFunctional()
		{
			// Actions that change the alarm are allowed only when the extension is both licensed
			// and enabled.
			return (isLicensed && isEnabled);
		}
		
		/// <summary>
		/// Switches to the opposite of the current state; each branch still checks isFunctional.
		/// </summary>
		private void toggleUI()
		{
			this.onConsole?.Invoke($"{prefix}.toggleUI() - alarmState [{this.alarmState}]");
			if (this.alarmState == true)
			{
				this.turnOff();
			}
			else
			{
				this.turnOn();
			}
		}
		
		private void turnOn()
		{
			this.onConsole?.Invoke($"{prefix}.turnOn() - alarmState [{this.alarmState}], isLicensed [{isLicensed}], isEnabled [{isEnabled}]");
			lock (this.alarmLock)
			{
				// Returns early if the alarm is already armed or the extension is not functional,
				// so TURN_ON fires only on a real change.
				if ((this.alarmState == true) || (!this.isFunctional())) { return; }
				this.alarmState = true;
				this.nvData.storeSaved(key: NV.ALARM_STATE, value: this.alarmState);
				// The schedule is built inside the lock so that alarmState and the scheduler are
				// changed together.
				this.scheduleAlarm();
			}
			// The event and the UI refresh happen after the lock is released.
			this.fireEvent(prop: UI.TURN_ON);
			this.updateUIDefinition();
		}
		 
		private void turnOff()
		{
			this.onConsole?.Invoke($"{prefix}.turnOff() - alarmState [{this.alarmState}]");
			// Only the public-style entry checks isFunctional; internal callers use the overload
			// below and can disarm even when disabled.
			if (!this.isFunctional()) { return; }
			this.turnOff(fire: true);
		}
		
		private void turnOff(bool fire)
		{
			this.onConsole?.Invoke($"{prefix}.turnOff({fire}) - alarmState [{this.alarmState}]");
			lock(this.alarmLock)
			{
				// The schedule is cleared even when the alarm is already off, so no pending entry
				// is left behind.
				this.scheduler.scheduleClear();
				// Returns before the event and UI refresh when nothing changed.
				if (this.alarmState != true) { return; }
				this.alarmState = false;
				this.nvData.storeSaved(key: NV.ALARM_STATE, value: this.alarmState);
			}
			if (fire)
			{
				this.fireEvent(prop: UI.TURN_OFF);
			}
			this.updateUIDefinition();
		}
		
		private void onAlarmFired()
		{
			this.onConsole?.Invoke($"{prefix}.onAlarmFired() - alarmState [{this.alarmState}]");
			// Ignores a callback that arrives after the alarm was disarmed.
			if (this.alarmState != true) { return; }
			if (this.isFunctional())
			{
				// EVENT_CLICK is raised only while the extension is functional, but the alarm is
				// disarmed in every case.
				this.fireEvent(prop: EVENT_CLICK);
			}
			// The alarm fires once. It disarms itself without raising TURN_OFF, so the armed state
			// ends at the first firing.
			this.turnOff(fire: false);
		}
		
		private void scheduleAlarm()
		{
			this.onConsole?.Invoke($"{prefix}.scheduleAlarm() - alarmHour {this.alarmHour}, alarmMinute {this.alarmMinute}");
			DateTime now = DateTime.Now;
			// Builds today's date at the alarm hour and minute. If that moment is now or already
			// past, it moves to tomorrow. Example: at 07:00 an alarm set for 06:30 is due at 06:30
			// the next day, while an alarm set for 07:30 is due today.
			this.alarmTime = new DateTime(year: now.Year, month: now.Month, day: now.Day, hour: (int)this.alarmHour, minute: (int)this.alarmMinute, second: 0, kind: DateTimeKind.Local);
			if (this.alarmTime <= now)
			{
				this.alarmTime = this.alarmTime.AddDays(1.0);
			}
			this.onConsole?.Invoke($"{prefix}.scheduleAlarm() - alarmTime {this.alarmTime}");
			// Replaces any earlier schedule with the single ALARM entry and starts the scheduler.
			// Every caller holds alarmLock.
			this.scheduler.scheduleClear();
			this.scheduler.scheduleEvent(key: "ALARM", time: this.alarmTime);
			this.scheduler.scheduleStart();
		}

		/// <summary>
		/// Called after a change to hour or minute, and when the scheduler reports a clock change.
		/// An armed alarm is moved to the new next occurrence; a disarmed one only gets its UI
		/// refreshed.
		/// </summary>
		private void onClockChanged()
		{
			this.onConsole?.Invoke($"{prefix}.onClockChanged() - alarmState [{this.alarmState}]");
			lock (this.alarmLock)
			{
				if (this.alarmState == true)
				{
					this.scheduleAlarm();
				}
			}
			this.updateUIDefinition();
		}
		
		private void setAlarmHour(long value)
		{
			this.onConsole?.Invoke($"{prefix}.setAlarmHour({value}) - isLicensed [{isLicensed}], isEnabled [{isEnabled}]");
			// Ignores values outside 0 to 23, and all values while not functional. The hour is
			// saved before the reschedule.
			if ((!this.isFunctional()) || ((value < 00) || (value > 23))) { return; }
			this.alarmHour = value;
			this.nvData.storeSaved(key: NV.ALARM_HOUR, value: this.alarmHour);
			this.onClockChanged();
		}
		
		private void setAlarmMinute(long value)
		{
			this.onConsole?.Invoke($"{prefix}.setAlarmMinute({value}) - isLicensed [{isLicensed}], isEnabled [{isEnabled}]");
			// Ignores values outside 0 to 59, and all values while not functional.
			if ((!this.isFunctional()) || ((value < 00) || (value > 59))) { return; }
			this.alarmMinute = value;
			this.nvData.storeSaved(key: NV.ALARM_MINUTE, value: this.alarmMinute);
			this.onClockChanged();
		}
		
		protected override ConfigurationItemErrors ApplyConfigurationItems(DataDrivenConfigurationController.ApplyConfigurationAction action, string stepId, IDictionary<string, DriverEntityValue?> values)
		{
			try
			{
				this.onConsole?.Invoke($"{prefix}.ApplyConfigurationItems() - {action} - {stepId}");
				// The LicenseBundle step returns null right away and is not passed to the base
				// handler.
				if (stepId == "LicenseBundle") { return null; }
				base.ApplyConfigurationItems(action, stepId, values);
				// The load, action and event setup below runs only when configurationErrors is empty
				// after the base handler.
				if (this.configurationErrors.Count == 0)
				{
					// The order matters here. Attributes and settings are read first, then saved
					// values are loaded and the schedule is restored. Actions and events are built
					// next, the definition change is raised, and last the enable state is applied,
					// which builds the UI.
					this.controlScreen.retrieveAttributes();
					this.controlEnabler.retrieveAttributes();
					this.clock12 = nvData.getBool(NV.IS_12_HOUR);
					this.loadValues();
					this.onEstablishActions();
					this.onEstablishEvents();
					base.RaiseDefinitionChangedEvent();
					this.onEnabledChanged(this.controlEnabler.State);
					this.onEnd();
				}
			}
			catch (Exception e)
			{
				onException($"{prefix}: Configuration Items Exception", e);
			}
			// Errors gathered by the base, and a caught exception here, are both reported through
			// this shared return helper.
			return this.handleApplyConfigurationItemsReturn();
		}
		
		private void loadValues()
		{
			this.onConsole?.Invoke($"{prefix}.loadValues()");
			lock (this.alarmLock)
			{
				// Stored values are clamped into range. For example, a saved hour of 30 loads as
				// 23, and a saved minute of -5 loads as 0.
				this.alarmHour = Math.Max(0, Math.Min(23, this.nvData.getSaved<long>(key: NV.ALARM_HOUR, defValue: this.alarmHour)));
				this.alarmMinute = Math.Max(0, Math.Min(59, this.nvData.getSaved<long>(key: NV.ALARM_MINUTE, defValue: this.alarmMinute)));
				this.alarmState = this.nvData.getSaved<bool>(key: NV.ALARM_STATE, defValue: false);
				this.onConsole?.Invoke($"{prefix}.loadValues() - alarmHour [{this.alarmHour}], alarmMinutes [{this.alarmMinute}], alarmState [{this.alarmState}]");
				// After a restart, an armed alarm is scheduled again for its next occurrence;
				// otherwise any leftover schedule is cleared.
				if (this.alarmState == true)
				{
					this.scheduleAlarm();
				}
				else
				{
					this.scheduler.scheduleClear();
				}
			}
		}

		private string timeCaption
		{
			get
			{
				// The fixed date only serves to format the time. At 15:05, 12-hour mode gives
				// "03:05 PM" and 24-hour mode gives "1505".
				DateTime alarmTimeDisplay = new DateTime(year: 2000, month: 1, day: 1, hour: (int)this.alarmHour, minute: (int)this.alarmMinute, second: 0);
				return alarmTimeDisplay.ToString(format: (this.clock12) ? "hh:mm tt" : "HHmm", provider: CultureInfo.InvariantCulture);
			}
		}
		
		private void updateUIDefinition()
		{
			this.onConsole?.Invoke($"{prefix}.updateUIDefinition() - _hasErrors [{_hasError}], isEnabled [{isEnabled}], alarmState [{alarmState}], alarmHour [{alarmHour}], alarmMinute [{alarmMinute}]");
			// Does nothing after an error or while disabled; onEnabledChanged writes the offline
			// texts instead.
			if (_hasError || !isEnabled) { return; }
			// am is true when the hour is 12 or later; it sets the labels and dimming of the two
			// buttons below.
			bool am = (this.alarmHour >= 12);
			string iconCaption = (this.alarmState == true) ? "Alarm set for " + this.timeCaption : "Alarm Disabled";
			// All property writes in this block are grouped into one batched update.
			using (this.PropertyChangeTracker.StartBatchedUpdate(false))
			{
				((SOLNOTECProperty<string>)Properties[Extension.UI_ICON]).Value = (this.alarmState == true) ? "Speaker" : Settings.iconClose;
				((SOLNOTECProperty<string>)Properties[UI.STATUS]).Value = string.Empty;
				((SOLNOTECProperty<string>)Properties[UI.UI_STATUS]).Value = Settings.uiTitle;
				((SOLNOTECProperty<string>)Properties[Extension.UI_CAPTION]).Value = iconCaption;
				((SOLNOTECProperty<string>)Properties[UI.LABEL]).Value = iconCaption;
				((SOLNOTECProperty<bool>)Properties[UI.HAS_CONTROLS]).Value = true;
				this.controlHour.setValue(this.alarmHour);
				// Turns the 24-hour value into the 12-hour slider position. Hour 0 shows as 12,
				// hour 13 as 1, and hour 12 as 12.
				this.controlHour12.setValue((this.alarmHour % 12 == 0) ? 12 : (this.alarmHour % 12));
				this.controlMinute.setValue(this.alarmMinute);
				// The two hour sliders get opposite flags taken from clock12.
				this.controlHour.updateUI(this.clock12);
				this.controlHour12.updateUI(!this.clock12);
				this.controlMinute.updateUI();
				this.controlAM.updateUI(ID: "A.M.", label: (am == false) ? "1x0" : "1x1", visible: this.clock12, dim: am);
				this.controlPM.updateUI(ID: "P.M.", label: (am == true) ? "1x0" : "1x1", visible: this.clock12, dim: (am == false));
				// The Turn On and Turn Off buttons get opposite labels and dimming, based on
				// alarmState.
				this.controlTurnOn.updateUI(ID: "Turn On", label: (this.alarmState == true) ? "1x0" : "1x1", visible: true, dim: (this.alarmState != true));
				this.controlTurnOff.updateUI(ID: "Turn Off", label: (this.alarmState != true) ? "1x0" : "1x1", visible: true, dim: (this.alarmState == true));
			}
		}
		
		private void onEnabledChanged(bool value)
		{
			this.onConsole?.Invoke($"{prefix}.isEnabled {value}");
			// Disarms before clearing isEnabled, so TURN_OFF still fires on the way down.
			if ((value == false) && (this.alarmState == true))
			{
				this.turnOff(fire: true);
			}
			this.isEnabled = value;
			using (this.PropertyChangeTracker.StartBatchedUpdate(false))
			{
				((SOLNOTECProperty<string>)Properties[UI.UI_OPEN]).Value = (value == true) ? this.html_UIEdit() : this.html_UIOff();
				if (value == false)
				{
					((SOLNOTECProperty<string>)Properties[UI.STATUS]).Value = "Offline";
					((SOLNOTECProperty<string>)Properties[Extension.UI_CAPTION]).Value = "Device Offline";
					((SOLNOTECProperty<string>)Properties[UI.LABEL]).Value = "Device Offline";
				}
			}
			// The controls are initialised and the UI refreshed only when enabling.
			if (value == false) { return; }
			foreach (var r in new[] { this.controlHour, this.controlHour12, this.controlMinute })
			{
				r.initializeUI();
			}
			foreach (var btn in new[] { this.controlAM, this.controlPM, this.controlTurnOn, this.controlTurnOff })
			{
				btn.initializeUI();
			}
			this.updateUIDefinition();
		}
		
		private string html_UIEdit()
		{
			this.onConsole?.Invoke($"{prefix}.html_UIEdit() - Home? {Settings.hasHome}, Room? {Settings.hasRoom}");
			// Nests the hour and minute sliders and the A.M./P.M. buttons in one control group,
			// with Turn On and Turn Off in a separate button group.
			return 
			CPLLCSDKUIX.uiHeader(hasHome: Settings.hasHome, hasRoom: Settings.hasRoom, hasControls: true) + 
			CPLLCSDKUIX.uiPageBegin(pageID: Extension.PAGE_ID, visible: true) + 
			CPLLCSDKUIX.uiControlGroupBegin(pos: 12) +
				this.controlHour.createUI(pos: 15) +
				this.controlHour12.createUI(pos: 15) +
				this.controlMinute.createUI(pos: 15) +
				CPLLCSDKUIX.uiButtonGroupBegin(pos: 15) +
					this.controlAM.createUI(pos: 18) +
					this.controlPM.createUI(pos: 18) +
				CPLLCSDKUIX.uiButtonGroupEnd(pos: 15) +
			CPLLCSDKUIX.uiControlGroupEnd(pos: 12) +
			CPLLCSDKUIX.uiButtonGroupBegin(pos: 12) +
				this.controlTurnOn.createUI(pos: 15) +
				this.controlTurnOff.createUI(pos: 15) +
			CPLLCSDKUIX.uiButtonGroupEnd(pos: 12) +
			CPLLCSDKUIX.uiPageEnd() +
			CPLLCSDKUIX.uiFooter();
		}
		
		/// <summary>
		/// Same page frame as html_UIEdit, but with no controls inside.
		/// </summary>
		private string html_UIOff()
		{
			this.onConsole?.Invoke($"{prefix}.html_UIOff()");
			return
			CPLLCSDKUIX.uiHeader(hasHome: Settings.hasHome, hasRoom: Settings.hasRoom) + 
			CPLLCSDKUIX.uiPageBegin(pageID: Extension.PAGE_ID, visible: true) + 
			CPLLCSDKUIX.uiPageEnd() +
			CPLLCSDKUIX.uiFooter();
		}
		
		public override void updateUiDefinition()
		{
			this.onConsole?.Invoke($"{prefix}.updateUiDefinition()");
			// Rebuilds the UI through the enable path, using the enabler's current state.
			this.onEnabledChanged(this.controlEnabler.State);
		}
		
		public override void disableUIDefinition(string message = "", bool click = false, bool tile = true)
		{
			this.onConsole?.Invoke($"{prefix}.disableUIDefinition({message})");
			((SOLNOTECProperty<string>)Properties[UI.UI_OPEN]).Value = this.html_UIOff();
		}

		public override void onInitialize()
		{
			this.onConsole?.Invoke($"{prefix}.onInitialize() - _hasError [{_hasError}], initializing [{initializing}]");
			// Does nothing during initialisation or after an error, so isInitialized stays false
			// in those cases.
			if ((_hasError == true) || (initializing == true)) { return; }
			this.updateUIDefinition();
			this.isInitialized = true;
		}

		// ==== SCHEDULER EVENTS ==== 
		
		private void onSchedulerFired(SOLNOTECScheduleEvent ev)
		{
			this.onAlarmFired();
		}
		
		private void onSchedulerMissed(SOLNOTECScheduleEvent ev)
		{
			// A missed event is treated like a fired one, so a late alarm still fires and disarms.
			this.onAlarmFired();
		}
		
		private void onSchedulerChanged(TimeSpan change)
		{
			this.onClockChanged();
		}
		
		// ==== CONTROL EVENTS ====

		private void controlHour_onValueChanged(long value)
		{
			this.setAlarmHour(value: value);
		}

		private void controlHour12_onValueChanged(long slot)
		{
			// Keeps the current half of the day. With alarmHour 15, slot 12 gives hour 12 and slot
			// 3 gives hour 15. With alarmHour 3, slot 12 gives hour 0.
			this.setAlarmHour(value: (slot % 12) + ((this.alarmHour >= 12) ? 12 : 0));
		}

		private void controlMinute_onValueChanged(long value)
		{
			this.setAlarmMinute(value: value);
		}
		
		private void controlAM_onButtonPressed()
		{
			// Moves the hour into the morning while keeping it on the same clock face, for example
			// 15 becomes 3 and 3 stays 3.
			this.setAlarmHour(value: this.alarmHour % 12);
		}

		private void controlPM_onButtonPressed()
		{
			// Moves the hour into the afternoon, for example 3 becomes 15 and 15 stays 15.
			this.setAlarmHour(value: (this.alarmHour % 12) + 12);
		}

		private void controlTurnOn_onButtonPressed()
		{
			this.turnOn();
		}
		
		private void controlTurnOff_onButtonPressed()
		{
			this.turnOff();
		}
		
		// ==== ACTION EVENTS ====

		private void actionUI_Execute(string action, IDictionary<string, DriverEntityValue> usrParams)
		{
			this.toggleUI();
		}
		
		private void actionInit_Execute(string action, IDictionary<string, DriverEntityValue> usrParams)
		{
			this.turnOn();
		}
		
		private void actionRefresh_Execute(string action, IDictionary<string, DriverEntityValue> usrParams)
		{
			this.turnOff();
		}
		
		private void actionHour_Execute(string action, IDictionary<string, DriverEntityValue> usrParams)
		{
			// The user parameter passes through the same range and function checks as the slider.
			this.setAlarmHour(value: SOLNOTECAction.getLong(usrParams, param: "Hour"));
		}
		
		private void actionMinute_Execute(string action, IDictionary<string, DriverEntityValue> usrParams)
		{
			this.setAlarmMinute(value: SOLNOTECAction.getLong(usrParams, param: "Minute"));
		}
	}
}
