/*
 * Positional records hold a query keyed by company id and the current installation's description
 * as a restore target.
 */
using System;

namespace Minovel.OS.Contracts.Diagnostics;

public sealed record CurrentInstallationRestoreTargetQuery(string CompanyId);

/// <summary>
/// Only PreviousSqlServerName is declared nullable.
/// </summary>
public sealed record CurrentInstallationRestoreTarget(
    string CompanyId,
    string CompanyName,
    string? PreviousSqlServerName,
    string SqlServerName,
    string SqlInstanceIdentity,
    string OsDatabaseName,
    int OsDatabaseId,
    DateTime OsDatabaseCreatedAt,
    string EnvironmentId,
    string Fingerprint);
