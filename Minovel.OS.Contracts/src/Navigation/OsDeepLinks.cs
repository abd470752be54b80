/*
 * Builds and parses links in the minovel-os scheme, where the URI host names the target screen,
 * query pairs carry record keys and the fragment carries an anchor on that screen. Each target has
 * a builder that returns a link string and a TryParse method that turns a link back into an
 * OsDeepLinkRoute or returns false. Parsers trim their input and compare scheme and host
 * case-insensitively, except in usage guidance. Builders and parsers share AddQueryValue,
 * NormalizeAnchor and ReadQueryValue to encode and decode pairs and anchors. The external
 * submission mark link is the strictest pair: its builder throws and its parser fails unless
 * IsExternalSubmissionMarkTarget accepts the route.
 */
using System.Globalization;

namespace Minovel.OS.Contracts.Navigation;

/// <summary>
/// Stabil belső célok és ankerek a deep link sémához.
/// </summary>
public static class OsDeepLinks
{
    public const string UsageGuidanceTarget = "usage-guidance";

    public const string SystemSupportAnchor = "system-support";

    public const string AccountantAssistantTarget = "accountant-assistant";

    public const string AssignmentListAnchor = "assignment-list";

    public const string ReportListAnchor = "report-list";

    public const string NotificationsTarget = "notifications";

    public const string IncidentDetailsAnchor = "incident-details";

    public const string AttentionListAnchor = "attention-list";

    public const string DeclarationDeadlinesTarget = "declaration-deadlines";

    public const string DeadlineListAnchor = "deadline-list";

    public const string ExternalSubmissionsAnchor = "external-submissions";

    public const string ExternalSubmissionMarkAnchor = "external-submission-mark";

    /// <summary>
    /// Returns the bare link when featureId is null. Otherwise the id must pass IsUsageFeatureId or
    /// an ArgumentException is thrown. An empty string is not null, so it reaches the check and
    /// fails the length rule.
    /// </summary>
    public static string UsageGuidance(string? featureId = null)
    {
        if (featureId is null)
        {
            return "minovel-os://usage-guidance";
        }

        if (!IsUsageFeatureId(featureId))
        {
            throw new ArgumentException("Érvénytelen funkcióazonosító.", nameof(featureId));
        }

        // Escaping leaves a valid id unchanged, because letters, digits, '-', '.' and '_' are all
        // unreserved URI characters.
        return "minovel-os://usage-guidance?featureId="
            + Uri.EscapeDataString(featureId);
    }

    public static bool TryParseUsageGuidance(string? value, out OsDeepLinkRoute? route)
    {
        route = null;
        // Accepts only the bare usage-guidance host: any path other than slashes, a fragment or
        // user info makes it fail. Scheme and host are compared with exact ordinal equality here,
        // unlike in the other parsers.
        if (!Uri.TryCreate(value?.Trim(), UriKind.Absolute, out var uri)
            || uri.Scheme != "minovel-os"
            || uri.Host != UsageGuidanceTarget
            || uri.AbsolutePath.Trim('/').Length != 0
            || uri.Fragment.Length != 0
            || uri.UserInfo.Length != 0)
        {
            return false;
        }

        var featureId = ReadQueryValue(uri.Query, "featureId");
        // A query is allowed only as a single pair whose key is featureId, matched
        // case-insensitively, and whose value is a valid id. A second pair, even a repeated
        // featureId, makes the split count 2 and fails. With no query, FeatureId stays null.
        if (uri.Query.Length > 0
            && (featureId is null
                || !IsUsageFeatureId(featureId)
                || uri.Query.TrimStart('?').Split('&').Length != 1))
        {
            return false;
        }

        route = new OsDeepLinkRoute
        {
            Target = UsageGuidanceTarget,
            FeatureId = featureId,
            OriginalValue = value?.Trim()
        };
        return true;
    }

    /// <summary>
    /// Accepts 1 to 128 characters, each an ASCII letter, digit, hyphen, dot or underscore.
    /// </summary>
    private static bool IsUsageFeatureId(string value)
    {
        return value.Length is > 0 and <= 128
            && value.All(c => char.IsAsciiLetterOrDigit(c) || c is '-' or '.' or '_');
    }

    public static string SystemSupport()
    {
        return "minovel-os://settings/diagnostics#" + SystemSupportAnchor;
    }

    public static bool TryParseSystemSupport(string? value, out OsDeepLinkRoute? route)
    {
        route = null;
        // Requires host settings, path diagnostics and, after unescaping, the system-support
        // fragment, all compared case-insensitively, and no query at all.
        if (!Uri.TryCreate(value?.Trim(), UriKind.Absolute, out var uri)
            || !string.Equals(uri.Scheme, "minovel-os", StringComparison.OrdinalIgnoreCase)
            || !string.Equals(uri.Host, "settings", StringComparison.OrdinalIgnoreCase)
            || !string.Equals(uri.AbsolutePath.Trim('/'), "diagnostics", StringComparison.OrdinalIgnoreCase)
            || !string.Equals(Uri.UnescapeDataString(uri.Fragment.TrimStart('#')),
                SystemSupportAnchor,
                StringComparison.OrdinalIgnoreCase)
            || !string.IsNullOrEmpty(uri.Query))
        {
            return false;
        }

        // Target is set to the path segment diagnostics, not to the host settings.
        route = new OsDeepLinkRoute
        {
            Target = "diagnostics",
            AnchorId = SystemSupportAnchor,
            OriginalValue = value?.Trim()
        };
        return true;
    }

    public static string ProgramUpdates()
    {
        return "minovel-os://settings/software-updates";
    }

    public static bool TryParseProgramUpdates(string? value, out OsDeepLinkRoute? route)
    {
        route = null;
        // Only scheme, host and path are checked, and OriginalValue stores value as passed,
        // without trimming.
        if (!Uri.TryCreate(value?.Trim(), UriKind.Absolute, out var uri)
            || !string.Equals(uri.Scheme, "minovel-os", StringComparison.OrdinalIgnoreCase)
            || !string.Equals(uri.Host, "settings", StringComparison.OrdinalIgnoreCase)
            || !string.Equals(uri.AbsolutePath.Trim('/'), "software-updates", StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }

        route = new OsDeepLinkRoute { Target = "software-updates", OriginalValue = value };
        return true;
    }

    public static string ExternalSubmissionMark(
        string companyId,
        string periodKey,
        DateOnly startDate,
        DateOnly endDate,
        string taxpayer8)
    {
        // Builds the route first so the parser's own rule, IsExternalSubmissionMarkTarget,
        // validates the arguments before any text is produced. Any failure throws
        // ArgumentException.
        var route = new OsDeepLinkRoute
        {
            Target = DeclarationDeadlinesTarget,
            AnchorId = ExternalSubmissionMarkAnchor,
            CompanyId = companyId,
            PeriodKey = periodKey,
            StartDate = startDate,
            EndDate = endDate,
            Taxpayer8 = taxpayer8
        };
        if (!IsExternalSubmissionMarkTarget(route))
        {
            throw new ArgumentException(
                "A külső jelöléshez pontos cég, adóalany és időszak szükséges.");
        }

        // Dates use the invariant yyyy-MM-dd format that the parser reads back. taxpayer8 needs no
        // escaping because validation allows only eight ASCII digits. The parser does not depend
        // on the order of the keys.
        return "minovel-os://"
            + DeclarationDeadlinesTarget
            + "?companyId=" + Uri.EscapeDataString(companyId)
            + "&period=" + Uri.EscapeDataString(periodKey)
            + "&startDate=" + startDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)
            + "&endDate=" + endDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)
            + "&taxpayer8=" + taxpayer8
            + "#" + ExternalSubmissionMarkAnchor;
    }

    /// <summary>
    /// Target and anchor must equal the constants exactly, with case. Company and period must be
    /// non-blank with no surrounding whitespace. Start must be set, must not be default(DateOnly)
    /// and must not be after end, and both dates must fall in the same calendar year. taxpayer8
    /// must be exactly eight ASCII digits. For example, a start in December and an end in the
    /// following January fails the year check.
    /// </summary>
    public static bool IsExternalSubmissionMarkTarget(OsDeepLinkRoute route)
    {
        return route.Target == DeclarationDeadlinesTarget
            && route.AnchorId == ExternalSubmissionMarkAnchor
            && !string.IsNullOrWhiteSpace(route.CompanyId)
            && route.CompanyId == route.CompanyId.Trim()
            && !string.IsNullOrWhiteSpace(route.PeriodKey)
            && route.PeriodKey == route.PeriodKey.Trim()
            && route.StartDate is not null
            && route.StartDate.Value != default
            && route.EndDate is not null
            && route.StartDate <= route.EndDate
            && route.StartDate.Value.Year == route.EndDate.Value.Year
            && route.Taxpayer8 is { Length: 8 } taxpayer
            && taxpayer.All(char.IsAsciiDigit);
    }

    public static string DeclarationDeadlines(
        string? companyId = null,
        string? periodKey = null,
        string anchor = DeadlineListAnchor)
    {
        // Blank ids are left out, and kept ones are trimmed and escaped, so passing only periodKey
        // yields just a period pair.
        var query = new List<string>();
        AddQueryValue(query, "companyId", companyId);
        AddQueryValue(query, "period", periodKey);

        var link = "minovel-os://" + DeclarationDeadlinesTarget;
        if (query.Count > 0)
        {
            link += "?" + string.Join("&", query);
        }

        // A blank anchor drops the fragment. Otherwise NormalizeAnchor lowercases it and turns
        // underscores into hyphens, so Deadline_List becomes deadline-list.
        return string.IsNullOrWhiteSpace(anchor)
            ? link
            : link + "#" + NormalizeAnchor(anchor);
    }

    public static bool TryParseDeclarationDeadlines(string? value, out OsDeepLinkRoute? route)
    {
        route = null;
        // The path must be empty or a single slash; a path such as /x fails.
        if (string.IsNullOrWhiteSpace(value)
            || !Uri.TryCreate(value.Trim(), UriKind.Absolute, out var uri)
            || !string.Equals(uri.Scheme, "minovel-os", StringComparison.OrdinalIgnoreCase)
            || !string.Equals(
                uri.Host,
                DeclarationDeadlinesTarget,
                StringComparison.OrdinalIgnoreCase)
            || uri.AbsolutePath is not ("" or "/"))
        {
            return false;
        }

        // The anchor is unescaped, trimmed and lowercased before it is compared, so an uppercase
        // external-submission-mark fragment still takes the strict branch.
        var anchor = string.IsNullOrWhiteSpace(uri.Fragment)
            ? null
            : Uri.UnescapeDataString(uri.Fragment.TrimStart('#')).Trim().ToLowerInvariant();
        DateOnly? startDate = null;
        DateOnly? endDate = null;
        if (anchor == ExternalSubmissionMarkAnchor)
        {
            // Collects the unescaped key of every pair so the keys can be counted.
            var keys = uri.Query.TrimStart('?').Split(
                    '&',
                    StringSplitOptions.RemoveEmptyEntries)
                .Select(pair => Uri.UnescapeDataString(pair.Split('=', 2)[0]))
                .ToArray();
            string[] requiredKeys = ["companyId", "period", "startDate", "endDate", "taxpayer8"];
            // Requires exactly the five keys, each present once and compared case-insensitively;
            // an extra, repeated or missing key fails. User info, a non-default port, or a date
            // that is not strictly yyyy-MM-dd also fails.
            if (uri.UserInfo.Length != 0
                || !uri.IsDefaultPort
                || keys.Length != requiredKeys.Length
                || requiredKeys.Any(key => keys.Count(k =>
                    string.Equals(k, key, StringComparison.OrdinalIgnoreCase)) != 1)
                || !DateOnly.TryParseExact(
                    ReadQueryValue(uri.Query, "startDate"),
                    "yyyy-MM-dd",
                    CultureInfo.InvariantCulture,
                    DateTimeStyles.None,
                    out var parsedStartDate)
                || !DateOnly.TryParseExact(
                    ReadQueryValue(uri.Query, "endDate"),
                    "yyyy-MM-dd",
                    CultureInfo.InvariantCulture,
                    DateTimeStyles.None,
                    out var parsedEndDate))
            {
                return false;
            }

            startDate = parsedStartDate;
            endDate = parsedEndDate;
        }

        // Query values are read for any anchor, so other anchors still carry company, period and
        // taxpayer values when present. Dates stay null unless the strict branch ran.
        var parsed = new OsDeepLinkRoute
        {
            Target = DeclarationDeadlinesTarget,
            CompanyId = ReadQueryValue(uri.Query, "companyId"),
            PeriodKey = ReadQueryValue(uri.Query, "period"),
            AnchorId = anchor,
            StartDate = startDate,
            EndDate = endDate,
            Taxpayer8 = ReadQueryValue(uri.Query, "taxpayer8"),
            OriginalValue = value.Trim()
        };
        // The strict branch checked only keys and date formats; this applies the content rules. A
        // seven-digit taxpayer8 or an end date before the start is rejected here.
        if (anchor == ExternalSubmissionMarkAnchor && !IsExternalSubmissionMarkTarget(parsed))
        {
            return false;
        }

        route = parsed;
        return true;
    }

    public static string AccountantAssistantWorkCenter(
        string? assignmentId = null,
        string? runId = null,
        string anchor = AssignmentListAnchor)
    {
        // Same layout as DeclarationDeadlines: blank assignmentId or runId are skipped, and the
        // anchor defaults to assignment-list.
        var query = new List<string>();
        AddQueryValue(query, "assignmentId", assignmentId);
        AddQueryValue(query, "runId", runId);

        var link = "minovel-os://" + AccountantAssistantTarget;
        if (query.Count > 0)
        {
            link += "?" + string.Join("&", query);
        }

        return string.IsNullOrWhiteSpace(anchor)
            ? link
            : link + "#" + NormalizeAnchor(anchor);
    }

    public static bool TryParseAccountantAssistant(string? value, out OsDeepLinkRoute? route)
    {
        route = null;
        // Only scheme and host are checked; any path, extra query keys or port are accepted. The
        // fragment is unescaped, trimmed and lowercased, but underscores are kept.
        if (string.IsNullOrWhiteSpace(value)
            || !Uri.TryCreate(value.Trim(), UriKind.Absolute, out var uri)
            || !string.Equals(uri.Scheme, "minovel-os", StringComparison.OrdinalIgnoreCase)
            || !string.Equals(
                uri.Host,
                AccountantAssistantTarget,
                StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }

        route = new OsDeepLinkRoute
        {
            Target = AccountantAssistantTarget,
            AssignmentId = ReadQueryValue(uri.Query, "assignmentId"),
            RunId = ReadQueryValue(uri.Query, "runId"),
            AnchorId = string.IsNullOrWhiteSpace(uri.Fragment)
                ? null
                : Uri.UnescapeDataString(uri.Fragment.TrimStart('#')).Trim().ToLowerInvariant(),
            OriginalValue = value.Trim()
        };
        return true;
    }

    public static string NotificationsIncident(
        string incidentKey,
        string anchor = IncidentDetailsAnchor)
    {
        // A null or whitespace incidentKey throws. Otherwise the key is trimmed before escaping.
        ArgumentException.ThrowIfNullOrWhiteSpace(incidentKey);
        var link = "minovel-os://" + NotificationsTarget
                   + "?incidentKey=" + Uri.EscapeDataString(incidentKey.Trim());

        return string.IsNullOrWhiteSpace(anchor) ? link : link + "#" + NormalizeAnchor(anchor);
    }

    public static string NotificationsAttentionQueue()
    {
        // Has no query, so TryParseNotifications yields a null IncidentKey with the attention-list
        // anchor.
        return "minovel-os://" + NotificationsTarget + "#" + AttentionListAnchor;
    }

    public static bool TryParseNotifications(string? value, out OsDeepLinkRoute? route)
    {
        route = null;
        if (string.IsNullOrWhiteSpace(value)
            || !Uri.TryCreate(value.Trim(), UriKind.Absolute, out var uri)
            || !string.Equals(uri.Scheme, "minovel-os", StringComparison.OrdinalIgnoreCase)
            || !string.Equals(uri.Host, NotificationsTarget, StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }

        // IncidentKey is null when the key is absent and empty when it appears without '='.
        route = new OsDeepLinkRoute
        {
            Target = NotificationsTarget,
            IncidentKey = ReadQueryValue(uri.Query, "incidentKey"),
            AnchorId = string.IsNullOrWhiteSpace(uri.Fragment)
                ? null
                : Uri.UnescapeDataString(uri.Fragment.TrimStart('#')).Trim().ToLowerInvariant(),
            OriginalValue = value.Trim()
        };
        return true;
    }

    private static void AddQueryValue(ICollection<string> query, string key, string? value)
    {
        // Whitespace-only values count as absent.
        if (!string.IsNullOrWhiteSpace(value))
        {
            query.Add(key + "=" + Uri.EscapeDataString(value.Trim()));
        }
    }

    private static string NormalizeAnchor(string anchor)
    {
        // Example: " Report_List " becomes report-list. Escaping then changes only characters
        // outside the unreserved set.
        return Uri.EscapeDataString(anchor.Trim().ToLowerInvariant().Replace('_', '-'));
    }

    private static string? ReadQueryValue(string query, string key)
    {
        // Returns the value of the first pair whose unescaped key matches, ignoring case; later
        // duplicates are ignored. A missing key returns null.
        foreach (var pair in query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            var parts = pair.Split('=', 2);
            if (parts.Length == 0
                || !string.Equals(Uri.UnescapeDataString(parts[0]), key,
                    StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }

            // A key with no '=' yields an empty string. '+' becomes a space before unescaping, so
            // a+b reads as "a b", while %2B still yields a literal plus. Keys get no '+' handling.
            return parts.Length == 1
                ? string.Empty
                : Uri.UnescapeDataString(parts[1].Replace("+", " ", StringComparison.Ordinal));
        }

        return null;
    }
}
