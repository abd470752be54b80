using Minovel.OS.Contracts.Navigation;

namespace Minovel.OS.Contracts.Tests.Navigation;

public class EvatDeepLinksTests
{
    /// <summary>
    /// A fixed GUID, so the expected link strings can embed it.
    /// </summary>
    private static readonly Guid JobId = Guid.Parse("61672f20-15a3-4192-bf16-6a79efe35e7a");

    [Fact]
    public void LateInvoicesLinkParsesBack()
    {
        // "case 1" is escaped to case%201 in the query. The route record's last member is the link
        // itself, so equality also checks that it kept the original text.
        var link = EvatDeepLinks.LateInvoices("case 1", new DateOnly(2024, 1, 1), new DateOnly(2024, 3, 31));

        Assert.Equal("/evat/late-invoices?caseId=case%201&from=2024-01-01&to=2024-03-31", link);
        Assert.True(EvatDeepLinks.TryParseLateInvoices(link, out var route));
        Assert.Equal(new EvatLateInvoiceDeepLinkRoute("case 1", new DateOnly(2024, 1, 1), new DateOnly(2024, 3, 31), link), route);
    }

    [Fact]
    public void DeclarationLinksParseBack()
    {
        // The leading space of the period is trimmed before escaping, so " 2024 Q1" becomes
        // period=2024%20Q1, and the watch-timeout anchor follows the query as a fragment.
        var watch = EvatDeepLinks.DeclarationSubmissionWatchTimeout(" 2024 Q1", JobId);
        Assert.Equal($"/evat/declarations/submission?period=2024%20Q1&submissionJobId={JobId}#watch-timeout", watch);
        Assert.True(EvatDeepLinks.TryParseDeclarationSubmission(watch, out var submission));
        Assert.Equal(("2024 Q1", JobId, "watch-timeout"), (submission!.Period, submission.SubmissionJobId!.Value, submission.AnchorId));

        // Only a period is given, yet the parsed review route carries
        // DeclarationSourceDifferencesAnchor as its anchor.
        Assert.True(EvatDeepLinks.TryParseDeclarationReview(EvatDeepLinks.DeclarationReview("p"), out var review));
        Assert.Equal(EvatDeepLinks.DeclarationSourceDifferencesAnchor, review!.AnchorId);

        // The anchor is passed as "Validation_Status" and is read back as "validation-status".
        Assert.True(EvatDeepLinks.TryParseDeclarationInspection(
            EvatDeepLinks.DeclarationInspection("p", JobId, "Validation_Status"), out var inspection));
        Assert.Equal((JobId, "validation-status"), (inspection!.SubmissionJobId!.Value, inspection.AnchorId));
    }

    [Theory]
    [InlineData("evat://late-invoices?from=2024-01-01&to=2024-01-01")]
    [InlineData("minovel-os://evat/late-invoices/")]
    [InlineData(" /EVAT/Late-Invoices ")]
    public void LateInvoicesAcceptsItsSchemes(string link)
    {
        Assert.True(EvatDeepLinks.TryParseLateInvoices(link, out _));
    }

    /// <summary>
    /// periodKey and idoszak are read as the period, jobId as the submission job id, and
    /// stageExample as StageExampleId. A jobId that is not a GUID ("zz") leaves SubmissionJobId
    /// null instead of failing the parse.
    /// </summary>
    [Fact]
    public void DeclarationAliasesAreRead()
    {
        Assert.True(EvatDeepLinks.TryParseDeclarationSubmission(
            $"evat://declaration/submit?periodKey=x&jobId={JobId}&stageExample=s#Watch_Timeout", out var route));
        Assert.Equal(("x", JobId, "s", "watch-timeout"), (route!.Period, route.SubmissionJobId!.Value, route.StageExampleId, route.AnchorId));

        Assert.True(EvatDeepLinks.TryParseDeclarationInspection("minovel-os://evat/declarations/inspection?idoszak=y&jobId=zz", out route));
        Assert.Equal("y", route!.Period);
        Assert.Null(route.SubmissionJobId);
    }

    /// <summary>
    /// Refused here: an http(s) scheme, a path without a leading slash, an extra segment, only one
    /// end of the range, a reversed range, unpadded dates, and empty values.
    /// </summary>
    [Theory]
    [InlineData("https://host/evat/late-invoices")]
    [InlineData("evat/late-invoices")]
    [InlineData("/evat/late-invoices/extra")]
    [InlineData("/evat/late-invoices?from=2024-01-01")]
    [InlineData("/evat/late-invoices?from=2024-02-01&to=2024-01-01")]
    [InlineData("/evat/late-invoices?from=2024-1-1&to=2024-01-31")]
    [InlineData("/evat/late-invoices?from=&to=")]
    public void MalformedLateInvoicesLinkDoesNotParse(string link)
    {
        Assert.False(EvatDeepLinks.TryParseLateInvoices(link, out var route));
        Assert.Null(route);
    }

    /// <summary>
    /// A review path, a path missing the declarations segment, a foreign scheme and blank input are
    /// not submission links.
    /// </summary>
    [Theory]
    [InlineData("/evat/declarations/submission/extra")]
    [InlineData("/evat/declarations/review")]
    [InlineData("/evat/submission")]
    [InlineData("https://host/evat/declarations/submission")]
    [InlineData(" ")]
    public void MalformedDeclarationSubmissionLinkDoesNotParse(string link)
    {
        Assert.False(EvatDeepLinks.TryParseDeclarationSubmission(link, out _));
    }

    /// <summary>
    /// Unlike the parsers, which return false, the builder throws ArgumentException for a half
    /// range (no end date) or a reversed one.
    /// </summary>
    [Fact]
    public void HalfOrReversedRangeIsRefused()
    {
        Assert.Throws<ArgumentException>(() => EvatDeepLinks.LateInvoices(null, new DateOnly(2024, 1, 1)));
        Assert.Throws<ArgumentException>(() => EvatDeepLinks.LateInvoices(null, new DateOnly(2024, 2, 1), new DateOnly(2024, 1, 1)));
    }
}
