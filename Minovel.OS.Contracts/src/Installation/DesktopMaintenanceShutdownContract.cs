/*
 * Builds Windows named-event names that signal a desktop maintenance shutdown. The Global name is
 * keyed by module, process id and UTC start ticks, and the Local name by process id only.
 */
using System;

namespace Minovel.OS.Contracts.Installation;

public static class DesktopMaintenanceShutdownContract
{
    public static string GetGlobalEventName(string module, int processId, DateTime startUtc)
    {
        if (module is not ("OS" or "eVAT"))
        {
            throw new ArgumentException("Unknown desktop module.", nameof(module));
        }

        ArgumentOutOfRangeException.ThrowIfNegativeOrZero(processId);
        if (startUtc.Kind != DateTimeKind.Utc)
        {
            throw new ArgumentException("UTC process start time is required.", nameof(startUtc));
        }

        // Start ticks make two processes with the same id but different start times get different
        // names.
        return $@"Global\Minovel.{module}.Desktop.MaintenanceShutdown.{processId}.{startUtc.Ticks}";
    }

    public static string GetEventName(int processId)
    {
        ArgumentOutOfRangeException.ThrowIfNegativeOrZero(processId);
        return $@"Local\Minovel.OS.Desktop.MaintenanceShutdown.{processId}";
    }
}
