/*
 * Keeps keyed times in a list under one lock and checks them each second from a timer. Each tick
 * takes out the events due by now, compares wall time with stopwatch time, and runs the handlers
 * after the lock is released, so handlers may schedule again. scheduleStart must run before
 * anything fires.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace SOLNOTEC.Support
{
	// Ticks once a second: an event whose time has come is fired, or missed when found more than a minute
	// late, and a jump of the wall clock against the elapsed time is reported.
	public class SOLNOTECScheduler : IDisposable
	{
		// ==== DEFINITIONS ====

		private static readonly TimeSpan MISSED = TimeSpan.FromMinutes(1);
		/// <summary>
		/// Wall time and stopwatch time between ticks differing by more than 3 seconds counts as a
		/// clock change.
		/// </summary>
		private static readonly TimeSpan CLOCK_JUMP = TimeSpan.FromSeconds(3);

		public Action<string> onConsole;
		public Action<string, Exception> onException;
		public Action<SOLNOTECScheduleEvent> onEventFired;
		public Action<SOLNOTECScheduleEvent> onEventMissed;
		public Action<TimeSpan> onClockChanged;

		// ==== FIELDS ====

		private readonly List<SOLNOTECScheduleEvent> events = new List<SOLNOTECScheduleEvent>();
		private readonly Stopwatch elapsed = new Stopwatch();
		private DateTime lastTick;
		private Timer timer;

		// ==== METHODS ====

		public void scheduleEvent(string key, DateTime time)
		{
			this.onConsole?.Invoke($"SOLNOTECScheduler: schedule {key} at {time}");
			lock (this.events)
			{
				this.events.Add(new SOLNOTECScheduleEvent(key: key, time: time));
			}
		}

		public void scheduleClear()
		{
			lock (this.events)
			{
				this.events.Clear();
			}
		}

		public void scheduleStart()
		{
			lock (this.events)
			{
				// A second start is ignored; Dispose sets timer back to null, so a start after it
				// makes a new timer.
				if (this.timer != null) { return; }
				this.lastTick = DateTime.Now;
				this.elapsed.Restart();
				// First tick a second after start, then each second, on pool threads; ticks can
				// overlap when handlers run long.
				this.timer = new Timer(callback: this.tick, state: null, dueTime: 1000, period: 1000);
			}
		}

		public void Dispose()
		{
			lock (this.events)
			{
				this.timer?.Dispose();
				this.timer = null;
			}
		}

		private void tick(object state)
		{
			DateTime now = DateTime.Now;
			List<SOLNOTECScheduleEvent> due;
			TimeSpan change;
			lock (this.events)
			{
				due = this.events.FindAll(ev => ev.time <= now);
				// Due events leave the list, so each fires or is missed once.
				this.events.RemoveAll(ev => ev.time <= now);
				// Wall time passed minus stopwatch time: setting the clock 10 minutes forward
				// between ticks gives about +10 minutes, a normal tick about zero.
				change = (now - this.lastTick) - this.elapsed.Elapsed;
				this.lastTick = now;
				this.elapsed.Restart();
			}
			// Handlers run outside the lock: due events first, then a clock change.
			foreach (var ev in due)
			{
				// An event due at 8:00 found at 8:00:01 fires; found at 8:02, after a clock jump,
				// it is missed.
				bool missed = (now - ev.time > MISSED);
				this.onConsole?.Invoke($"SOLNOTECScheduler: {ev.key} at {ev.time} {(missed ? "missed" : "fired")}");
				this.handle(() => (missed ? this.onEventMissed : this.onEventFired)?.Invoke(ev));
			}
			if (change.Duration() > CLOCK_JUMP)
			{
				this.onConsole?.Invoke($"SOLNOTECScheduler: clock changed by {change}");
				this.handle(() => this.onClockChanged?.Invoke(change));
			}
		}

		private void handle(Action handler)
		{
			try
			{
				handler();
			}
			catch (Exception e)
			{
				// A throwing handler is reported, and the remaining events and the clock check
				// still run.
				this.onException?.Invoke("SOLNOTECScheduler: handler exception", e);
			}
		}
	}
}
