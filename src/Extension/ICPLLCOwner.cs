using System;

namespace SOLNOTEC.SDK.Extension
{
	// What a device list asks of the driver that owns it.
	public interface ICPLLCOwner
	{
		string Name { get; }
		CPLLCSDKDeviceSettings Settings { get; }
		Action<string> onConsole { get; }
	}
}
