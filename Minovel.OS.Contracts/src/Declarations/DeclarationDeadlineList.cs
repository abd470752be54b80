/*
 * Immutable result that bundles deadline rows with the lead-day value and the time of the check.
 * Error and the three optional trailing lists and dates default to null.
 */
using System;
using System.Collections.Generic;

namespace Minovel.OS.Contracts.Declarations;

public sealed record DeclarationDeadlineList(
    IReadOnlyList<DeclarationDeadlineRow> Rows,
    int LeadDays,
    bool CanEditLeadDays,
    DateTimeOffset? CheckedAtUtc,
    string? Error = null,
    IReadOnlyList<DeclarationDeadlineCompany>? MonitoringCompanies = null,
    DateOnly? NotificationDate = null,
    IReadOnlyList<ExternalSubmissionRecord>? ExternalSubmissions = null);
