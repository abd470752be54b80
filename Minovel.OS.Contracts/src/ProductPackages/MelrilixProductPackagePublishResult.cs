/*
 * Immutable record reporting a product package publish outcome: flags, status text, package
 * identity, checksum, receive time and issues.
 */
namespace Minovel.OS.Contracts.ProductPackages;

public sealed record MelrilixProductPackagePublishResult(
    bool Succeeded,
    bool Accepted,
    bool AlreadyAccepted,
    string StatusText,
    string PackageId,
    string ProductKey,
    string PackageVersion,
    string PayloadSchema,
    string SourceChannel,
    string Checksum,
    DateTimeOffset ReceivedAtUtc,
    IReadOnlyList<string> Issues,
    int SavedCount = 0,
    int ClearedCount = 0,
    int SavedRuleCount = 0,
    int ClearedRuleCount = 0,
    int SavedPlannedCollectorCodeCount = 0,
    int ClearedPlannedCollectorCodeCount = 0,
    string? VersionId = null);
