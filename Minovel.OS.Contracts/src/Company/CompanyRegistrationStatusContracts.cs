/*
 * Holds the registration status query route and the local maintenance states, where Unavailable is
 * zero and so the default.
 */
namespace Minovel.OS.Contracts.Company;

public static class CompanyRegistrationStatusRoutes
{
    public const string Query = "registration/status/query";
}

public enum LocalMaintenanceState
{
    Unavailable = 0,
    MissingRegistration,
    MissingFile,
    InvalidFile,
    IdentifierMismatch,
    MissingDate,
    Current,
    Expired
}
