/*
 * Sets which management actions a scheduler task allows. Every flag defaults to allowed, with
 * user-managed ownership, and two shared presets cover the fully locked and fully open cases.
 */
namespace Minovel.OS.Contracts.Scheduler;

public sealed record SchedulerTaskManagementPolicy
{
    public SchedulerTaskOwnershipKind Ownership { get; init; } = SchedulerTaskOwnershipKind.UserManaged;

    public bool IsVisible { get; init; } = true;

    public bool CanEditDefinition { get; init; } = true;

    public bool CanEditSchedule { get; init; } = true;

    public bool CanEditTargets { get; init; } = true;

    public bool CanEnableDisable { get; init; } = true;

    public bool CanRunManually { get; init; } = true;

    public bool CanDelete { get; init; } = true;

    /// <summary>
    /// True only when all five edit, enable/disable and delete flags are false. Visibility and
    /// manual runs are ignored, so a monitor-only task may still be run manually.
    /// </summary>
    public bool IsMonitorOnly => !CanEditDefinition && !CanEditSchedule && !CanEditTargets && !CanEnableDisable && !CanDelete;

    /// <summary>
    /// Visible, but every action is denied, including manual runs.
    /// </summary>
    public static SchedulerTaskManagementPolicy SystemOwned { get; } = new()
    {
        Ownership = SchedulerTaskOwnershipKind.SystemOwned,
        IsVisible = true,
        CanEditDefinition = false,
        CanEditSchedule = false,
        CanEditTargets = false,
        CanEnableDisable = false,
        CanRunManually = false,
        CanDelete = false,
    };

    public static SchedulerTaskManagementPolicy UserManaged { get; } = new()
    {
        Ownership = SchedulerTaskOwnershipKind.UserManaged,
        IsVisible = true,
        CanEditDefinition = true,
        CanEditSchedule = true,
        CanEditTargets = true,
        CanEnableDisable = true,
        CanRunManually = true,
        CanDelete = true,
    };
}
