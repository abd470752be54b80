namespace Minovel.OS.Contracts.Scheduler;

/// <summary>
/// Envelope metadata of a scheduler event or notification. Scheduler treats it as opaque.
/// </summary>
public sealed record SchedulerEventMetadata;
