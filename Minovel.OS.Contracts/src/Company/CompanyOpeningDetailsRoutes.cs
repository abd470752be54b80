/*
 * Holds the opening-details query route and a maximum batch size of 50.
 */
namespace Minovel.OS.Contracts.Company;

public static class CompanyOpeningDetailsRoutes
{
    public const string Query = "company-registry/opening-details/query";
    public const int MaximumBatchSize = 50;
}
