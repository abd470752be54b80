namespace Minovel.OS.Contracts.Assistant;

/// <summary>
/// The context an assistant request or response refers to; carried along as a whole.
/// </summary>
public sealed record AssistantContextSnapshot;

public sealed record AssistantOffer;

public sealed record AssistantActionDescriptor;

/// <summary>
/// Base of the work assignment commands (start, pause, resume, stop).
/// </summary>
public record ToolCommandEnvelope;

/// <summary>
/// The delegation a work assignment carries; a fresh instance is the default.
/// </summary>
public sealed record RevocableDelegationScope;
