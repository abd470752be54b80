/*
 * Records describing one commissioning test run and a package's current state. A package state
 * pairs a package descriptor with an optional last run. Each run carries its identity, package,
 * milestone, status, profile, timing, trigger and requester as required values, plus optional
 * artifact and declaration evidence and a list of check results.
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

    /// <summary>
    /// Null when the run names no result artifact.
    /// </summary>
    public string? ResultArtifactName { get; init; }

    /// <summary>
    /// Optional, so readers must handle runs that carry no declaration evidence.
    /// </summary>
    public CommissioningDeclarationEvidence? DeclarationEvidence { get; init; }

    /// <summary>
    /// Defaults to an empty array, so a run without checks still exposes a non-null list.
    /// </summary>
    public IReadOnlyList<CommissioningTestCheckResult> Checks { get; init; } = Array.Empty<CommissioningTestCheckResult>();
}

public sealed record CommissioningTestPackageState
{
    public required CommissioningTestPackageDescriptor Package { get; init; }

    /// <summary>
    /// Null when no run is attached, so callers must handle packages that have no run snapshot.
    /// </summary>
    public CommissioningTestRunSnapshot? LastRun { get; init; }
}
