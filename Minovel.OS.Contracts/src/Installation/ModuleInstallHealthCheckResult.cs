/*
 * Models the outcome of a module installation health check and renders it as plain text. Callers
 * build individual items with the four status factories, then pass the list to Create, which
 * derives the overall status from the item statuses so the two cannot disagree. The text writer
 * takes a finished result and emits a header followed by one line per item, using its own short
 * labels for the statuses.
 */
using System.Text;

namespace Minovel.OS.Contracts.Installation;

public sealed record ModuleInstallHealthCheckResult
{
    public string ModuleId { get; init; } = string.Empty;

    /// <summary>
    /// Defaults to NotUsed, so a result built with an object initializer instead of Create reports
    /// Succeeded as true unless OverallStatus is set explicitly.
    /// </summary>
    public ModuleInstallHealthStatus OverallStatus { get; init; } = ModuleInstallHealthStatus.NotUsed;

    public IReadOnlyList<ModuleInstallHealthCheckItem> Items { get; init; } =
        Array.Empty<ModuleInstallHealthCheckItem>();

    public string SupportPackagePath { get; init; } = string.Empty;

    /// <summary>
    /// NotUsed counts as success, so a check that produced no items, or only unused ones, does not
    /// fail the installation.
    /// </summary>
    public bool Succeeded =>
        OverallStatus is ModuleInstallHealthStatus.Passed or ModuleInstallHealthStatus.NotUsed;

    /// <summary>
    /// The overall status is computed once here from the given items; supportPackagePath defaults
    /// to empty, which the text writer leaves out.
    /// </summary>
    public static ModuleInstallHealthCheckResult Create(
        string moduleId,
        IReadOnlyList<ModuleInstallHealthCheckItem> items,
        string supportPackagePath = "")
    {
        return new ModuleInstallHealthCheckResult
        {
            ModuleId = moduleId,
            OverallStatus = DetermineOverallStatus(items),
            Items = items,
            SupportPackagePath = supportPackagePath
        };
    }

    /// <summary>
    /// Precedence is NotUsed (empty list or every item unused), then Failed, then Warning, then
    /// Passed. For example, [Passed, NotUsed, Warning] gives Warning, and [NotUsed, Passed] gives
    /// Passed, because a single used item is enough to leave the NotUsed case.
    /// </summary>
    private static ModuleInstallHealthStatus DetermineOverallStatus(
        IReadOnlyList<ModuleInstallHealthCheckItem> items)
    {
        if (items.Count == 0 || items.All(item => item.Status == ModuleInstallHealthStatus.NotUsed))
        {
            return ModuleInstallHealthStatus.NotUsed;
        }

        if (items.Any(item => item.Status == ModuleInstallHealthStatus.Failed))
        {
            return ModuleInstallHealthStatus.Failed;
        }

        if (items.Any(item => item.Status == ModuleInstallHealthStatus.Warning))
        {
            return ModuleInstallHealthStatus.Warning;
        }

        return ModuleInstallHealthStatus.Passed;
    }
}

public sealed record ModuleInstallHealthCheckItem
{
    public required ModuleInstallHealthCheckArea Area { get; init; }

    public required ModuleInstallHealthStatus Status { get; init; }

    public required string Code { get; init; }

    public required string Message { get; init; }

    public static ModuleInstallHealthCheckItem Passed(
        ModuleInstallHealthCheckArea area,
        string code,
        string message)
    {
        return new ModuleInstallHealthCheckItem
        {
            Area = area,
            Status = ModuleInstallHealthStatus.Passed,
            Code = code,
            Message = message
        };
    }

    public static ModuleInstallHealthCheckItem Warning(
        ModuleInstallHealthCheckArea area,
        string code,
        string message)
    {
        return new ModuleInstallHealthCheckItem
        {
            Area = area,
            Status = ModuleInstallHealthStatus.Warning,
            Code = code,
            Message = message
        };
    }

    public static ModuleInstallHealthCheckItem Failed(
        ModuleInstallHealthCheckArea area,
        string code,
        string message)
    {
        return new ModuleInstallHealthCheckItem
        {
            Area = area,
            Status = ModuleInstallHealthStatus.Failed,
            Code = code,
            Message = message
        };
    }

    public static ModuleInstallHealthCheckItem NotUsed(
        ModuleInstallHealthCheckArea area,
        string code,
        string message)
    {
        return new ModuleInstallHealthCheckItem
        {
            Area = area,
            Status = ModuleInstallHealthStatus.NotUsed,
            Code = code,
            Message = message
        };
    }
}

public sealed class ModuleInstallHealthCheckTextWriter
{
    public string Write(ModuleInstallHealthCheckResult result)
    {
        ArgumentNullException.ThrowIfNull(result);

        var builder = new StringBuilder();
        builder.AppendLine("Minovel module installation health check");
        builder.AppendLine($"Module: {result.ModuleId}");
        builder.AppendLine($"OverallStatus: {result.OverallStatus}");
        builder.AppendLine($"Succeeded: {result.Succeeded}");

        // Whitespace-only paths are treated as absent, so the line is skipped.
        if (!string.IsNullOrWhiteSpace(result.SupportPackagePath))
        {
            builder.AppendLine($"SupportPackagePath: {result.SupportPackagePath}");
        }

        builder.AppendLine("Items:");
        // An empty list still gets one placeholder line under Items and returns early, so the
        // output never ends at the bare heading.
        if (result.Items.Count == 0)
        {
            builder.AppendLine("- [NOT_USED] No health check items were produced.");
            return builder.ToString();
        }

        // Each item becomes a line such as "- [STOP] Area CODE - message", where Area is written
        // as the enum member name.
        foreach (var item in result.Items)
        {
            builder
                .Append("- [")
                .Append(GetStatusLabel(item.Status))
                .Append("] ")
                .Append(item.Area)
                .Append(" ")
                .Append(item.Code)
                .Append(" - ")
                .AppendLine(item.Message);
        }

        return builder.ToString();
    }

    /// <summary>
    /// Failed maps to STOP rather than FAILED, and any value other than Passed, Warning or Failed
    /// falls through to NOT_USED.
    /// </summary>
    private static string GetStatusLabel(ModuleInstallHealthStatus status)
    {
        return status switch
        {
            ModuleInstallHealthStatus.Passed => "OK",
            ModuleInstallHealthStatus.Warning => "WARNING",
            ModuleInstallHealthStatus.Failed => "STOP",
            _ => "NOT_USED"
        };
    }
}
