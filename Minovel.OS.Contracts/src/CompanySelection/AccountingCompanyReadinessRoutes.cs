/*
 * Holds the dotted route name used to check whether an accounting company is ready.
 */
namespace Minovel.OS.Contracts.CompanySelection;

public static class AccountingCompanyReadinessRoutes
{
    public const string Check = "os.accounting-company.readiness";
}
