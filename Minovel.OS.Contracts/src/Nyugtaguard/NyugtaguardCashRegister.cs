namespace Minovel.OS.Contracts.Nyugtaguard;

/// <summary>
/// Cash register row identified by its APNumber.
/// </summary>
public sealed record NyugtaguardCashRegister
{
    /// <summary>
    /// Required. The continuation cursor identifies its register by this same APNumber.
    /// </summary>
    public required string APNumber { get; init; }

    public string? Location { get; init; }

    public bool IsValid { get; init; }

    public bool Selected { get; init; }
}
