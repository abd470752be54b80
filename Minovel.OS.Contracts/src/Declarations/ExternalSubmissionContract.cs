/*
 * Defines slash-separated routes to query, mark and revoke external submissions, plus the channel
 * codes a submission can carry: ANYK, EVAT_WEB and OTHER_EXTERNAL.
 */
namespace Minovel.OS.Contracts.Declarations;

public static class ExternalSubmissionContract
{
    public const string QueryRoute = "declaration-deadlines/external-submissions/query";
    public const string MarkRoute = "declaration-deadlines/external-submissions/mark";
    public const string RevokeRoute = "declaration-deadlines/external-submissions/revoke";
    public const string AnykChannel = "ANYK";
    public const string EvatWebChannel = "EVAT_WEB";
    public const string OtherChannel = "OTHER_EXTERNAL";
}
