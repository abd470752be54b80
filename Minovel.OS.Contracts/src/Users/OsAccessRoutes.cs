/*
 * Holds route paths for the access admin matrix and company-list groups, a single access check,
 * and the personal company query. The admin routes come as preview and commit pairs.
 */
namespace Minovel.OS.Contracts.Users;

public static class OsAccessAdminRoutes
{
    public const string Query = "user-access/matrix/query";
    public const string Preview = "user-access/matrix/preview";
    public const string Commit = "user-access/matrix/commit";
    public const string GroupPreview = "user-access/company-list-groups/preview";
    public const string GroupCommit = "user-access/company-list-groups/commit";
}

public static class OsAccessCheckRoutes
{
    public const string Check = "access/check";
}

public static class OsPersonalCompanyRoutes
{
    public const string Query = "access/companies/query";
}
