/*
 * Holds one typed property value that adds itself to its driver's Properties under its name and
 * passes each real change to the host's change tracker.
 */
using System.Collections.Generic;

using SOLNOTEC.SDK.Extension;

namespace SOLNOTEC.BaseClass
{
	public class SOLNOTECProperty<T>
	{
		private readonly CPLLCSDKExtension owner;
		private readonly string name;
		private T value;

		public SOLNOTECProperty(CPLLCSDKExtension owner, string name, T value)
		{
			this.owner = owner;
			this.name = name;
			this.value = value;
			// A second property built with the same name replaces the first in Properties.
			owner.Properties[name] = this;
		}

		public T Value
		{
			get { return this.value; }
			set
			{
				// An equal value returns early, so setting the same value twice publishes once;
				// publish sends it regardless.
				if (EqualityComparer<T>.Default.Equals(this.value, value)) { return; }
				this.value = value;
				this.publish();
			}
		}

		// Sends the value to the host again.
		public void publish()
		{
			this.owner.PropertyChangeTracker.Changed(this.name, this.value);
		}
	}
}
