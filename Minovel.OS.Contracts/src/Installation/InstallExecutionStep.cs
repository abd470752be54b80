/*
 * Describes one step of an install execution as an immutable record, and offers four factory
 * methods that fill every property while fixing the step's importance. Required and Optional let
 * the caller decide whether user input is needed, defaulting to none. Satisfied always clears that
 * flag and Blocking always sets it, so these factories cannot produce a satisfied step that asks
 * for input or a blocking step that does not.
 */
namespace Minovel.OS.Contracts.Installation;

public sealed record InstallExecutionStep
{
    public required string Id { get; init; }

    public required string Title { get; init; }

    public required InstallExecutionOwner Owner { get; init; }

    public required InstallExecutionCategory Category { get; init; }

    public required InstallExecutionStepImportance Importance { get; init; }

    /// <summary>
    /// Not marked required, so an object initializer that omits it leaves the step as needing no
    /// user input.
    /// </summary>
    public bool RequiresUserInput { get; init; }

    public required string Details { get; init; }

    /// <summary>
    /// Importance is the only difference from Optional; both pass requiresUserInput through
    /// unchanged.
    /// </summary>
    public static InstallExecutionStep Required(
        string id,
        string title,
        InstallExecutionOwner owner,
        InstallExecutionCategory category,
        string details,
        bool requiresUserInput = false)
    {
        return new InstallExecutionStep
        {
            Id = id,
            Title = title,
            Owner = owner,
            Category = category,
            Importance = InstallExecutionStepImportance.Required,
            RequiresUserInput = requiresUserInput,
            Details = details
        };
    }

    public static InstallExecutionStep Optional(
        string id,
        string title,
        InstallExecutionOwner owner,
        InstallExecutionCategory category,
        string details,
        bool requiresUserInput = false)
    {
        return new InstallExecutionStep
        {
            Id = id,
            Title = title,
            Owner = owner,
            Category = category,
            Importance = InstallExecutionStepImportance.Optional,
            RequiresUserInput = requiresUserInput,
            Details = details
        };
    }

    /// <summary>
    /// Takes no requiresUserInput argument, because a step that is already satisfied is never left
    /// waiting on the user.
    /// </summary>
    public static InstallExecutionStep Satisfied(
        string id,
        string title,
        InstallExecutionOwner owner,
        InstallExecutionCategory category,
        string details)
    {
        return new InstallExecutionStep
        {
            Id = id,
            Title = title,
            Owner = owner,
            Category = category,
            Importance = InstallExecutionStepImportance.Satisfied,
            RequiresUserInput = false,
            Details = details
        };
    }

    /// <summary>
    /// A blocking step is always flagged as needing user input, since the caller has no parameter
    /// to say otherwise.
    /// </summary>
    public static InstallExecutionStep Blocking(
        string id,
        string title,
        InstallExecutionOwner owner,
        InstallExecutionCategory category,
        string details)
    {
        return new InstallExecutionStep
        {
            Id = id,
            Title = title,
            Owner = owner,
            Category = category,
            Importance = InstallExecutionStepImportance.Blocking,
            RequiresUserInput = true,
            Details = details
        };
    }
}
