/*
 * Describes how to pick news items out of a page as an immutable record of selector and attribute
 * strings, which a NewsSource carries in its optional ParserProfile. Only ProfileId must be set.
 */
namespace Minovel.OS.Contracts.Scheduler;

public sealed record NewsParserProfile
{
    public required string ProfileId
    {
        get;
        init;
    }

    public string DisplayName
    {
        get;
        init;
    } = string.Empty;

    public string ItemSelector
    {
        get;
        init;
    } = string.Empty;

    public string TitleSelector
    {
        get;
        // Title and link selectors default to "." and the link attribute to "href". The date,
        // summary and language fields stay empty unless set.
        init;
    } = ".";

    public string LinkSelector
    {
        get;
        init;
    } = ".";

    public string LinkAttribute
    {
        get;
        init;
    } = "href";

    public string PublishedDateSelector
    {
        get;
        init;
    } = string.Empty;

    public string PublishedDateAttribute
    {
        get;
        init;
    } = string.Empty;

    public string SummarySelector
    {
        get;
        init;
    } = string.Empty;

    public string SummaryAttribute
    {
        get;
        init;
    } = string.Empty;

    public string Language
    {
        get;
        init;
    } = string.Empty;
}
