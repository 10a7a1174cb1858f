// Stand-in for the GUIDebugMenu asset's DebugManager (crash reporter events): written from the project's callers.
using System;

public class DebugManager
{
	public static readonly DebugManager Instance = new DebugManager();

	public event EventHandler CrashReporterUIShown;
	public event EventHandler CrashReporterUIDismissed;
}
