/*
 * Immutable record of one company's monitoring settings. Monitoring defaults to on, settings
 * management to off, and change details to null.
 */
using System;

namespace Minovel.OS.Contracts.Declarations;

public sealed record DeclarationDeadlineCompany(
    string CompanyId,
    string CompanyName,
    bool MonitoringEnabled = true,
    bool CanManageSettings = false,
    DateTimeOffset? SettingsChangedAtUtc = null,
    string? SettingsChangedBy = null);
