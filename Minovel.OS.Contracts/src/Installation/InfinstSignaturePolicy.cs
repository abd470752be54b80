using System.Collections.Generic;

namespace Minovel.OS.Contracts.Installation;

/// <summary>
/// Describes how INFINST signature metadata is modelled and how an executor must
/// handle unsigned setup data, making the interactive versus silent distinction explicit in code.
/// </summary>
public sealed record InfinstSignaturePolicy
{
    /// <summary>Whether an executor must support signature verification before it can
    /// classify a setup as signed.</summary>
    public bool SignatureSupported { get; init; } = false;

    /// <summary>Whether a signed local policy must be accompanied by explicit expiry
    /// metadata.</summary>
    public bool ExpiresAtRequired { get; init; } = true;

    /// <summary>Minimum signature algorithm family carried by signature metadata.</summary>
    public string MinimumAlgorithm { get; init; } = "SHA256-RSA";

    /// <summary>Outer INI section name reserved for signature metadata.</summary>
    public string SignatureSectionName { get; init; } = "Signature";

    /// <summary>Policy for an unsigned manifest in an interactive host.</summary>
    public string UnsignedInteractivePolicy { get; init; } = "warn-and-require-confirmation";

    /// <summary>Policy for an unsigned manifest in a silent host.</summary>
    public string UnsignedSilentPolicy { get; init; } = "block";

    /// <summary>Fields every signed envelope must include in its signed payload.</summary>
    public IReadOnlyList<string> RequiredSignedFields { get; init; } =
        [
            "File",
            "Install",
            "Module",
            "OS",
            "SQL",
            "Firewall",
            "Security",
            "Validation",
        ];
}
