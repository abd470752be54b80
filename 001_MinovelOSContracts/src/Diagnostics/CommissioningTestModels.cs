/*
 * Immutable records shape the commissioning test catalog. A response carries the enabled flag, the
 * deployment profile and the package list. Each package pairs its descriptor with its latest run
 * snapshot, and each snapshot carries the run's identity, outcome, timing and per-check results.
 */
using System;
using System.Collections.Generic;

namespace Minovel.OS.Contracts.Diagnostics;

public sealed record CommissioningTestRunSnapshot
{
    public required Guid RunId { get; init; }

    public required string PackageId { get; init; }

    public required CommissioningTestMilestone Milestone { get; init; }

    public required CommissioningTestStatus Status { get; init; }

    public required CommissioningDeploymentProfile DeploymentProfile { get; init; }

    public required DateTimeOffset StartedAtUtc { get; init; }

    public required DateTimeOffset CompletedAtUtc { get; init; }

    public required string Trigger { get; init; }

    public required string RequestedBy { get; init; }

    /// <summary>
    /// Defaults to an empty string, so an unset summary is never null.
    /// </summary>
    public string Summary { get; init; } = string.Empty;

    public string? ResultArtifactName { get; init; }

    public CommissioningDeclarationEvidence? DeclarationEvidence { get; init; }

    /// <summary>
    /// Defaults to an empty list, so consumers can enumerate checks without a null test.
    /// </summary>
    public IReadOnlyList<CommissioningTestCheckResult> Checks { get; init; } = [];
}

public sealed record CommissioningTestPackageState
{
    public required CommissioningTestPackageDescriptor Package { get; init; }

    /// <summary>
    /// Null when no run snapshot is supplied for this package.
    /// </summary>
    public CommissioningTestRunSnapshot? LastRun { get; init; }
}

public sealed record CommissioningTestCatalogResponse
{
    public bool IsEnabled { get; init; }

    public required CommissioningDeploymentProfile DeploymentProfile { get; init; }

    public IReadOnlyList<CommissioningTestPackageState> Packages { get; init; } = [];
}
