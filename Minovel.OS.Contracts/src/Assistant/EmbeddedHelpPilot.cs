/*
 * Maps a module and on-screen context to a help topic, then builds https links to the embedded
 * chat and to help articles. The link roots come from environment variables. Callers pair Resolve
 * with a root from GetConfiguredBaseUrl or GetArticleBaseUrl and pass both to BuildChatUri or
 * BuildArticleUri. A null topic or root means no link can be built. Every root passes through
 * TryGetHttpsRoot, so relative paths resolve against the host alone.
 */
using System.Linq;

namespace Minovel.OS.Contracts.Assistant;

public static class EmbeddedHelpPilot
{
    public const string BaseUrlEnvironmentVariable = "MINOVEL_BOGI_HELP_BASE_URL";
    public const string ArticleBaseUrlEnvironmentVariable = "MINOVEL_BOGI_HELP_ARTICLE_BASE_URL";
    public const string PublishedArticlesEnvironmentVariable = "MINOVEL_BOGI_HELP_ARTICLES_PUBLISHED";

    /// <summary>
    /// Only the exact string "1" counts, so "true", " 1" or an unset variable all give false.
    /// </summary>
    public static bool AreArticlesPublished =>
        string.Equals(Environment.GetEnvironmentVariable(PublishedArticlesEnvironmentVariable), "1", StringComparison.Ordinal);

    /// <summary>
    /// Module ids match ignoring case, but context keys and content ids must match exactly. In the
    /// eVAT switch, each arm with a when guard comes before the plain arm for the same key, so a
    /// matching contentId picks the narrower topic; reordering them would make the guarded arms
    /// unreachable. Unknown modules or keys give null.
    /// </summary>
    public static EmbeddedHelpTopic? Resolve(string moduleId, string localContextKey, string? contentId = null) =>
        string.Equals(moduleId, "Minovel.OS", StringComparison.OrdinalIgnoreCase)
            ? localContextKey switch
            {
                "OS.Login" => new EmbeddedHelpTopic("os", "login", "os.login", "os-belepes"),
                "OS.Home.Entry" or "OS.CompanySelection.Entry" => new EmbeddedHelpTopic(
                    "os",
                    "company-module",
                    "os.company-module",
                    "os-cegvalasztas-modulinditas"),
                "OS.CompanySettings.NavTechnicalUser" => new EmbeddedHelpTopic(
                    "os",
                    "nav-technikai-felhasznalo",
                    "os.nav-technikai-felhasznalo",
                    "os-nav-technikai-felhasznalo"),
                _ => null
            }
            : !string.Equals(moduleId, "Minovel.eVAT", StringComparison.OrdinalIgnoreCase)
                ? null
                : localContextKey switch
                {
                    "Maintenance.Entry" when contentId == "evat.product.maintenance.connections.v1" => new EmbeddedHelpTopic("evat", "connections-access", "evat.connections-access", "evat-hozzaferes-nav-kapcsolat"),
                    "PeriodData.Entry" when contentId == "evat.product.period-data.nav-progress.v1" || contentId == "local-period-data-nav-background-progress.v1" => new EmbeddedHelpTopic("evat", "nav-download", "evat.nav-download", "evat-nav-letoltes-allapota"),
                    "PeriodData.Entry" => new EmbeddedHelpTopic("evat", "period-data", "evat.period-data", "evat-idoszaki-adatok-elokeszitese"),
                    "Declaration.Entry" when contentId == "evat.product.declaration.result-next-step.v1" => new EmbeddedHelpTopic("evat", "submission-result", "evat.submission-result", "evat-benyujtas-eredmeny"),
                    "Declaration.Entry" => new EmbeddedHelpTopic("evat", "return-precheck", "evat.return-precheck", "evat-bevallas-elokeszites-eloellenorzes"),
                    "Comparison.Analytics.Rules" => new EmbeddedHelpTopic("evat", "analytics-review-rules", "evat.analytics-review-rules", "evat-indokolt-elteres-szabalyok"),
                    _ => null
                };

    /// <summary>
    /// Unlike the article root, there is no fallback here, so an unset or rejected value gives
    /// null.
    /// </summary>
    public static Uri? GetConfiguredBaseUrl() =>
        TryGetHttpsRoot(Environment.GetEnvironmentVariable(BaseUrlEnvironmentVariable));

    public static Uri? GetArticleBaseUrl()
    {
        var configured = Environment.GetEnvironmentVariable(ArticleBaseUrlEnvironmentVariable);
        return TryGetHttpsRoot(string.IsNullOrWhiteSpace(configured) ? "https://docs.example/" : configured);
    }

    public static Uri? GetFullHelpUri()
    {
        var baseUrl = GetArticleBaseUrl();
        return baseUrl is null ? null : BuildFullHelpUri(baseUrl);
    }

    /// <summary>
    /// Because roots always end in "/", this resolves to the root plus "evat/".
    /// </summary>
    public static Uri BuildFullHelpUri(Uri baseUrl) => new(baseUrl, "evat/");

    private static Uri? TryGetHttpsRoot(string? value)
    {
        if (!Uri.TryCreate(value, UriKind.Absolute, out var uri)
            || uri.Scheme != Uri.UriSchemeHttps
            || !string.IsNullOrEmpty(uri.UserInfo)
            || !string.IsNullOrEmpty(uri.Query)
            || !string.IsNullOrEmpty(uri.Fragment))
            return null;

        return new Uri(uri.GetLeftPart(UriPartial.Authority) + "/", UriKind.Absolute);
    }

    public static Uri BuildChatUri(Uri baseUrl, EmbeddedHelpTopic topic, string productVersion)
    {
        // Keeps at most the first 40 characters, then drops everything except ASCII letters,
        // digits, '.', '+' and '-', so "1.2.3 (beta)" becomes "1.2.3beta".
        var version = new string(productVersion.Take(40).Where(c => char.IsAsciiLetterOrDigit(c) || c is '.' or '+' or '-').ToArray());
        // An empty result, for example from "( )", is sent as "0.0.0" so the parameter is never
        // blank.
        if (version.Length == 0) version = "0.0.0";
        // Escaping turns '+' into %2B so it stays a literal in the query; the topic fields are
        // inserted as they stand.
        return new Uri(
            baseUrl,
            $"bogi/beagyazott-sugo?module={topic.Module}" +
            $"&view={topic.View}&contextKey={topic.ContextKey}" +
            $"&productVersion={Uri.EscapeDataString(version)}");
    }

    public static Uri BuildArticleUri(Uri baseUrl, EmbeddedHelpTopic topic) =>
        new(baseUrl, $"evat/{topic.Module}/{topic.ArticleSlug}/");
}
