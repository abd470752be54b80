/*
 * Builds route strings for the evat screens and parses incoming route strings back into typed
 * records. Builders put together a path constant, a trimmed and escaped query list and an optional
 * normalized fragment through BuildPeriodRoute, BuildDeclarationRoute, AddQueryValue and
 * AppendAnchor. Parsers first call TryResolveEvatRoute, which turns a path-only value or one of
 * two custom-scheme forms into a normalized path, a raw query and a raw fragment. They then match
 * the path and read values with ReadQueryValue. The class keeps no state, and the parsers return
 * false on unrecognized input rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Minovel.OS.Contracts.Navigation;

public static class EvatDeepLinks
{
    /// <summary>
    /// Path constants are the canonical forms that the builders emit and that the parsers compare
    /// against, with case ignored. Anchor constants are passed through NormalizeAnchor when
    /// appended.
    /// </summary>
    public const string LateInvoicesPath = "/evat/late-invoices";
    public const string PeriodDataPath = "/evat/period-data";
    public const string AccountantAssistantPath = "/evat/accountant-assistant";
    public const string AccountantAssistantOffersAnchor = "offers";
    public const string AccountantAssistantAssignmentsAnchor = "assignments";
    public const string AccountantAssistantReportsAnchor = "reports";
    public const string AccountantAssistantLocalInformationAnchor = "local-information";

    public const string DeclarationStartPath = "/evat/declarations/start";
    public const string DeclarationReviewPath = "/evat/declarations/review";
    public const string DeclarationInspectionPath = "/evat/declarations/inspection";
    public const string DeclarationSubmissionPath = "/evat/declarations/submission";
    public const string SubmissionWatchTimeoutAnchor = "watch-timeout";
    public const string DeclarationValidationStatusAnchor = "validation-status";
    public const string DeclarationSourceDifferencesAnchor = "source-differences";

    public const string MaintenanceConnectionsPath = "/evat/maintenance/connections";
    public const string MaintenanceAccountingSourcesPath = "/evat/maintenance/accounting-sources";
    public const string BackgroundJobsPath = "/evat/background-jobs";
    public const string BackgroundJobRunListAnchor = "run-list";

    public static string LateInvoices(
        string? caseId = null,
        DateOnly? from = null,
        DateOnly? to = null)
    {
        // The range must be both-or-neither and not reversed. A from without a to, or a to without
        // a from, throws. So does a to earlier than from. Equal dates are allowed. The
        // null-forgiving access is reached only when both values are set.
        if (from.HasValue != to.HasValue ||
            (from.HasValue && to!.Value < from.Value))
        {
            throw new ArgumentException("A teljes bevallási időszakot kell megadni.");
        }

        // Blank parameters add nothing, so the query keeps only the given values in the fixed
        // order caseId, from, to. For example, LateInvoices(" C 1 ") yields
        // "/evat/late-invoices?caseId=C%201".
        var query = new List<string>();
        AddQueryValue(query, "caseId", caseId);
        AddQueryValue(
            query,
            "from",
            from?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
        AddQueryValue(
            query,
            "to",
            to?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));

        return query.Count == 0
            ? LateInvoicesPath
            : $"{LateInvoicesPath}?{string.Join("&", query)}";
    }

    /// <summary>
    /// The reverse of LateInvoices, and it never throws. Blank input, an unresolvable value or any
    /// other path gives false with a null route.
    /// </summary>
    public static bool TryParseLateInvoices(
        string? value,
        out EvatLateInvoiceDeepLinkRoute? route)
    {
        route = null;

        if (string.IsNullOrWhiteSpace(value) ||
            !TryResolveEvatRoute(
                value.Trim(),
                out var path,
                out var query,
                out _) ||
            !string.Equals(
                NormalizePath(path),
                LateInvoicesPath,
                StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }

        var fromValue = ReadQueryValue(query, "from");
        var toValue = ReadQueryValue(query, "to");
        DateOnly? from = null;
        DateOnly? to = null;

        // Both dates must parse if either key is present. A lone "from" reaches TryParseExact with
        // a null "to", which fails, so the whole link is rejected instead of half a range being
        // kept.
        if (fromValue is not null || toValue is not null)
        {
            if (!DateOnly.TryParseExact(
                    fromValue,
                    "yyyy-MM-dd",
                    CultureInfo.InvariantCulture,
                    DateTimeStyles.None,
                    out var parsedFrom) ||
                !DateOnly.TryParseExact(
                    toValue,
                    "yyyy-MM-dd",
                    CultureInfo.InvariantCulture,
                    DateTimeStyles.None,
                    out var parsedTo) ||
                parsedTo < parsedFrom)
            {
                return false;
            }

            from = parsedFrom;
            to = parsedTo;
        }

        // caseId is not checked, and a missing caseId key gives null. OriginalValue keeps the
        // trimmed input, not a rebuilt route.
        route = new EvatLateInvoiceDeepLinkRoute(
            ReadQueryValue(query, "caseId"),
            from,
            to,
            value.Trim());
        return true;
    }

    public static string PeriodData(string? period = null) =>
        BuildPeriodRoute(PeriodDataPath, period);

    /// <summary>
    /// The default opens the assignments section. Passing null or a blank string explicitly gives
    /// the bare path with no fragment.
    /// </summary>
    public static string AccountantAssistant(
        string? anchor = AccountantAssistantAssignmentsAnchor) =>
        AppendAnchor(AccountantAssistantPath, anchor);

    public static string DeclarationStart(string? period = null) =>
        BuildPeriodRoute(DeclarationStartPath, period);

    /// <summary>
    /// Defaults to the source-differences anchor. An explicit null drops the fragment.
    /// </summary>
    public static string DeclarationReview(
        string? period = null,
        string? anchor = DeclarationSourceDifferencesAnchor) =>
        BuildDeclarationRoute(
            DeclarationReviewPath,
            period,
            null,
            anchor);

    public static string DeclarationInspection(
        string? period = null,
        Guid? submissionJobId = null,
        string? anchor = null) =>
        BuildDeclarationRoute(
            DeclarationInspectionPath,
            period,
            submissionJobId,
            anchor);

    public static string DeclarationSubmission(
        string? period = null,
        string? anchor = null) =>
        BuildDeclarationRoute(
            DeclarationSubmissionPath,
            period,
            null,
            anchor);

    /// <summary>
    /// Used to bring the user back to an in-flight submission job. Period and job id go in the
    /// query, and the timeout anchor goes in the fragment.
    /// </summary>
    public static string DeclarationSubmissionWatchTimeout(
        string period,
        Guid submissionJobId) =>
        BuildDeclarationRoute(
            DeclarationSubmissionPath,
            period,
            submissionJobId,
            SubmissionWatchTimeoutAnchor);

    /// <summary>
    /// Same route as the watch-timeout link but without a fragment. Callers can tell the two apart
    /// by whether AnchorId is null after parsing.
    /// </summary>
    public static string DeclarationSubmissionResult(
        string period,
        Guid submissionJobId) =>
        BuildDeclarationRoute(
            DeclarationSubmissionPath,
            period,
            submissionJobId,
            null);

    public static bool TryParseDeclarationInspection(
        string? value,
        out EvatDeclarationSubmissionDeepLinkRoute? route) =>
        TryParseDeclarationRoute(
            value,
            DeclarationInspectionPath,
            out route);

    public static bool TryParseDeclarationReview(
        string? value,
        out EvatDeclarationSubmissionDeepLinkRoute? route) =>
        TryParseDeclarationRoute(
            value,
            DeclarationReviewPath,
            out route);

    public static bool TryParseDeclarationSubmission(
        string? value,
        out EvatDeclarationSubmissionDeepLinkRoute? route) =>
        TryParseDeclarationRoute(
            value,
            DeclarationSubmissionPath,
            out route);

    /// <summary>
    /// Shared by the three declaration parsers. Only expectedPath differs between them, and
    /// IsDeclarationPath uses it to decide which path aliases are accepted.
    /// </summary>
    private static bool TryParseDeclarationRoute(
        string? value,
        string expectedPath,
        out EvatDeclarationSubmissionDeepLinkRoute? route)
    {
        route = null;

        if (string.IsNullOrWhiteSpace(value) ||
            !TryResolveEvatRoute(
                value.Trim(),
                out var path,
                out var query,
                out var fragment) ||
            !IsDeclarationPath(path, expectedPath))
        {
            return false;
        }

        // "submissionJobId" and "jobId" are read as aliases. Whichever appears first in the query
        // string wins.
        var submissionJobValue = ReadQueryValue(
            query,
            "submissionJobId",
            "jobId");

        // Only the path decides success. A job id that is not a valid Guid, or a missing period,
        // still gives true with those properties left null.
        route = new EvatDeclarationSubmissionDeepLinkRoute
        {
            Period = ReadQueryValue(query, "period", "periodKey", "idoszak"),
            StageExampleId = ReadQueryValue(query, "stageExample"),
            SubmissionJobId = Guid.TryParse(submissionJobValue, out var submissionJobId)
                ? submissionJobId
                : null,
            AnchorId = string.IsNullOrWhiteSpace(fragment)
                ? null
                : NormalizeParsedAnchor(fragment),
            OriginalValue = value.Trim()
        };
        return true;
    }

    public static string MaintenanceConnections() =>
        MaintenanceConnectionsPath;

    public static string MaintenanceAccountingSources() =>
        MaintenanceAccountingSourcesPath;

    /// <summary>
    /// The D format writes the id as hyphenated hex, so the query value needs no escaping.
    /// </summary>
    public static string BackgroundJob(
        Guid runId,
        string? anchor = null) =>
        AppendAnchor($"{BackgroundJobsPath}?runId={runId:D}", anchor);

    /// <summary>
    /// The period is trimmed before escaping, so " P 1 " becomes "?period=P%201". A null or
    /// whitespace period leaves the path unchanged.
    /// </summary>
    private static string BuildPeriodRoute(string path, string? period) =>
        string.IsNullOrWhiteSpace(period)
            ? path
            : $"{path}?period={Uri.EscapeDataString(period.Trim())}";

    private static string BuildDeclarationRoute(
        string path,
        string? period,
        Guid? submissionJobId,
        string? anchor)
    {
        var query = new List<string>();
        AddQueryValue(query, "period", period);
        // The Guid is added directly, not through AddQueryValue, because its D form is never blank
        // and needs no escaping.
        if (submissionJobId.HasValue)
        {
            query.Add($"submissionJobId={submissionJobId.Value:D}");
        }

        var route = query.Count == 0
            ? path
            : $"{path}?{string.Join("&", query)}";
        return AppendAnchor(route, anchor);
    }

    /// <summary>
    /// Lets every builder take an optional anchor. A blank anchor means no '#' at all, which avoids
    /// a trailing empty fragment.
    /// </summary>
    private static string AppendAnchor(string path, string? anchor) =>
        string.IsNullOrWhiteSpace(anchor)
            ? path
            : $"{path}#{NormalizeAnchor(anchor)}";

    private static void AddQueryValue(
        ICollection<string> query,
        string key,
        string? value)
    {
        if (!string.IsNullOrWhiteSpace(value))
        {
            // Trimming happens before escaping, so surrounding spaces never reach the query. Inner
            // spaces become %20.
            query.Add($"{key}={Uri.EscapeDataString(value.Trim())}");
        }
    }

    /// <summary>
    /// Accepts three input shapes and reports them through one normalized path plus the raw query
    /// and fragment. All out values are empty when it returns false.
    /// </summary>
    private static bool TryResolveEvatRoute(
        string value,
        out string path,
        out string query,
        out string fragment)
    {
        path = string.Empty;
        query = string.Empty;
        fragment = string.Empty;

        // A path-only value is made absolute so Uri can split it. Only the path, query and
        // fragment are read afterward, so the host in the built string does not affect the result.
        if (value.StartsWith("/", StringComparison.Ordinal))
        {
            if (!Uri.TryCreate(
                    $"https://local.invalid{value}",
                    UriKind.Absolute,
                    out var relativeUri))
            {
                return false;
            }

            path = NormalizePath(relativeUri.AbsolutePath);
            query = relativeUri.Query;
            fragment = relativeUri.Fragment;
            return true;
        }

        if (!Uri.TryCreate(value, UriKind.Absolute, out var uri))
        {
            return false;
        }

        if (string.Equals(
                uri.Scheme,
                "evat",
                StringComparison.OrdinalIgnoreCase))
        {
            path = NormalizePath(
                "/evat/" + uri.Host + "/" + uri.AbsolutePath.TrimStart('/'));
            query = uri.Query;
            fragment = uri.Fragment;
            return true;
        }

        // With the other accepted scheme, the host must be "evat" and the path follows it. So a
        // host of evat with path "/late-invoices" resolves to "/evat/late-invoices".
        if (string.Equals(
                uri.Scheme,
                "minovel-os",
                StringComparison.OrdinalIgnoreCase) &&
            string.Equals(
                uri.Host,
                "evat",
                StringComparison.OrdinalIgnoreCase))
        {
            path = NormalizePath("/evat/" + uri.AbsolutePath.TrimStart('/'));
            query = uri.Query;
            fragment = uri.Fragment;
            return true;
        }

        return false;
    }

    /// <summary>
    /// An exact match with the canonical path is tried first. Otherwise a three-segment path is
    /// accepted when the second segment is "declarations" or "declaration". The last segment must
    /// then fit the expected path: "submission" or "submit" for submission, "review" for review,
    /// and "inspection" for inspection. Any other expectedPath gives false.
    /// </summary>
    private static bool IsDeclarationPath(string path, string expectedPath)
    {
        if (string.Equals(
                NormalizePath(path),
                NormalizePath(expectedPath),
                StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }

        var segments = path.Trim('/').Split(
            '/',
            StringSplitOptions.RemoveEmptyEntries |
            StringSplitOptions.TrimEntries);
        if (segments.Length != 3 ||
            !string.Equals(
                segments[0],
                "evat",
                StringComparison.OrdinalIgnoreCase) ||
            !IsAnySegment(segments[1], "declarations", "declaration"))
        {
            return false;
        }

        return string.Equals(
                   expectedPath,
                   DeclarationSubmissionPath,
                   StringComparison.OrdinalIgnoreCase)
            ? IsAnySegment(segments[2], "submission", "submit")
            : string.Equals(
                  expectedPath,
                  DeclarationReviewPath,
                  StringComparison.OrdinalIgnoreCase)
                ? IsAnySegment(segments[2], "review")
                : string.Equals(
                      expectedPath,
                      DeclarationInspectionPath,
                      StringComparison.OrdinalIgnoreCase) &&
                  IsAnySegment(segments[2], "inspection");
    }

    private static bool IsAnySegment(
        string value,
        params string[] expectedValues) =>
        expectedValues.Any(
            expected => string.Equals(
                value,
                expected,
                StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// Makes comparisons independent of surrounding slashes and spaces. For example, "
    /// /evat/late-invoices/ " becomes "/evat/late-invoices", and an empty path becomes "/".
    /// </summary>
    private static string NormalizePath(string path) =>
        "/" + path.Trim().Trim('/');

    /// <summary>
    /// Lower-cases the anchor and turns underscores into hyphens before escaping. For example, "
    /// Run_List " becomes "run-list".
    /// </summary>
    private static string NormalizeAnchor(string anchor) =>
        Uri.EscapeDataString(
            anchor.Trim().ToLowerInvariant().Replace('_', '-'));

    /// <summary>
    /// Mirrors NormalizeAnchor in reverse order, unescaping first, so "#Watch_Timeout" parses to
    /// "watch-timeout".
    /// </summary>
    private static string NormalizeParsedAnchor(string fragment) =>
        Uri.UnescapeDataString(fragment.TrimStart('#'))
            .Trim()
            .ToLowerInvariant()
            .Replace('_', '-');

    /// <summary>
    /// Keys are aliases compared with case ignored. The first pair in query order that matches any
    /// alias wins. For example, "?idoszak=A&amp;period=B" read with period, periodKey and idoszak
    /// gives "A". A bare key with no '=' returns an empty string, and no match returns null.
    /// </summary>
    private static string? ReadQueryValue(
        string query,
        params string[] keys)
    {
        foreach (var pair in query.TrimStart('?').Split(
                     '&',
                     StringSplitOptions.RemoveEmptyEntries |
                     StringSplitOptions.TrimEntries))
        {
            var parts = pair.Split('=', 2);
            var key = Uri.UnescapeDataString(parts[0]);
            if (!keys.Any(expected => string.Equals(
                    key,
                    expected,
                    StringComparison.OrdinalIgnoreCase)))
            {
                continue;
            }

            // '+' is turned into a space before unescaping, so "a+b" and "a%20b" both read as "a
            // b". Literal plus signs must arrive as %2B.
            return parts.Length == 1
                ? string.Empty
                : Uri.UnescapeDataString(
                      parts[1].Replace("+", " ", StringComparison.Ordinal))
                  .Trim();
        }

        return null;
    }
}

/// <summary>
/// Result of TryParseLateInvoices. From and To are either both set or both null, and To is never
/// earlier than From.
/// </summary>
public sealed record EvatLateInvoiceDeepLinkRoute(
    string? CaseId,
    DateOnly? From,
    DateOnly? To,
    string OriginalValue);

/// <summary>
/// Result of all three declaration parsers. The record does not say which path matched, so each
/// caller tells them apart by which parser it called.
/// </summary>
public sealed record EvatDeclarationSubmissionDeepLinkRoute
{
    public string? Period { get; init; }

    /// <summary>
    /// Read from the "stageExample" query key without validation.
    /// </summary>
    public string? StageExampleId { get; init; }

    public Guid? SubmissionJobId { get; init; }

    public string? AnchorId { get; init; }

    /// <summary>
    /// Holds the trimmed input that was parsed. The default empty string applies only when the
    /// record is built outside the parsers.
    /// </summary>
    public string OriginalValue { get; init; } = string.Empty;
}
