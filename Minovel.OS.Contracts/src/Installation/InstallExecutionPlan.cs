/*
 * Holds the result of planning an installation: the target module and install settings from the
 * source plan, the unattended flag and the ordered steps. HasBlockingSteps is true if any step has
 * Blocking importance.
 */
namespace Minovel.OS.Contracts.Installation;

public sealed record InstallExecutionPlan
{
    public string TargetModule { get; init; } = string.Empty;

    public string SetupLevel { get; init; } = string.Empty;

    public string InstallMode { get; init; } = string.Empty;

    public string ProfileId { get; init; } = string.Empty;

    public string ApplyMode { get; init; } = string.Empty;

    public bool CanRunUnattended { get; init; }

    public IReadOnlyList<InstallExecutionStep> Steps { get; init; } = [];

    public bool HasBlockingSteps => Steps.Any(step => step.Importance == InstallExecutionStepImportance.Blocking);
}
