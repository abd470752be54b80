/*
 * Holds string constants for an EVAT submission operation name and its verification route.
 */
namespace Minovel.OS.Contracts.Auth;

public static class OsSensitiveOperations
{
    public const string EvatSubmission = "evat.submission.send";
}

public static class OsSensitiveOperationRoutes
{
    public const string EvatSubmissionVerification = "evat/declarations/submit-verification";
}
