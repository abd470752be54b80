namespace Minovel.OS.Contracts.Scheduler;

/// <summary>
/// Egy parancsikon-csokorhoz rendelt híroldal-beolvasási forrás definíciója.
/// </summary>
public sealed record NewsSource
{
    public required string SourceId
    {
        get;
        init;
    }

    public required string Name
    {
        get;
        init;
    }

    public required string BaseUrl
    {
        get;
        init;
    }

    public NewsSourceType SourceType
    {
        get;
        init;
    }

    /// <summary>
    /// A hírolvasó <c>Channels</c> táblájának <c>Name</c> értéke, ahova a hírek kerülnek.
    /// </summary>
    public string Channel
    {
        get;
        init;
    } = "Hírek";

    public bool IsActive
    {
        get;
        init;
    } = true;

    public int DisplayOrder
    {
        get;
        init;
    }

    /// <summary>
    /// Beolvasási ütemezés: <c>"interval:01:00:00"</c> (óránként) vagy
    /// <c>"daily:08:00"</c> (a helyi idő szerinti napi ismétlődés).
    /// Üres érték esetén a forrás csak manuálisan / parancssorból fut.
    /// </summary>
    public string ScheduleDefinition
    {
        get;
        init;
    } = "interval:01:00:00";

    public int TimeoutSeconds
    {
        get;
        init;
    } = 20;

    /// <summary>
    /// Default of one retry, with a 20 second timeout per attempt.
    /// </summary>
    public int RetryCount
    {
        get;
        init;
    } = 1;

    /// <summary>
    /// At most 25 items are kept per read by default.
    /// </summary>
    public int MaxItemCount
    {
        get;
        init;
    } = 25;

    public NewsDedupStrategy DedupStrategy
    {
        get;
        init;
    }

    public string[] DefaultTags
    {
        get;
        init;
    } = [];

    /// <summary>
    /// A source may belong to several bundles; this must agree with each bundle's SourceIds.
    /// </summary>
    public string[] BundleIds
    {
        get;
        init;
    } = [];

    public string DefaultLanguage
    {
        get;
        init;
    } = string.Empty;

    public NewsImportance DefaultImportance
    {
        get;
        init;
    }

    /// <summary>
    /// Null means no parser profile is attached to this source.
    /// </summary>
    public NewsParserProfile? ParserProfile
    {
        get;
        init;
    }

    /// <summary>
    /// Both timestamps default to the moment of construction, in UTC.
    /// </summary>
    public DateTimeOffset CreatedAtUtc
    {
        get;
        init;
    } = DateTimeOffset.UtcNow;

    public DateTimeOffset UpdatedAtUtc
    {
        get;
        init;
    } = DateTimeOffset.UtcNow;
}
