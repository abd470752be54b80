/*
 * Holds one deep link split into its parts: a required target plus an optional anchor, query
 * values, dates and the source text. The parsers fill it in, and the validation check reads it.
 */
namespace Minovel.OS.Contracts.Navigation;

public sealed record OsDeepLinkRoute
{
    public required string Target { get; init; }

    public string? AssignmentId { get; init; }

    public string? RunId { get; init; }

    public string? AnchorId { get; init; }

    public string? IncidentKey { get; init; }

    public string? CompanyId { get; init; }

    public string? PeriodKey { get; init; }

    public DateOnly? StartDate { get; init; }

    public DateOnly? EndDate { get; init; }

    public string? Taxpayer8 { get; init; }

    public string? FeatureId { get; init; }

    public string? OriginalValue { get; init; }
}
