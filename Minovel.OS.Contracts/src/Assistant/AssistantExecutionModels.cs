using System;

namespace Minovel.OS.Contracts.Assistant;

/// <summary>
/// Persisted backend record for an assistant execution or review event.
/// </summary>
public sealed record AssistantExecutionRecord
{
    public required string ExecutionId { get; init; }
    public required string ModuleId { get; init; }
    public string? CompanyId { get; init; }
    public required string ContextKey { get; init; }
    public required AssistantExecutionKind Kind { get; init; }
    public required AssistantExecutionStatus Status { get; init; }
    public string? CorrelationId { get; init; }
    /// <summary>
    /// Defaults to an empty JSON object, but the type still allows null to be assigned.
    /// </summary>
    public string? RequestJson { get; init; } = "{}";
    public string? ResponseJson { get; init; } = "{}";
    public DateTimeOffset CreatedAtUtc { get; init; } = DateTimeOffset.UtcNow;
}

/// <summary>
/// Filter for loading recent assistant executions.
/// </summary>
public sealed record AssistantExecutionQuery
{
    /// <summary>
    /// A null filter field places no constraint on that field.
    /// </summary>
    public string? ModuleId { get; init; }
    public string? CompanyId { get; init; }
    public string? ContextKey { get; init; }
    /// <summary>
    /// Caps how many recent executions are loaded; 100 applies when the caller does not set it.
    /// </summary>
    public int Limit { get; init; } = 100;
}
