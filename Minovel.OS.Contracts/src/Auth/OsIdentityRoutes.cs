/*
 * Holds the relative route strings of the identity endpoints and says which of them count as
 * client routes.
 */
namespace Minovel.OS.Contracts.Auth;

public static class OsIdentityRoutes
{
    public const string Login = "identity/login";
    public const string Refresh = "identity/refresh";
    public const string Resume = "identity/resume";
    public const string Me = "identity/me";
    public const string Logout = "identity/logout";
    public const string SetPassword = "identity/admin/password";
    public const string FirstOwnerStatus = "identity/first-owner/status";
    public const string CreateFirstOwner = "identity/first-owner/create";
    public const string OwnSecurity = "identity/self/security";
    public const string ChangeOwnPassword = "identity/self/password";

    /// <summary>
    /// Uses exact, case-sensitive string equality against the constants; every route except
    /// SetPassword returns true, and "identity/admin/password", an unknown path or a differently
    /// cased path returns false.
    /// </summary>
    public static bool IsClientRoute(string route)
    {
        return route is Login
            or Refresh
            or Resume
            or Logout
            or Me
            or FirstOwnerStatus
            or CreateFirstOwner
            or OwnSecurity
            or ChangeOwnPassword;
    }
}
