/*
 * Builds the names of system events that signal a desktop instance to shut down, throwing argument
 * exceptions on invalid input.
 */
namespace Minovel.OS.Contracts.Installation;

public static class DesktopMaintenanceShutdownContract
{
    public static string GetGlobalEventName(
        string module,
        int processId,
        DateTime startUtc)
    {
        if (module is not ("OS" or "eVAT")) throw new ArgumentException("Unknown desktop module.", nameof(module));
        ArgumentOutOfRangeException.ThrowIfNegativeOrZero(processId);
        // Only UTC is accepted, since local ticks for the same moment would give a different name.
        if (startUtc.Kind != DateTimeKind.Utc) throw new ArgumentException("UTC process start time is required.", nameof(startUtc));
        // The start-time ticks tie the name to one process run, so a later process reusing the id
        // gets another name.
        return $@"Global\Minovel.{module}.Desktop.MaintenanceShutdown.{processId}.{startUtc.Ticks}";
    }

    public static string GetEventName(int processId)
    {
        ArgumentOutOfRangeException.ThrowIfNegativeOrZero(processId);
        return $@"Local\Minovel.OS.Desktop.MaintenanceShutdown.{processId}";
    }
}
