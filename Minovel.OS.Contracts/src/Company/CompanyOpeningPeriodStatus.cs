/*
 * Pairs a period key with that period's metadata, carried as an unparsed JSON string.
 */
namespace Minovel.OS.Contracts.Company;

public sealed record CompanyOpeningPeriodStatus(
    string PeriodKey,
    string MetadataJson);
