/*
 * Holds the dotted route name for refreshing a company core profile from its current source.
 */
namespace Minovel.OS.Contracts.CompanySelection;

public static class CompanyCoreProfileCurrentSourceRefreshRoutes
{
    public const string Refresh = "os.company-core-profile.current-source-refresh";
}
