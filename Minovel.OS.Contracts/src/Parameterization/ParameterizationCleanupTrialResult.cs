/*
 * Outcome of a cleanup trial: success flag, cleared catalog set IDs and any issues.
 */
namespace Minovel.OS.Contracts.Parameterization;

public sealed record ParameterizationCleanupTrialResult(
    bool Succeeded,
    IReadOnlyList<string> ClearedCatalogSetIds,
    IReadOnlyList<ParameterizationIssue> Issues);
