/*
 * Immutable deadline row for one company and period key. It pairs a status value with its display
 * text.
 */
using System;

namespace Minovel.OS.Contracts.Declarations;

/// <summary>
/// Start, end and due dates are all nullable. The settings fields use the same defaults as the
/// company record, stage and external-submission data default to null, and ReminderAcknowledged
/// defaults to false.
/// </summary>
public sealed record DeclarationDeadlineRow(
    string CompanyId,
    string CompanyName,
    string PeriodKey,
    DateOnly? StartDate,
    DateOnly? EndDate,
    DateOnly? DueDate,
    DeclarationDeadlineStatus Status,
    string StatusText,
    bool MonitoringEnabled = true,
    bool CanManageSettings = false,
    DateTimeOffset? SettingsChangedAtUtc = null,
    string? SettingsChangedBy = null,
    DeclarationDeadlineStage? Stage = null,
    ExternalSubmissionRecord? ExternalSubmission = null,
    ExternalSubmissionScope? ExternalSubmissionScope = null,
    bool ReminderAcknowledged = false);
