/*
 * Holds the signing rules for plan files as an immutable record whose defaults apply to any
 * property an initializer leaves unset.
 */
using System.Collections.Generic;

namespace Minovel.OS.Contracts.Installation;

public sealed record InfinstSignaturePolicy
{
    public bool SignatureSupported { get; init; } = true;
    public bool ExpiresAtRequired { get; init; }
    public string MinimumAlgorithm { get; init; } = "SHA256-RSA";
    public string SignatureSectionName { get; init; } = "Signature";
    public string UnsignedInteractivePolicy { get; init; } = "warn-and-require-confirmation";
    public string UnsignedSilentPolicy { get; init; } = "block";
    /// <summary>
    /// Defaults to the writer's standard sections minus PdfReader, Connectivity and Signature.
    /// </summary>
    public IReadOnlyList<string> RequiredSignedFields { get; init; } =
    [
        "File",
        "Install",
        "Module",
        "OS",
        "SQL",
        "Firewall",
        "Security",
        "Validation"
    ];
}
