namespace Minovel.OS.Contracts.Declarations;

/// <summary>
/// Identifies the declaration an external submission mark applies to.
/// </summary>
public sealed record ExternalSubmissionScope(
    string CompanyId,
    string CompanyName,
    string Taxpayer8,
    DateOnly StartDate,
    DateOnly EndDate,
    string PeriodKey,
    string Frequency,
    string FormId,
    string Environment = "Production",
    string DeclarationType = "VAT65",
    string DeclarationKind = "BASE");

/// <summary>
/// Immutable event in a declaration's authoritative submission history.
/// </summary>
public sealed record ExternalSubmissionEvent(
    long Revision,
    string Action,
    DateTimeOffset RecordedAtUtc,
    string RecordedBy,
    string? Channel = null,
    DateOnly? SubmissionDate = null,
    string? Reference = null,
    string? Note = null,
    string? RevokeReason = null);

/// <summary>
/// Current effective submission mark and, when requested, its append-only history.
/// The record is deliberately host-agnostic so every eVAT UI can consume the same contract.
/// </summary>
public sealed record ExternalSubmissionRecord(
    ExternalSubmissionScope Scope,
    long Revision,
    bool IsActive,
    string? Channel,
    DateOnly? SubmissionDate,
    string? Reference,
    string? Note,
    DateTimeOffset? ChangedAtUtc,
    string? ChangedBy,
    bool CanManage,
    IReadOnlyList<ExternalSubmissionEvent>? History = null,
    Guid? EventId = null,
    Guid? MarkedEventId = null);
