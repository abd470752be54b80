/*
 * Immutable records carrying declaration-deadline settings, per-company enablement and reminder
 * acknowledgements; they hold data only and compare by value.
 */
using System;

namespace Minovel.OS.Contracts.Declarations;

public sealed record DeclarationDeadlineOfficeSettings(
    int LeadDays,
    bool WindowsNotificationsEnabled,
    bool CanEditSettings);

public sealed record DeclarationDeadlineSettingsRequest(
    int LeadDays,
    bool WindowsNotificationsEnabled);

public sealed record DeclarationDeadlineCompanySettings(
    string CompanyId,
    bool Enabled);

public sealed record DeclarationDeadlineLeadDaysRequest(int LeadDays);

/// <summary>
/// Has no members, so any two instances compare equal.
/// </summary>
public sealed record DeclarationDeadlineQuery;

/// <summary>
/// Names one reminder by company and a start and end date.
/// </summary>
public sealed record DeclarationDeadlineReminderAcknowledgementRequest(
    string CompanyId,
    DateOnly StartDate,
    DateOnly EndDate);
