// Stand-in for Crestron Home, the host program, which cannot run here: it creates the driver on one store of
// saved values, applies configuration, runs actions and prints what the driver publishes:
//   config KEY=VALUE ...           applies those configuration values and prints the errors
//   restart                        disposes the driver and creates it again, with the last configuration
//   refresh                        asks the driver to refresh its page
//   ACTION NAME [PARAM=VALUE ...]  runs that action
// Values true and false are bools, whole numbers are longs, the rest strings. It ends at the end of input.
using System;
using System.Collections.Generic;
using System.Linq;

using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK;

using SOLNOTEC.SDK.AlarmClock;

var resources = new DriverImplementationResources();
var configuration = new Dictionary<string, DriverEntityValue?>();
Extension driver = start();
string line;
while ((line = Console.ReadLine()) != null)
{
	try
	{
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) { continue; }
		var values = words.Where(word => word.Contains('=')).Select(word => word.Split('=', 2)).ToDictionary(pair => pair[0], pair => parse(pair[1]));
		string name = string.Join(" ", words.Where(word => !word.Contains('=')));
		if (words[0] == "config")
		{
			var step = values.ToDictionary(pair => pair.Key, pair => (DriverEntityValue?)pair.Value);
			if (apply(target: driver, step: step)) { foreach (var pair in step) { configuration[pair.Key] = pair.Value; } }
		}
		else if (name == "restart")
		{
			driver.Dispose();
			driver = start();
		}
		else if (name == "refresh")
		{
			driver.updateUiDefinition();
		}
		else if (driver.Actions.TryGetValue(name, out var action))
		{
			action.execute(values);
		}
		else
		{
			Console.WriteLine($"error: no action '{name}'");
		}
	}
	catch (Exception e)
	{
		Console.WriteLine($"error: {e.Message}");
	}
}
driver.Dispose();

Extension start()
{
	var created = new Extension(args: new DriverControllerCreationArgs(), resources: resources);
	created.PropertyChangeTracker.PropertyChanged += (name, value) => Console.WriteLine($"{name} = {value}");
	created.EventTriggered += (name) => Console.WriteLine($"event {name}");
	apply(target: created, step: configuration);
	return created;
}

static bool apply(Extension target, IDictionary<string, DriverEntityValue?> step)
{
	var errors = target.ConfigurationController.ApplyStep(stepId: "Configuration", values: step);
	foreach (var error in errors ?? new Dictionary<string, string>())
	{
		Console.WriteLine($"error: {error.Key}: {error.Value}");
	}
	return (errors == null);
}

static DriverEntityValue parse(string text)
{
	if (bool.TryParse(text, out bool flag)) { return flag; }
	if (long.TryParse(text, out long number)) { return number; }
	return text;
}
