/*
 * Checks how embedded help topics are found by module, view key and content id, and how chat and
 * article links are built from environment settings. Tests that touch the base URL, article URL or
 * publishing variables set them through WithVariable, which restores the earlier value.
 */
using Minovel.OS.Contracts.Assistant;

namespace Minovel.OS.Contracts.Tests.Assistant;

/// <summary>
/// Every test that sets the help variables lives here, so they never run at the same time.
/// </summary>
public class EmbeddedHelpPilotTests
{
    /// <summary>
    /// Sets one environment variable while action runs and restores its earlier value in finally,
    /// so a failing assertion cannot leak the setting into the next test. Nesting two calls sets
    /// two variables.
    /// </summary>
    private static void WithVariable(string name, string? value, Action action)
    {
        var previous = Environment.GetEnvironmentVariable(name);
        Environment.SetEnvironmentVariable(name, value);
        try { action(); }
        finally { Environment.SetEnvironmentVariable(name, previous); }
    }

    /// <summary>
    /// With the article variable cleared, the article base still resolves to the built-in docs
    /// address.
    /// </summary>
    [Fact]
    public void Resolved_topic_gives_chat_and_article_links_from_settings() =>
        WithVariable(EmbeddedHelpPilot.BaseUrlEnvironmentVariable, "https://help.example/", () =>
        WithVariable(EmbeddedHelpPilot.ArticleBaseUrlEnvironmentVariable, null, () =>
        {
            var topic = EmbeddedHelpPilot.Resolve("minovel.os", "OS.Login")!;

            // The chat link adds a fixed path plus module, view, context key and product version
            // as query parameters. Spaces and parentheses are dropped from the version, so 1.2.3
            // (beta) becomes 1.2.3beta.
            Assert.Equal(
                "https://help.example/bogi/beagyazott-sugo?module=os&view=login&contextKey=os.login&productVersion=1.2.3beta",
                EmbeddedHelpPilot.BuildChatUri(EmbeddedHelpPilot.GetConfiguredBaseUrl()!, topic, "1.2.3 (beta)").AbsoluteUri);
            Assert.Equal(
                "https://docs.example/evat/os/os-belepes/",
                EmbeddedHelpPilot.BuildArticleUri(EmbeddedHelpPilot.GetArticleBaseUrl()!, topic).AbsoluteUri);
        }));

    /// <summary>
    /// The module name matches regardless of case, while the view key OS.Login resolves and
    /// os.login does not. A content id picks a more specific topic for the same key. An unknown
    /// module finds nothing, even with a known key.
    /// </summary>
    [Theory]
    [InlineData("Minovel.OS", "OS.CompanySelection.Entry", null, "os.company-module")]
    [InlineData("Minovel.OS", "os.login", null, null)]
    [InlineData("Minovel.eVAT", "PeriodData.Entry", null, "evat.period-data")]
    [InlineData("MINOVEL.EVAT", "PeriodData.Entry", "local-period-data-nav-background-progress.v1", "evat.nav-download")]
    [InlineData("Minovel.eVAT", "Declaration.Entry", "evat.product.declaration.result-next-step.v1", "evat.submission-result")]
    [InlineData("Minovel.eVAT", "Maintenance.Entry", null, null)]
    [InlineData("Minovel.Other", "OS.Login", null, null)]
    public void Resolve_matches_module_key_and_content(string module, string key, string? contentId, string? expected) =>
        Assert.Equal(expected, EmbeddedHelpPilot.Resolve(module, key, contentId)?.ContextKey);

    /// <summary>
    /// Only an https address without user info, query or fragment is accepted. It is cut back to
    /// its root, keeping a non-default port.
    /// </summary>
    [Theory]
    [InlineData(null, null)]
    [InlineData("http://help.example/", null)]
    [InlineData("https://user@help.example/", null)]
    [InlineData("https://help.example/?a=1", null)]
    [InlineData("https://help.example/#top", null)]
    [InlineData("https://help.example/sugo/index", "https://help.example/")]
    [InlineData("https://help.example:8443", "https://help.example:8443/")]
    public void Configured_base_url_is_an_https_root_or_nothing(string? setting, string? expected) =>
        WithVariable(EmbeddedHelpPilot.BaseUrlEnvironmentVariable, setting, () =>
            Assert.Equal(expected, EmbeddedHelpPilot.GetConfiguredBaseUrl()?.AbsoluteUri));

    /// <summary>
    /// A blank setting falls back to the docs default, but an http setting gives no link at all.
    /// For an https setting, the path is replaced by /evat/.
    /// </summary>
    [Theory]
    [InlineData(null, "https://docs.example/evat/")]
    [InlineData("  ", "https://docs.example/evat/")]
    [InlineData("http://kb.example/", null)]
    [InlineData("https://kb.example/cikkek/", "https://kb.example/evat/")]
    public void Full_help_falls_back_only_when_the_article_setting_is_blank(string? setting, string? expected) =>
        WithVariable(EmbeddedHelpPilot.ArticleBaseUrlEnvironmentVariable, setting, () =>
            Assert.Equal(expected, EmbeddedHelpPilot.GetFullHelpUri()?.AbsoluteUri));

    /// <summary>
    /// Only the exact string 1 turns publishing on, with no trimming or boolean parsing.
    /// </summary>
    [Theory]
    [InlineData("1", true)]
    [InlineData(" 1", false)]
    [InlineData("true", false)]
    [InlineData(null, false)]
    public void Articles_are_published_only_for_exactly_1(string? setting, bool expected) =>
        WithVariable(EmbeddedHelpPilot.PublishedArticlesEnvironmentVariable, setting, () =>
            Assert.Equal(expected, EmbeddedHelpPilot.AreArticlesPublished));

    /// <summary>
    /// A version with nothing usable left becomes 0.0.0. A plus sign survives percent-encoded as
    /// %2B, and a 45-digit version is cut to 40 characters.
    /// </summary>
    [Theory]
    [InlineData("( )", "productVersion=0.0.0")]
    [InlineData("1.0+build.7", "productVersion=1.0%2Bbuild.7")]
    [InlineData("123456789012345678901234567890123456789012345", "productVersion=1234567890123456789012345678901234567890")]
    public void Chat_link_carries_a_cleaned_product_version(string version, string expected)
    {
        var topic = EmbeddedHelpPilot.Resolve("Minovel.eVAT", "Comparison.Analytics.Rules")!;

        Assert.EndsWith(expected, EmbeddedHelpPilot.BuildChatUri(new Uri("https://help.example/"), topic, version).AbsoluteUri);
    }
}
