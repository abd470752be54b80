/*
 * Strips the relaunch markers this process uses to talk to its own elevated copy, rewrites path
 * arguments as full paths, and holds back requested log and evidence outputs before elevation.
 * Take runs first on the raw arguments and sets the shared Current instance;
 * PrepareElevationArguments and Forward then build the child's command line. After the elevated
 * child exits, ExportClosedOutputs follows completed process records from that child's pid to
 * exactly one sealed evidence directory, checks its result.json, and copies the allowed files out.
 * Every path it touches is first checked for reparse points along its whole chain of parent
 * folders.
 */
using System.Diagnostics;
using System.Security.Principal;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace Minovel.Setup.Diagnostics;

internal sealed class SetupElevationBoundary
{
    /// <summary>
    /// Marker and OutputMarker are matched exactly and OriginPrefix by ordinal prefix; Take removes
    /// all three before other parsing sees them, and Forward adds them back for the child.
    /// </summary>
    private const string Marker = "--internal-setup-elevated";
    private const string OriginPrefix = "--internal-setup-origin=";
    private const string OutputMarker = "--internal-setup-output-transfer";
    /// <summary>
    /// Options whose value is a path, matched case-insensitively either as "option=value" or as the
    /// option followed by a separate value argument.
    /// </summary>
    private static readonly string[] PathOptions = ["--root", "--directory", "-d", "--infinst", "-i", "--extract", "--log", "/log", "--evidence-directory", "--protected-input", "--update-repair-client-plan-candidate"];
    /// <summary>
    /// Set either by an incoming OutputMarker or when PrepareElevationArguments holds back a log or
    /// evidence option; Forward passes it on to the child.
    /// </summary>
    private bool transferOutputs;
    /// <summary>
    /// Origin fingerprint received from the launching process; null when this process was started
    /// without one.
    /// </summary>
    private string? origin;
    /// <summary>
    /// If an option is repeated, the last value wins; both stay null unless
    /// PrepareElevationArguments finds them, and then ExportClosedOutputs returns at once.
    /// </summary>
    private string? requestedEvidence;
    private string? requestedLog;
    internal bool WasRelaunched { get; private set; }
    internal bool OutputExportFailed { get; private set; }
    internal static SetupElevationBoundary Current { get; private set; } = new();
    internal static void Take(ref string[] args)
    {
        var boundary = new SetupElevationBoundary();
        var remaining = new List<string>();
        foreach (var arg in args)
        {
            if (arg == Marker) boundary.WasRelaunched = true;
            else if (arg == OutputMarker) boundary.transferOutputs = true;
            else if (arg.StartsWith(OriginPrefix, StringComparison.Ordinal)) boundary.origin = arg[OriginPrefix.Length..];
            else remaining.Add(arg);
        }
        // Replaced even when no marker is present, so Current always reflects the latest call.
        Current = boundary;
        args = [.. remaining];
        // Only a relaunched process records whether its user, profile and session match the
        // launcher's.
        if (boundary.WasRelaunched) SetupProcessEvidence.Current?.Record("elevation-origin", null, boundary.MatchesOrigin() ? "same-user-session-profile" : "different-user-session-profile", null);
    }
    /// <summary>
    /// Stops only when administrator rights are needed but missing and no prompt should follow: in
    /// silent mode, or when this process is already the relaunched one. Example: (true, false,
    /// false, true) gives true.
    /// </summary>
    internal static bool RequiresStop(bool requiresAdministrator, bool administrator, bool silent, bool relaunched) => requiresAdministrator && !administrator && (silent || relaunched);
    internal static string[] NormalizePaths(IReadOnlyList<string> args, string workingDirectory, string? inputRoot = null)
    {
        var result = new List<string>();
        for (var i = 0; i < args.Count; i++)
        {
            // Splits at the first '=' only, so "--log=a=b" has option "--log" and value "a=b".
            var arg = args[i]; var separator = arg.IndexOf('='); var option = separator < 0 ? arg : arg[..separator];
            if (!PathOptions.Contains(option, StringComparer.OrdinalIgnoreCase)) { result.Add(arg); continue; }
            // Root options always resolve against workingDirectory, while input and output options
            // prefer inputRoot. Example: "-i" "pkg\x.inf" with inputRoot C:\in becomes "-i"
            // "C:\in\pkg\x.inf".
            var root = new[] { "--root", "--directory", "-d" }.Contains(option, StringComparer.OrdinalIgnoreCase) ? workingDirectory : inputRoot ?? workingDirectory;
            if (separator >= 0) result.Add(option + "=" + Path.GetFullPath(arg[(separator + 1)..], root));
            else { result.Add(arg); if (i + 1 < args.Count) result.Add(Path.GetFullPath(args[++i], root)); }
        }
        return result.ToArray();
    }
    internal string[] PrepareElevationArguments(IReadOnlyList<string> args, string workingDirectory, string? inputRoot = null)
    {
        var normalized = NormalizePaths(args, workingDirectory, inputRoot);
        var safe = new List<string>();
        for (var i = 0; i < normalized.Length; i++)
        {
            var arg = normalized[i]; var separator = arg.IndexOf('=');
            var option = separator < 0 ? arg : arg[..separator];
            var evidence = option.Equals("--evidence-directory", StringComparison.OrdinalIgnoreCase);
            var log = option.Equals("--log", StringComparison.OrdinalIgnoreCase) || option.Equals("/log", StringComparison.OrdinalIgnoreCase);
            if (!evidence && !log) { safe.Add(arg); continue; }
            // A trailing log or evidence option with no value is passed through rather than held
            // back.
            if (separator < 0 && i + 1 == normalized.Length) { safe.Add(arg); continue; }
            // Example: "--log" "C:\w\a.txt" sets requestedLog to "C:\w\a.txt" and drops both
            // arguments from the elevated command line.
            var value = separator >= 0 ? arg[(separator + 1)..] : normalized[++i];
            if (evidence) requestedEvidence = value; else requestedLog = value;
            transferOutputs = true;
        }
        return [.. safe];
    }
    internal void Forward(ProcessStartInfo start)
    {
        start.ArgumentList.Add(Marker);
        // A relaunched process forwards the origin it received, so later hops compare against the
        // first launcher rather than against themselves.
        start.ArgumentList.Add(OriginPrefix + (origin ?? CurrentOrigin()));
        if (transferOutputs) start.ArgumentList.Add(OutputMarker);
    }
    /// <summary>
    /// Without a received origin there is nothing to compare against, so the check passes.
    /// </summary>
    internal bool MatchesOrigin() => origin is null || string.Equals(origin, CurrentOrigin(), StringComparison.Ordinal);
    private static string CurrentOrigin()
    {
        using var identity = WindowsIdentity.GetCurrent();
        var raw = (identity.User?.Value + "|" + Environment.GetFolderPath(Environment.SpecialFolder.UserProfile));
        // Needs SetupProcessEvidence.Current to be set; the fingerprint is keyed by the
        // correlation id, and the session id is appended after a dot.
        return SetupProcessEvidence.Fingerprint(SetupProcessEvidence.Current!.CorrelationId, raw) + "." + Process.GetCurrentProcess().SessionId;
    }
    internal void ExportClosedOutputs(int expectedChildPid, string? evidenceRootForTest = null)
    {
        if (requestedEvidence is null && requestedLog is null) return;
        try
        {
            var source = FindClosedEvidence(expectedChildPid, evidenceRootForTest); RequireNoReparse(source);
            // Both files must exist before anything is copied; if either is missing, the run's
            // evidence is not sealed yet.
            if (!File.Exists(Path.Combine(source, "result.json")) || !File.Exists(Path.Combine(source, "support.zip"))) throw new IOException("A telepítőnapló még nincs lezárva.");
            if (requestedEvidence is not null)
            {
                RequireNoReparse(requestedEvidence); Directory.CreateDirectory(requestedEvidence);
                using var result = JsonDocument.Parse(File.ReadAllText(Path.Combine(source, "result.json")));
                var checkedFiles = result.RootElement.GetProperty("redaction").GetProperty("checkedFiles");
                // Only names listed as redaction-checked, reduced to bare file names, plus the two
                // seal files are copied; duplicates are compared case-insensitively.
                var allowed = checkedFiles.EnumerateArray().Select(x => Path.GetFileName(x.GetString()!)).Concat(["result.json", "support.zip"]).Distinct(StringComparer.OrdinalIgnoreCase);
                foreach (var name in allowed)
                    if (Path.GetFileName(name) == name && name.IndexOfAny([Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar, ':']) < 0)
                        CopyClosed(Path.Combine(source, name), Path.Combine(requestedEvidence, name));
            }
            // The log target is a file path, whereas the evidence target is a directory.
            if (requestedLog is not null) CopyClosed(Path.Combine(source, "burn.log"), requestedLog);
            SetupProcessEvidence.Current?.Record("caller-output-exported", null, null, null);
        }
        catch (Exception ex)
        {
            // Any failure, including a target file that already exists, becomes this flag plus an
            // evidence record carrying only the exception type name.
            OutputExportFailed = true;
            SetupProcessEvidence.Current?.Record("caller-output-unavailable", null, ex.GetType().Name, null);
        }
    }
    private static string FindClosedEvidence(int expectedChildPid, string? evidenceRootForTest)
    {
        var correlation = SetupProcessEvidence.Current!.CorrelationId;
        var root = evidenceRootForTest ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Minovel", "InstallerEvidence");
        var links = Path.Combine(root, "ProcessLinks"); RequireNoReparse(links);
        var records = new List<JsonElement>();
        // When the first 32 directories all yield valid records, a 33rd directory throws; Take(33)
        // ends the scan there.
        foreach (var directory in Directory.EnumerateDirectories(links, correlation.ToString("N") + "-*").Take(33))
        {
            if (records.Count == 32) throw new IOException("Túl sok kapcsolt telepítőfolyamat.");
            var file = Path.Combine(directory, "process.json"); RequireNoReparse(file);
            // Files over 256 KiB are skipped, not rejected.
            if (File.Exists(file) && new FileInfo(file).Length <= SetupProcessEvidence.MaximumReportBytes)
            {
                using var document = JsonDocument.Parse(File.ReadAllText(file));
                var record = document.RootElement;
                if (record.GetProperty("schema").GetString() == "minovel-setup-process-v1" && record.GetProperty("correlationId").GetGuid() == correlation && record.GetProperty("completed").GetBoolean()) records.Add(record.Clone());
            }
        }
        var children = new HashSet<int> { expectedChildPid };
        // Repeating the pass records.Count times is enough to follow every chain of child-started
        // events, because each pass reaches at least one more generation. Example: if 10 starts 20
        // and 20 starts 30, then 30 is added by the second pass at the latest.
        for (var i = 0; i < records.Count; i++)
            foreach (var record in records.Where(r => children.Contains(r.GetProperty("pid").GetInt32())))
                foreach (var evt in record.GetProperty("events").EnumerateArray())
                    if (evt.GetProperty("step").GetString() == "child-started" && evt.GetProperty("childPid").ValueKind == JsonValueKind.Number) children.Add(evt.GetProperty("childPid").GetInt32());
        // Only launcher records inside that process tree count; each evidence-completed event
        // yields its childKind, used as the directory name, and the record's evidenceRunId.
        var outputLinks = records.Where(r => children.Contains(r.GetProperty("pid").GetInt32()) && r.GetProperty("role").GetString() == "launcher")
            .SelectMany(r => r.GetProperty("events").EnumerateArray().Where(e => e.GetProperty("step").GetString() == "evidence-completed").Select(e => (Kind: e.GetProperty("childKind").GetString()!, Id: r.GetProperty("evidenceRunId").GetString()!))).ToArray();
        // Zero candidates and several candidates both fail, so an ambiguous tree never selects a
        // directory.
        if (outputLinks.Length != 1) throw new IOException("A lezárt telepítőnapló nem azonosítható.");
        // The anchored pattern allows only digits, underscores, one hyphen and lowercase hex, so
        // the combined path cannot leave root.
        var link = outputLinks[0]; if (!Regex.IsMatch(link.Kind, @"^\d{8}_\d{6}_\d{3}-[0-9a-f]{32}$") || !Guid.TryParse(link.Id, out var runId)) throw new IOException("A telepítőnapló hivatkozása hibás.");
        var result = Path.Combine(root, link.Kind, "result.json"); RequireNoReparse(result);
        if (new FileInfo(result).Length > 4 * 1024 * 1024) throw new IOException("A telepítőnapló túl nagy.");
        using var resultDocument = JsonDocument.Parse(File.ReadAllText(result)); var sealedResult = resultDocument.RootElement;
        // The sealed result must name the same run and correlation and must report successful
        // redaction.
        if (sealedResult.GetProperty("runId").GetGuid() != runId || sealedResult.GetProperty("correlationId").GetGuid() != correlation || !sealedResult.GetProperty("redaction").GetProperty("succeeded").GetBoolean()) throw new IOException("A lezárt, szűrt telepítőnapló nem igazolt.");
        return Path.Combine(root, link.Kind);
    }
    private static void CopyClosed(string source, string target)
    {
        if (!File.Exists(source)) return;
        // The target is checked even before it exists, which covers its existing parent folders.
        RequireNoReparse(source); RequireNoReparse(target);
        if (new FileInfo(source).Length > 32 * 1024 * 1024) throw new IOException("A kért naplókimenet túl nagy.");
        // Overwrite is off, so an existing target throws.
        Directory.CreateDirectory(Path.GetDirectoryName(target)!); File.Copy(source, target, false);
    }
    private static void RequireNoReparse(string path)
    {
        // Walks from the full path up to the volume root and skips components that do not exist,
        // so a target not yet created is judged by its existing parent folders.
        for (var current = Path.GetFullPath(path); current is not null; current = Path.GetDirectoryName(current))
            if ((File.Exists(current) || Directory.Exists(current)) && (File.GetAttributes(current) & FileAttributes.ReparsePoint) != 0)
                throw new IOException("A naplókimenet átirányított útvonalra mutat.");
    }
}
