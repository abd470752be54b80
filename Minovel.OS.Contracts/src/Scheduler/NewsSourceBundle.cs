/*
 * Groups news sources under a required BundleId and Name. SourceIds lists the member sources, and
 * each NewsSource lists its own BundleIds, so both sides record membership.
 */
namespace Minovel.OS.Contracts.Scheduler;

public sealed record NewsSourceBundle
{
    public required string BundleId
    {
        get;
        init;
    }

    public required string Name
    {
        get;
        init;
    }

    public string Description
    {
        get;
        init;
    } = string.Empty;

    public string Channel
    {
        get;
        init;
    } = "Hírek";

    public string[] Tags
    {
        get;
        init;
    } = [];

    public string[] SourceIds
    {
        get;
        init;
    } = [];
}
