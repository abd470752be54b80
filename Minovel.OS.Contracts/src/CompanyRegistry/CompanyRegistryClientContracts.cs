/*
 * Holds constants for company registry clients: a company identity version and its header name,
 * plus route strings for the client company list and for EVAT membership.
 */
namespace Minovel.OS.Contracts.CompanyRegistry;

public static class CompanyIdentityCompatibility
{
    /// <summary>
    /// Keep CurrentVersionText in step with this number, since the two are separate literals that
    /// nothing ties together.
    /// </summary>
    public const int CurrentVersion = 2;
    public const string CurrentVersionText = "2";
    public const string HeaderName = "X-Minovel-Company-Identity-Version";
}

public static class ClientCompanyListRoutes
{
    public const string Policy = "company-list-client/policy";
    public const string Snapshot = "company-list-client/snapshot";
    public const string Diagnostics = "company-list-client/diagnostics";
}

public static class CompanyEvatMembershipRoutes
{
    public const string Query = "company-registry/evat-membership/query";
    public const string EnsureMissingImported = "company-registry/evat-membership/ensure-missing-imported";
    public const string SetActive = "company-registry/evat-membership/set-active";
}
