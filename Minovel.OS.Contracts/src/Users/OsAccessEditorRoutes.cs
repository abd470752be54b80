/*
 * Holds slash-separated routes under user-access/ for querying and saving the submission security
 * policy, and for querying and accessing the stored rights preview.
 */
namespace Minovel.OS.Contracts.Users;

public static class OsSubmissionSecurityPolicyRoutes
{
    public const string Query = "user-access/security-policy/query";
    public const string Save = "user-access/security-policy/save";
}

public static class OsStoredRightsPreviewRoutes
{
    public const string Query = "user-access/stored-rights-preview/query";
    public const string Access = "user-access/stored-rights-preview/access";
}
