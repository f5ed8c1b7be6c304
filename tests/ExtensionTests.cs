/*
 * Exercises an alarm-clock driver and its scheduler through xUnit facts. Each ExtensionTests
 * instance gets its own resources object, property map and event list. start wires the driver's
 * property and event callbacks into those collections and applies a first configuration step. Each
 * fact then runs actions by name and checks the last value published under a name and the order of
 * events. SchedulerTests drives the scheduler alone through its three callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK;

using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.AlarmClock;
using SOLNOTEC.SDK.Device;
using SOLNOTEC.SDK.Host;
using SOLNOTEC.Support;

using Xunit;

namespace AlarmClockTests
{
	// Drives the driver as the host does: creates it, applies configuration, runs actions and keeps what it
	// publishes.
	public class ExtensionTests
	{
		/// <summary>
		/// Shared by every driver a fact starts, so values saved in its DataStore outlive Dispose
		/// and reach the next driver created here.
		/// </summary>
		private readonly DriverImplementationResources resources = new DriverImplementationResources();
		/// <summary>
		/// Keeps only the latest value per name; callbacks may arrive on another thread, hence the
		/// locks here and in the indexer.
		/// </summary>
		private readonly Dictionary<string, object> properties = new Dictionary<string, object>();
		private readonly List<string> events = new List<string>();

		/// <summary>
		/// Sets the licence flag before subscribing and configuring, so whatever the driver
		/// publishes during configuration already reflects it; a null result from apply means the
		/// step had no errors.
		/// </summary>
		private T start<T>(T driver, bool licensed, params (string key, DriverEntityValue value)[] configuration) where T : Extension
		{
			driver.isLicensed = licensed;
			driver.PropertyChangeTracker.PropertyChanged += (name, value) => { lock (this.properties) { this.properties[name] = value; } };
			driver.EventTriggered += (name) => { lock (this.events) { this.events.Add(name); } };
			Assert.Null(apply(driver, configuration));
			return driver;
		}

		/// <summary>
		/// Because the optional licensed comes before params, a caller passing configuration must
		/// also give licensed, as the Home and Room fact does.
		/// </summary>
		private Extension start(bool licensed = true, params (string key, DriverEntityValue value)[] configuration)
		{
			return this.start(new Extension(args: new DriverControllerCreationArgs(), resources: this.resources), licensed, configuration);
		}

		/// <summary>
		/// Returns the driver's error map keyed by value name; a duplicate key in values makes
		/// ToDictionary throw before the driver is called.
		/// </summary>
		private static Dictionary<string, string> apply(Extension driver, params (string key, DriverEntityValue value)[] values)
		{
			return driver.ConfigurationController.ApplyStep(stepId: "Configuration", values: values.ToDictionary(v => v.key, v => (DriverEntityValue?)v.value));
		}

		/// <summary>
		/// An unknown action name throws KeyNotFoundException from the dictionary lookup.
		/// </summary>
		private static void run(Extension driver, string action, params (string key, DriverEntityValue value)[] parameters)
		{
			driver.Actions[action].execute(parameters.ToDictionary(p => p.key, p => p.value));
		}

		/// <summary>
		/// Throws if the driver never published the name, so every read through here also checks
		/// that the property was sent.
		/// </summary>
		private object this[string name]
		{
			get { lock (this.properties) { return this.properties[name]; } }
		}

		[Fact]
		public void ConfigurationWithAWrongValueReturnsErrorsAndLoadsNothing()
		{
			var driver = this.start();
			Assert.Contains("id=\"100\"", (string)this[UI.UI_OPEN]);
			// Cleared so the later Assert.Empty proves the failing step published nothing.
			this.properties.Clear();
			var errors = apply(driver, (NV.IS_12_HOUR, "maybe"), ("Unknown", 1L));
			Assert.Equal(new[] { NV.IS_12_HOUR, "Unknown" }, errors.Keys.OrderBy(k => k));
			Assert.Empty(this.properties);
			// A step with one wrong value stores none of its values.
			Assert.Equal(new[] { "Unknown" }, apply(driver, (NV.IS_12_HOUR, true), ("Unknown", 1L)).Keys);
			// Neither step stored IS_12_HOUR, so the caption keeps the 24-hour form of the 06:30
			// default.
			run(driver, "Init");
			Assert.Equal("Alarm set for 0630", this[Extension.UI_CAPTION]);
		}

		[Fact]
		public void NotLicensedShowsTheOffPageAndChangesNothing()
		{
			var driver = this.start(licensed: false);
			// Without a licence these actions leave the stored value at 6, the page has no slider
			// and no event fires.
			run(driver, "Hour", ("Hour", 7L));
			run(driver, "Turn On");
			run(driver, "UI");
			Assert.DoesNotContain("slider", (string)this[UI.UI_OPEN]);
			Assert.Equal("Alarm Disabled", this[Extension.UI_CAPTION]);
			Assert.Equal(6L, this["100"]);
			Assert.Empty(this.events);
		}

		[Fact]
		public void HourAndMinuteSetTheTimeAndOutOfRangeValuesAreDropped()
		{
			var driver = this.start();
			run(driver, "Hour", ("Hour", 7L));
			run(driver, "Minute", ("Minute", 15L));
			run(driver, "Init");
			Assert.Equal("Alarm set for 0715", this[Extension.UI_CAPTION]);
			// 24, -1 and 60 are all out of range and are dropped, so the caption still reads 0715.
			run(driver, "Hour", ("Hour", 24L));
			run(driver, "Minute", ("Minute", -1L));
			run(driver, "300", ("300", 60L));
			Assert.Equal("Alarm set for 0715", this[Extension.UI_CAPTION]);
			// Action 100 also sets the hour: the value published as 200 follows it to 9 and the
			// minute 15 is kept.
			run(driver, "100", ("100", 9L));
			Assert.Equal(9L, this["200"]);
			Assert.Equal("Alarm set for 0915", this[Extension.UI_CAPTION]);
		}

		[Fact]
		public void TwelveHourClockShowsAmPmAndKeepsTheHalfOfTheDay()
		{
			var driver = this.start(licensed: true, (NV.IS_12_HOUR, true));
			run(driver, "Init");
			Assert.Equal("Alarm set for 06:30 AM", this[Extension.UI_CAPTION]);
			Assert.Equal(false, this["100_SHOWN"]);
			Assert.Equal(true, this["200_SHOWN"]);
			run(driver, "Hour", ("Hour", 15L));
			// Hour 15 is in the afternoon, so the P.M. button state is published in the string
			// form the driver emits.
			Assert.Equal("P.M.,1x0,True,False", this["P.M."]);
			run(driver, "A.M.");
			// A.M. keeps the hour 3 on the clock face and moves it to the morning; P.M. moves it
			// back.
			Assert.Equal("Alarm set for 03:30 AM", this[Extension.UI_CAPTION]);
			run(driver, "P.M.");
			Assert.Equal("Alarm set for 03:30 PM", this[Extension.UI_CAPTION]);
			// 12 entered while in the afternoon half reads as 12:30 PM.
			run(driver, "200", ("200", 12L));
			Assert.Equal("Alarm set for 12:30 PM", this[Extension.UI_CAPTION]);
		}

		[Fact]
		public void TurnOnAndOffFireTheirEventsOnce()
		{
			var driver = this.start();
			run(driver, "Init");
			// Seven actions yield six events that strictly alternate between on and off, so no
			// event is ever expected twice in a row.
			run(driver, "Init");
			Assert.Equal("Speaker", this[Extension.UI_ICON]);
			run(driver, "Refresh");
			Assert.Equal("Alarm Clock", this[Extension.UI_ICON]);
			run(driver, "UI");
			run(driver, "UI");
			run(driver, "Turn On");
			Assert.Equal("Turn On,1x0,True,False", this["Turn On"]);
			run(driver, "Turn Off");
			Assert.Equal("Turn Off,1x0,True,False", this["Turn Off"]);
			Assert.Equal(new[] { UI.TURN_ON, UI.TURN_OFF, UI.TURN_ON, UI.TURN_OFF, UI.TURN_ON, UI.TURN_OFF }, this.events);
		}

		[Fact]
		public void AtTheSetTimeTheAlarmClicksAndSwitchesOff()
		{
			var driver = this.start();
			// 61 seconds ahead puts the alarm at the next minute or the one after; at 10:00:05 the
			// target is 10:01 and fires after 55 seconds, at 10:00:59 it is 10:02 and fires after
			// 61, both within the 75-second wait.
			DateTime next = DateTime.Now.AddSeconds(61);
			run(driver, "Hour", ("Hour", (long)next.Hour));
			run(driver, "Minute", ("Minute", (long)next.Minute));
			run(driver, "Init");
			Assert.True(SpinWait.SpinUntil(() => { lock (this.events) { return this.events.Contains(Extension.EVENT_CLICK); } }, TimeSpan.FromSeconds(75)));
			// Leaves time for any further event to arrive, so the exact-list check would catch a
			// repeated click.
			Thread.Sleep(200);
			Assert.Equal(new[] { UI.TURN_ON, Extension.EVENT_CLICK }, this.events);
			Assert.Equal("Alarm Disabled", this[Extension.UI_CAPTION]);
			driver.Dispose();
		}

		[Fact]
		public void ARestartedDriverLoadsItsSavedValues()
		{
			var driver = this.start();
			run(driver, "Hour", ("Hour", 7L));
			run(driver, "Minute", ("Minute", 15L));
			run(driver, "Init");
			driver.Dispose();
			// Even an unlicensed driver loads the saved hour and minute.
			this.start(licensed: false).Dispose();
			Assert.Equal("Alarm set for 0715", this[Extension.UI_CAPTION]);
			// Out-of-range stored values 25 and -5 are expected to load as 23 and 00.
			this.resources.DataStore[NV.ALARM_HOUR] = 25L;
			this.resources.DataStore[NV.ALARM_MINUTE] = -5L;
			this.start(licensed: false).Dispose();
			Assert.Equal("Alarm set for 2300", this[Extension.UI_CAPTION]);
		}

		[Fact]
		public void DisablingTurnsTheAlarmOffAndShowsTheDeviceOffline()
		{
			var driver = this.start();
			run(driver, "Init");
			run(driver, "Disable");
			Assert.Equal("Device Offline", this[Extension.UI_CAPTION]);
			Assert.DoesNotContain("slider", (string)this[UI.UI_OPEN]);
			run(driver, "Init");
			run(driver, "Enable");
			Assert.Contains("slider", (string)this[UI.UI_OPEN]);
			Assert.Equal("Alarm Disabled", this[Extension.UI_CAPTION]);
			// The expected order puts TURN_OFF between the Disable and Enable events.
			Assert.Equal(new[] { UI.TURN_ON, "Disable", UI.TURN_OFF, "Enable" }, this.events);
		}

		[Fact]
		public void ThePageHeaderFollowsHomeAndRoom()
		{
			// The page header contains only the elements whose configuration values are true.
			this.start(licensed: true, ("Home", true), ("Room", false));
			Assert.Contains("id=\"Home\"", (string)this[UI.UI_OPEN]);
			Assert.DoesNotContain("id=\"Room\"", (string)this[UI.UI_OPEN]);
		}

		/// <summary>
		/// Records each debuggingChanged call before delegating, so a fact can count the calls.
		/// </summary>
		private class DebuggedExtension : Extension
		{
			public readonly List<bool> debugging = new List<bool>();

			public DebuggedExtension(DriverImplementationResources resources) : base(args: new DriverControllerCreationArgs(), resources: resources)
			{
			}

			public override void debuggingChanged(bool on)
			{
				this.debugging.Add(on);
				base.debuggingChanged(on);
			}
		}

		[Fact]
		public void DebugOnCallsDebuggingChanged()
		{
			var driver = this.start(new DebuggedExtension(this.resources), licensed: true);
			apply(driver, ("Debug", true));
			apply(driver, ("Debug", true));
			Assert.True(driver.isTesting);
			// Applying the same Debug value twice must call debuggingChanged only once.
			Assert.Equal(new[] { true }, driver.debugging);
		}

		[Fact]
		public void TheInterlockKeepsOneModeOn()
		{
			var list = new CPLLCSDKDeviceListInterlock(owner: this.start(), device: new SOLNOTECListButtonsDevice(), item: "Inputs");
			// No mode is current until setMode is called, and each call replaces the previous
			// mode.
			Assert.Equal(string.Empty, list.Current);
			list.setMode("HDMI 2");
			Assert.Equal("HDMI 2", list.Current);
			list.setMode("HDMI 1");
			Assert.Equal("HDMI 1", list.Current);
		}
	}

	public class SchedulerTests
	{
		[Fact]
		public void TheSchedulerFiresMissesAndClears()
		{
			var fired = new List<string>();
			var missed = new List<string>();
			Exception thrown = null;
			using (var scheduler = new SOLNOTECScheduler())
			{
				// The handler throws on purpose so the fact can check that onException receives
				// that exception, whose message is the key.
				scheduler.onEventFired = (ev) => { lock (fired) { fired.Add(ev.key); } throw new InvalidOperationException(ev.key); };
				scheduler.onEventMissed = (ev) => { lock (missed) { missed.Add(ev.key); } };
				scheduler.onException = (message, e) => thrown = e;
				scheduler.scheduleEvent(key: "soon", time: DateTime.Now.AddSeconds(1));
				// Two minutes in the past at start, so this event is reported as missed and never
				// fired.
				scheduler.scheduleEvent(key: "late", time: DateTime.Now.AddMinutes(-2));
				scheduler.scheduleStart();
				Assert.True(SpinWait.SpinUntil(() => { lock (fired) { return fired.Count > 0; } }, TimeSpan.FromSeconds(5)));
				scheduler.scheduleEvent(key: "cleared", time: DateTime.Now.AddSeconds(1));
				// The 2.5-second sleep outlasts the 1-second time of the cleared event, so the
				// fired list proves it never ran.
				scheduler.scheduleClear();
				Thread.Sleep(2500);
			}
			Assert.Equal(new[] { "soon" }, fired);
			Assert.Equal(new[] { "late" }, missed);
			Assert.Equal("soon", thrown?.Message);
		}
	}
}
