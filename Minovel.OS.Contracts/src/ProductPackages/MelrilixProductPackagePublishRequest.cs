/*
 * Pairs a package envelope to publish with an optional requester, null by default.
 */
namespace Minovel.OS.Contracts.ProductPackages;

public sealed record MelrilixProductPackagePublishRequest(
    MelrilixProductPackageEnvelopeContract Package,
    string? RequestedBy = null);
