namespace Minovel.OS.Contracts.Assistant;

/// <summary>
/// Embedded help topic resolved for a module/view context pair.
/// </summary>
public sealed record EmbeddedHelpTopic(
    string Module,
    string View,
    string ContextKey,
    string ArticleSlug);
