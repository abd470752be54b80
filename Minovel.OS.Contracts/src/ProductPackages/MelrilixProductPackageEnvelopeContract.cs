/*
 * Pairs a product package with its schema version string in an immutable record.
 */
namespace Minovel.OS.Contracts.ProductPackages;

public sealed record MelrilixProductPackageEnvelopeContract(
    string SchemaVersion,
    MelrilixProductPackageContract Package);
