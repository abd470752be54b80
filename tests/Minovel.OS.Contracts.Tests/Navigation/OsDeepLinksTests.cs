using Minovel.OS.Contracts.Navigation;

namespace Minovel.OS.Contracts.Tests.Navigation;

public class OsDeepLinksTests
{
    /// <summary>
    /// The external submission mark link as the builder writes it. "c 1+2" is escaped as c%201%2B2,
    /// so the plus sign survives instead of turning into a space. The mutation theory below edits
    /// this string.
    /// </summary>
    private const string MarkLink =
        "minovel-os://declaration-deadlines?companyId=c%201%2B2&period=2024Q1&startDate=2024-01-01&endDate=2024-03-31&taxpayer8=12345678#external-submission-mark";

    [Fact]
    public void ExternalSubmissionMarkLinkParsesBack()
    {
        // The arguments are company id, period key, start date, end date and taxpayer8, and the
        // output must equal MarkLink character for character.
        var link = OsDeepLinks.ExternalSubmissionMark(
            "c 1+2", "2024Q1", new DateOnly(2024, 1, 1), new DateOnly(2024, 3, 31), "12345678");

        Assert.Equal(MarkLink, link);
        Assert.True(OsDeepLinks.TryParseDeclarationDeadlines(link, out var route));
        Assert.True(OsDeepLinks.IsExternalSubmissionMarkTarget(route!));
        Assert.Equal(("c 1+2", "2024Q1", "12345678"), (route!.CompanyId, route.PeriodKey, route.Taxpayer8));
        Assert.Equal(new DateOnly(2024, 3, 31), route.EndDate);
    }

    [Fact]
    public void BuiltLinksParseBackToTheirTargets()
    {
        // Dots, underscores and hyphens are allowed in a feature id.
        Assert.True(OsDeepLinks.TryParseUsageGuidance(OsDeepLinks.UsageGuidance("tax.return_v-2"), out var usage));
        Assert.Equal("tax.return_v-2", usage!.FeatureId);

        Assert.True(OsDeepLinks.TryParseSystemSupport(OsDeepLinks.SystemSupport(), out var support));
        Assert.Equal(OsDeepLinks.SystemSupportAnchor, support!.AnchorId);

        // The program updates link parses to the target "software-updates".
        Assert.True(OsDeepLinks.TryParseProgramUpdates(OsDeepLinks.ProgramUpdates(), out var updates));
        Assert.Equal("software-updates", updates!.Target);

        // The anchor "Report_List" is normalized to "report-list".
        Assert.True(OsDeepLinks.TryParseDeclarationDeadlines(OsDeepLinks.DeclarationDeadlines("c1", "2024-01", "Report_List"), out var deadlines));
        Assert.Equal(("c1", "2024-01", "report-list"), (deadlines!.CompanyId, deadlines.PeriodKey, deadlines.AnchorId));

        // "&" in the run id is escaped, so it does not split the query. The route gets
        // AssignmentListAnchor without one being passed.
        Assert.True(OsDeepLinks.TryParseAccountantAssistant(OsDeepLinks.AccountantAssistantWorkCenter("a 1", "r&2"), out var assistant));
        Assert.Equal(("a 1", "r&2", OsDeepLinks.AssignmentListAnchor), (assistant!.AssignmentId, assistant.RunId, assistant.AnchorId));

        // The incident key is trimmed from " k/1 " to "k/1", and its slash survives the round
        // trip.
        Assert.True(OsDeepLinks.TryParseNotifications(OsDeepLinks.NotificationsIncident(" k/1 "), out var incident));
        Assert.Equal(("k/1", OsDeepLinks.IncidentDetailsAnchor), (incident!.IncidentKey, incident.AnchorId));
    }

    /// <summary>
    /// Rejected forms: an empty query, an empty feature id, any extra query key, an escaped space
    /// inside the id, a path segment, a fragment, user info before the host, and a different
    /// scheme.
    /// </summary>
    [Theory]
    [InlineData("minovel-os://usage-guidance?")]
    [InlineData("minovel-os://usage-guidance?featureId=")]
    [InlineData("minovel-os://usage-guidance?featureId=a&x=1")]
    [InlineData("minovel-os://usage-guidance?featureId=a%20b")]
    [InlineData("minovel-os://usage-guidance/x")]
    [InlineData("minovel-os://usage-guidance#x")]
    [InlineData("minovel-os://user@usage-guidance")]
    [InlineData("https://usage-guidance")]
    public void MalformedUsageGuidanceLinkDoesNotParse(string link)
    {
        Assert.False(OsDeepLinks.TryParseUsageGuidance(link, out var route));
        Assert.Null(route);
    }

    /// <summary>
    /// The system support link must have the system-support fragment and no query, and only on the
    /// diagnostics path.
    /// </summary>
    [Theory]
    [InlineData("minovel-os://settings/diagnostics?x=1#system-support")]
    [InlineData("minovel-os://settings/diagnostics#other")]
    [InlineData("minovel-os://settings/software-updates#system-support")]
    public void SystemSupportNeedsItsAnchorAndNoQuery(string link)
    {
        Assert.False(OsDeepLinks.TryParseSystemSupport(link, out _));
    }

    /// <summary>
    /// InlineData lists the replacement first and the text it replaces second. With
    /// startDate=2024-01-01, both endDate=2025-01-31 and endDate=2023-12-31 are refused. A port, an
    /// extra key, an extra path segment, a non-digit taxpayer8 and a company id starting with a
    /// space are refused as well.
    /// </summary>
    [Theory]
    [InlineData("&extra=1#", "#")]
    [InlineData("deadlines:8080?", "deadlines?")]
    [InlineData("endDate=2025-01-31", "endDate=2024-03-31")]
    [InlineData("endDate=2023-12-31", "endDate=2024-03-31")]
    [InlineData("startDate=2024-1-1", "startDate=2024-01-01")]
    [InlineData("taxpayer8=1234567A", "taxpayer8=12345678")]
    [InlineData("companyId=%20c", "companyId=c%201%2B2")]
    [InlineData("declaration-deadlines/x?", "declaration-deadlines?")]
    public void MalformedExternalSubmissionMarkDoesNotParse(string replacement, string original)
    {
        // string.Replace changes every occurrence. Each original text appears once in MarkLink, so
        // exactly one part differs.
        var link = MarkLink.Replace(original, replacement);

        Assert.False(OsDeepLinks.TryParseDeclarationDeadlines(link, out var route));
        Assert.Null(route);
    }

    [Fact]
    public void BuildersRefuseInvalidInput()
    {
        // The builders throw for a feature id containing a space, for the range 2024-12-01 to
        // 2025-01-31, and for a blank incident key.
        Assert.Throws<ArgumentException>(() => OsDeepLinks.UsageGuidance("bad id"));
        Assert.Throws<ArgumentException>(() => OsDeepLinks.ExternalSubmissionMark(
            "c", "p", new DateOnly(2024, 12, 1), new DateOnly(2025, 1, 31), "12345678"));
        Assert.Throws<ArgumentException>(() => OsDeepLinks.NotificationsIncident(" "));
    }
}
