/*
 * Init-only records hold one company's module entitlement, with its origin, evidence state,
 * optional validity timestamps and function list, plus a separate record whose one flag defaults
 * to false.
 */
using System;
using System.Collections.Generic;

namespace Minovel.OS.Contracts.Users;

/// <summary>
/// Effective OS-authoritative product/module access for one company.
/// </summary>
public sealed record CompanyModuleEntitlement
{
    public Guid CompanyId { get; init; }
    public string SourceApp { get; init; } = string.Empty;
    public string ModuleCode { get; init; } = string.Empty;
    public RegistrationOrigin Origin { get; init; } = RegistrationOrigin.None;
    public RegistrationEvidenceState State { get; init; } = RegistrationEvidenceState.None;
    /// <summary>
    /// These timestamps are nullable with no default, so each stays null unless set at
    /// initialization.
    /// </summary>
    public DateTimeOffset? EvidenceValidUntilUtc { get; init; }
    public DateTimeOffset? UseValidFromUtc { get; init; }
    public DateTimeOffset? UseValidUntilUtc { get; init; }
    public DateTimeOffset? UpdatesValidUntilUtc { get; init; }
    /// <summary>
    /// Starts as an empty collection, so callers can enumerate it without a null check.
    /// </summary>
    public IReadOnlyCollection<string> Functions { get; init; } = [];
}

/// <summary>
/// OS-authoritative product availability flags.
/// </summary>
public sealed record OsEvatFeatureAvailability(bool ExcelAnalyticsImportEnabled = false);
