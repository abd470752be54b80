namespace Minovel.OS.Contracts.Installation;

/// <summary>
/// Detached cryptographic signature information.
/// </summary>
public sealed record InfinstSignatureInfo
{
    /// <summary>
    /// Gets the signature status.
    /// </summary>
    public InfinstSignatureStatus Status { get; init; }

    /// <summary>
    /// Gets the signature algorithm.
    /// </summary>
    public string Algorithm { get; init; } = string.Empty;

    /// <summary>
    /// Gets the signing time.
    /// </summary>
    public DateTimeOffset? SignedAt { get; init; }

    /// <summary>
    /// Gets the signer.
    /// </summary>
    public string Signer { get; init; } = string.Empty;

    /// <summary>
    /// Gets the signed digest.
    /// </summary>
    public string Digest { get; init; } = string.Empty;

    /// <summary>
    /// Gets the signature value.
    /// </summary>
    public string SignatureValue { get; init; } = string.Empty;
}
