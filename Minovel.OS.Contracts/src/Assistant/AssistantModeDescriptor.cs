namespace Minovel.OS.Contracts.Assistant;

/// <summary>
/// Információs hatókör és interakciós mód modell — UI asszisztensi címke helyett.
/// </summary>
public sealed record AssistantModeDescriptor
{
    /// <summary>
    /// All three kinds are required, so no descriptor can exist without an explicit scope, view and
    /// interaction mode.
    /// </summary>
    public required AssistantScopeKind ScopeKind { get; init; }

    public required AssistantViewKind ViewKind { get; init; }

    public required AssistantInteractionMode InteractionMode { get; init; }

    public bool CanExecuteWork { get; init; }
}
