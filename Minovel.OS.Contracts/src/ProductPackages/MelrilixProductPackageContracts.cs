/*
 * Immutable records that describe a product package. They carry identity and schema fields, a
 * target scope, compatibility limits, a JSON payload left uninterpreted, and a checksum with an
 * optional signature. A package may also carry a manifest, which holds its own target module,
 * supported schemas and consumer version limits.
 */
using System.Text.Json;

namespace Minovel.OS.Contracts.ProductPackages;

/// <summary>
/// Payload is a JsonElement, so its structure is not tied to any type here. Signature and Manifest
/// default to null, so callers can leave them out.
/// </summary>
public sealed record MelrilixProductPackageContract(
    // Identity and schema
    string PackageId,
    string PackageVersion,
    string ProductKey,
    string ProductVersion,
    string PayloadSchema,
    DateTimeOffset CreatedAtUtc,
    string Producer,
    string SourceChannel,
    // Target and compatibility
    MelrilixProductPackageTargetScopeContract TargetScope,
    MelrilixProductPackageCompatibilityContract Compatibility,
    // Typed portable base (opaque)
    JsonElement Payload,
    // Integrity and trust
    string Checksum,
    string? Signature = null,
    // Optional package-carried portable metadata/policy
    MelrilixProductPackageManifestContract? Manifest = null);

public sealed record MelrilixProductPackageManifestContract(
    string TargetProduct,
    string TargetModule,
    IReadOnlyList<string> SupportedPayloadSchemas,
    string CreationMode,
    string PublicationStatus,
    string? MinimumConsumerVersion = null,
    string? MaximumConsumerVersion = null);

/// <summary>
/// Environment and ModuleId are required, while CompanyId and UserId are optional.
/// </summary>
public sealed record MelrilixProductPackageTargetScopeContract(
    string Environment,
    string ModuleId,
    string? CompanyId = null,
    string? UserId = null);

public sealed record MelrilixProductPackageCompatibilityContract(
    string TargetModule,
    IReadOnlyList<string> SupportedPayloadSchemas,
    string? MinimumConsumerVersion = null,
    string? MaximumConsumerVersion = null);
