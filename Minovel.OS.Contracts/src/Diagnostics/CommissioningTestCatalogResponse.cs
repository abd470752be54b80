/*
 * Immutable catalog reply saying whether commissioning tests are enabled, under which deployment
 * profile, with each package's state.
 */
using System;
using System.Collections.Generic;

namespace Minovel.OS.Contracts.Diagnostics;

public sealed record CommissioningTestCatalogResponse
{
    public bool IsEnabled { get; init; }

    public required CommissioningDeploymentProfile DeploymentProfile { get; init; }

    /// <summary>
    /// Defaults to an empty array, so an unset package list is never null.
    /// </summary>
    public IReadOnlyList<CommissioningTestPackageState> Packages { get; init; } = Array.Empty<CommissioningTestPackageState>();
}
