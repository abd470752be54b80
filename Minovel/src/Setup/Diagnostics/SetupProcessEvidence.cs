/*
 * Records one setup process's lifecycle as a JSON report in its own access-restricted run
 * directory, and can later bundle the finished reports that share its correlation id into a zip.
 * Start creates the static Current instance, taking the correlation id from a stripped
 * command-line argument, else an inherited environment value, else a new Guid; the Forward methods
 * pass that id on to child processes. Every Record call appends an event and rewrites the whole
 * report, so the file on disk always shows the latest state. Storage failures are not thrown; they
 * are kept as an error code.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Text.Json;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.IO.Compression;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Text;

namespace Minovel.Setup.Diagnostics;

/// <summary>
/// Lifetime runs from Start to Complete, Execute or Dispose; Dispose marks a run that never
/// completed.
/// </summary>
internal sealed class SetupProcessEvidence : IDisposable
{
    /// <summary>
    /// The value after the prefix must be a Guid in "N" format, 32 hex digits with no hyphens.
    /// </summary>
    internal const string ArgumentPrefix = "--internal-setup-correlation=";
    private const string EnvironmentKey = "MINOVEL_SETUP_CORRELATION_ID";
    /// <summary>
    /// Export limits: a report file larger than 256 KiB is skipped, and scanning a root stops after
    /// 32 candidate directories.
    /// </summary>
    internal const int MaximumReportBytes = 256 * 1024;
    private const int MaximumReports = 32;
    private static readonly JsonSerializerOptions JsonOptions = new()
    {
        WriteIndented = true,
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase
    };
    internal static SetupProcessEvidence? Current { get; private set; }
    internal Guid CorrelationId { get; }
    /// <summary>
    /// Differs for each process in a chain; it forms the second half of the run directory name and
    /// the archive entry folder.
    /// </summary>
    internal Guid ProcessRunId { get; } = Guid.NewGuid();
    private readonly string role;
    private readonly string version;
    private readonly List<ProcessEvent> events = new();
    /// <summary>
    /// SHA-256 hex of the profile path salted with the correlation id, so it matches within one
    /// chain but differs across chains.
    /// </summary>
    private readonly string profileFingerprint;
    private readonly string directory;
    private readonly int? parentPid;
    private string operation = "unknown";
    private string? evidenceRunId;
    /// <summary>
    /// Set once, by the first code that Record does not treat as success.
    /// </summary>
    private int? firstErrorCode;
    /// <summary>
    /// Keeps the first storage failure because of ??=, including failures from root attempts made
    /// before a directory existed.
    /// </summary>
    private int? storageErrorCode;
    /// <summary>
    /// completed is written into the report and gates export; closed only stops a second exit
    /// record.
    /// </summary>
    private bool completed;
    private bool closed;

    /// <summary>
    /// Directory creation comes before the first Record, so "process-start" is the first event
    /// saved to disk; if every root fails, directory stays null, events collect only in memory and
    /// Save does nothing.
    /// </summary>
    private SetupProcessEvidence(Guid correlationId, string role, string version, string? rootOverride = null)
    {
        CorrelationId = correlationId;
        this.role = SafeValue(role); this.version = SafeValue(version);
        profileFingerprint = Fingerprint(correlationId, Environment.GetFolderPath(Environment.SpecialFolder.UserProfile));
        parentPid = ReadParentPid();
        // An elevated process tries the machine-wide root first and falls back to the per-user
        // root; a non-elevated one tries only the per-user root.
        foreach (string root in rootOverride is null ? RootsForCurrentProcess() : [rootOverride])
        {
            try { directory = CreateProtectedDirectory(root, correlationId, ProcessRunId); break; }
            catch (Exception ex) when (IsStorageError(ex))
            { storageErrorCode ??= ErrorCode(ex); }
        }
        Record("process-start");
        if (directory is null)
        {
            Trace.TraceWarning("Installer process evidence unavailable; code={0}.", storageErrorCode);
        }
    }

    internal static SetupProcessEvidence Start(ref string[] args, string role, string version)
    {
        var correlation = TakeCorrelation(ref args, Environment.GetEnvironmentVariable(EnvironmentKey));
        return Current = new SetupProcessEvidence(correlation, role, version);
    }

    /// <summary>
    /// Removes every prefixed argument, valid or not, and keeps the first one that parses; for
    /// example, ["-q", prefix+"zz", prefix+&lt;valid&gt;] leaves args as ["-q"] and returns
    /// &lt;valid&gt;.
    /// </summary>
    internal static Guid TakeCorrelation(ref string[] args, string? inherited = null)
    {
        Guid? id = null;
        var accepted = new List<string>();
        foreach (var argument in args)
        {
            if (argument.StartsWith(ArgumentPrefix, StringComparison.Ordinal))
            {
                if (Guid.TryParseExact(argument[ArgumentPrefix.Length..], "N", out var parsed))
                    id ??= parsed;
            }
            else accepted.Add(argument);
        }
        args = accepted.ToArray();
        // The inherited value must also be in "N" format, otherwise a fresh id starts a new chain.
        return id ?? (Guid.TryParseExact(inherited, "N", out var inheritedId) ? inheritedId : Guid.NewGuid());
    }

    internal static SetupProcessEvidence CreateForTest(Guid id, string root)
        => Current = new SetupProcessEvidence(id, "test", "1.0.7.32940", root);

    /// <summary>
    /// Trimming and upper-casing make paths that differ only in case or surrounding spaces hash the
    /// same; the 64-character hex result is what IsAllowedReport checks.
    /// </summary>
    internal static string Fingerprint(Guid salt, string profile)
        => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(salt.ToString("N") + ":" + profile.Trim().ToUpperInvariant())));

    internal void SetOperation(string value)
    {
        operation = SafeValue(value);
        Record("operation-selected");
    }
    internal void AttachEvidence(string runId)
    {
        // An unparsable run id leaves evidenceRunId unchanged, but the event is still recorded; a
        // parsed id is stored in hyphenated "D" form.
        if (Guid.TryParse(runId, out var id)) evidenceRunId = id.ToString("D");
        Record("evidence-created");
    }

    internal static void ForwardArgument(ProcessStartInfo start)
    {
        if (Current is not { } evidence) return;
        start.ArgumentList.Add(ArgumentPrefix + evidence.CorrelationId.ToString("N"));
    }
    internal static void ForwardConfigure(ProcessStartInfo start)
    {
        // Only matches on file name, so the configure executable gets the id from any directory;
        // other children get nothing from this method.
        if (Current is null
            || !Path.GetFileName(start.FileName).Equals("Minovel.OS.Configure.exe", StringComparison.OrdinalIgnoreCase))
            return;
        start.ArgumentList.Add(ArgumentPrefix + Current.CorrelationId.ToString("N"));
    }
    internal static void ChildStarted(Process child, string kind)
        => Current?.Record("child-started", child.Id, kind);
    internal static void ChildReturned(Process child, string kind, int code)
        => Current?.Record("child-returned", child.Id, kind, code);

    /// <summary>
    /// Events past 256 are dropped without saving, which keeps reports within the limit
    /// IsAllowedReport enforces.
    /// </summary>
    internal void Record(string step, int? childPid = null, string? childKind = null, int? code = null)
    {
        if (events.Count >= 256) return;
        // Null and the codes 0, 1641 and 3010 never become firstErrorCode.
        if (code is not null and not 0 and not 1641 and not 3010) firstErrorCode ??= code;
        events.Add(new(DateTimeOffset.UtcNow, SafeValue(step), operation, childPid,
            childKind is null ? null : SafeValue(childKind), code));
        // Saving after each event means a process that dies abruptly still leaves its last
        // recorded state.
        Save();
    }

    /// <summary>
    /// A returned code completes the report; an exception is recorded with its error code and
    /// rethrown unchanged.
    /// </summary>
    internal int Execute(Func<int> action)
    {
        try
        {
            var code = action();
            Complete(code);
            return code;
        }
        catch (Exception ex) { CloseException(ex); throw; }
    }

    internal async Task<int> ExecuteAsync(Func<Task<int>> action)
    {
        try
        {
            var code = await action();
            Complete(code);
            return code;
        }
        catch (Exception ex) { CloseException(ex); throw; }
    }

    /// <summary>
    /// Marks the report completed even on failure, so the failed process still appears in a chain
    /// export.
    /// </summary>
    private void CloseException(Exception error)
    {
        Record("exception", code: ErrorCode(error));
        completed = true; closed = true; Save();
    }

    /// <summary>
    /// Idempotent through closed; a second call, or one after CloseException, adds nothing.
    /// </summary>
    internal void Complete(int code)
    {
        if (closed) return;
        Record("process-exit", code: code);
        completed = true; closed = true; Save();
    }

    internal void CopyCurrentTo(string evidenceDirectory)
    {
        // Saving first makes the copy match the current in-memory state; an existing copy is
        // overwritten.
        Save();
        if (directory is null) return;
        try { File.Copy(Path.Combine(directory, "process.json"), Path.Combine(evidenceDirectory, "process-correlation.json"), true); }
        catch (Exception ex) when (IsStorageError(ex))
        { Trace.TraceWarning("Installer evidence link unavailable; code={0}.", ErrorCode(ex)); }
    }

    private void Save()
    {
        if (directory is null) return;
        try
        {
            var report = new ProcessReport("minovel-setup-process-v1", CorrelationId, ProcessRunId, evidenceRunId, role, version,
                Environment.ProcessId, parentPid, IsElevated(), profileFingerprint,
                DirectoryCategory(Environment.CurrentDirectory), firstErrorCode, storageErrorCode, completed, events.ToArray());
            var json = JsonSerializer.Serialize(report, JsonOptions);
            // Writing a temporary file and then replacing process.json means a reader never sees a
            // half-written report.
            var temporary = Path.Combine(directory, "process.partial");
            File.WriteAllText(temporary, json, new UTF8Encoding(false));
            File.Move(temporary, Path.Combine(directory, "process.json"), true);
        }
        catch (Exception ex) when (IsStorageError(ex))
        { storageErrorCode ??= ErrorCode(ex); }
    }

    internal void ExportCompleted(Func<string, string> redact, string[]? rootsOverride = null)
    {
        if (directory is null) return;
        try
        {
            var roots = rootsOverride ?? FixedRoots();
            var summaries = new List<object>();
            // Create mode fails if the archive already exists, so a second export from the same
            // run ends in the warning below.
            using var archive = ZipFile.Open(Path.Combine(directory, "process-chain-support.zip"), ZipArchiveMode.Create);
            var matched = 0;
            foreach (var root in roots.Distinct(StringComparer.OrdinalIgnoreCase))
            {
                var scanned = 0;
                // Ends as the outcome of the last candidate handled; a later skip overwrites an
                // earlier one.
                var status = "absent";
                try
                {
                    if (Directory.Exists(root))
                    {
                        RequireNoReparse(root);
                        status = "readable";
                        // The pattern also matches this process's own directory, so its report is
                        // included only if it was completed before this call.
                        foreach (var candidateDirectory in Directory.EnumerateDirectories(root, CorrelationId.ToString("N") + "-*"))
                        {
                            // Counts directories even when they hold no report; the 33rd ends the
                            // scan of this root.
                            if (++scanned > MaximumReports) { status = "limit-reached"; break; }
                            RequireNoReparse(candidateDirectory);
                            var report = Path.Combine(candidateDirectory, "process.json");
                            if (!File.Exists(report))
                                continue;
                            RequireNoReparse(report);
                            if (new FileInfo(report).Length > MaximumReportBytes)
                            { status = "oversize-skipped"; continue; }
                            var json = File.ReadAllText(report);
                            var value = JsonSerializer.Deserialize<ProcessReport>(json, JsonOptions);
                            // A directory name can match the prefix while the report inside names
                            // another id; such reports are skipped.
                            if (value is null || value.CorrelationId != CorrelationId || !value.Completed)
                            { status = "incomplete-skipped"; continue; }
                            if (!IsAllowedReport(value)) { status = "invalid-skipped"; continue; }
                            // Disposing the writer at the end of each iteration closes the entry
                            // before the next CreateEntry, which a Create-mode archive needs.
                            using var writer = new StreamWriter(archive.CreateEntry(
                                $"processes/{value.ProcessRunId:N}/process.json").Open(), new UTF8Encoding(false));
                            writer.Write(redact(JsonSerializer.Serialize(value, JsonOptions)));
                            matched++;
                        }
                    }
                }
                catch (Exception ex) when (IsStorageError(ex) || ex is System.Text.Json.JsonException)
                { status = "unreadable"; }
                summaries.Add(new
                {
                    root = DirectoryCategory(root),
                    status
                });
            }
            // The manifest goes in last so closedProcessCount holds the final total.
            using var manifest = new StreamWriter(archive.CreateEntry("chain.json").Open(), new UTF8Encoding(false));
            manifest.Write(JsonSerializer.Serialize(new
            {
                schema = "minovel-setup-process-chain-v1",
                correlationId = CorrelationId,
                exportedAtUtc = DateTimeOffset.UtcNow,
                closedProcessCount = matched,
                completeness = "observed-closed-processes-only",
                branches = summaries
            }, JsonOptions));
        }
        catch (Exception ex) when (IsStorageError(ex))
        { Trace.TraceWarning("Installer chain export unavailable; code={0}.", ErrorCode(ex)); }
    }

    /// <summary>
    /// Rejects any string that SafeValue would have replaced, so a report edited on disk cannot
    /// carry arbitrary text into the archive.
    /// </summary>
    private static bool IsAllowedReport(ProcessReport report)
        => report.Schema == "minovel-setup-process-v1"
        && report.Role == SafeValue(report.Role)
        && report.Version == SafeValue(report.Version)
        && report.ProfileFingerprint.Length == 64
        && report.ProfileFingerprint.All(Uri.IsHexDigit)
        && report.Events.Length <= 256
        && report.Events.All(x => x.Step == SafeValue(x.Step) && x.Operation == SafeValue(x.Operation)
            && (x.ChildKind is null || x.ChildKind == SafeValue(x.ChildKind)))
        && new[]{"machine","user","temporary","program-files","other"}.Contains(report.WorkingDirectoryCategory);

    private static string[] FixedRoots() => [
        Root(Environment.SpecialFolder.CommonApplicationData),
        Root(Environment.SpecialFolder.LocalApplicationData)];
    private static string Root(Environment.SpecialFolder folder)
        => Path.Combine(Environment.GetFolderPath(folder), "Minovel", "InstallerEvidence", "ProcessLinks");
    private static string[] RootsForCurrentProcess()
        => IsElevated() ? FixedRoots()
            : [Root(Environment.SpecialFolder.LocalApplicationData)];
    /// <summary>
    /// The reparse check runs before and after creation, since CreateDirectory may create parts of
    /// the path in between.
    /// </summary>
    private static string CreateProtectedDirectory(string root, Guid correlation, Guid run)
    {
        RequireNoReparse(root);
        Directory.CreateDirectory(root);
        RequireNoReparse(root);
        var directory = Path.Combine(root, $"{correlation:N}-{run:N}");
        var security = new DirectorySecurity();
        // Inherited rules are removed, so only the current user, Administrators and SYSTEM get
        // access; Distinct drops the duplicate when the user is SYSTEM.
        security.SetAccessRuleProtection(true, false);
        using var identity = WindowsIdentity.GetCurrent();
        foreach (var sid in new[] { identity.User!, new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null),
            new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null) }.Distinct())
            security.AddAccessRule(new FileSystemAccessRule(sid, FileSystemRights.FullControl,
                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.None, AccessControlType.Allow));
        // The rules apply at creation time, so the directory never exists with inherited
        // permissions.
        security.CreateDirectory(directory);
        return directory;
    }
    private static void RequireNoReparse(string path)
    {
        // Walks from the full path up through every ancestor until GetDirectoryName returns null
        // at the root; parts that do not exist yet are skipped.
        for (var current = Path.GetFullPath(path); current is not null; current = Path.GetDirectoryName(current))
        {
            if ((Directory.Exists(current) || File.Exists(current))
                && (File.GetAttributes(current) & FileAttributes.ReparsePoint) != 0)
                throw new IOException("Diagnostic reparse path rejected.");
        }
    }
    /// <summary>
    /// Example: "setup.main" is kept, while "a/b" or a 97-character name becomes "unknown".
    /// </summary>
    private static string SafeValue(string value)
        => value.Length <= 96 && value.All(c => char.IsAsciiLetterOrDigit(c) || c is '-' or '.' or '_') ? value : "unknown";
    /// <summary>
    /// A Win32Exception yields its native error code; any other exception yields its HResult.
    /// </summary>
    private static int ErrorCode(Exception error) => error is System.ComponentModel.Win32Exception c ? c.NativeErrorCode : error.HResult;
    private static bool IsStorageError(Exception error) => error is IOException or UnauthorizedAccessException or System.Security.SecurityException;
    private static bool IsElevated()
    {
        using var identity = WindowsIdentity.GetCurrent();
        return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
    }
    /// <summary>
    /// Order matters: the machine data and user profile roots are checked before the temp path, so
    /// a temp directory inside the user profile is reported as "user".
    /// </summary>
    private static string DirectoryCategory(string path)
    {
        // Matching needs the exact root or the root plus a separator, so a sibling such as a
        // longer folder name sharing the prefix does not match.
        foreach (var (folder, value) in new[] {
            (Environment.SpecialFolder.CommonApplicationData, "machine"),
            (Environment.SpecialFolder.UserProfile, "user"), (Environment.SpecialFolder.ProgramFiles, "program-files") })
        {
            var root = Environment.GetFolderPath(folder);
            if (!string.IsNullOrEmpty(root) && (path.Equals(root, StringComparison.OrdinalIgnoreCase)
                || path.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase)))
                return value;
        }
        return path.StartsWith(Path.GetTempPath(), StringComparison.OrdinalIgnoreCase) ? "temporary" : "other";
    }
    /// <summary>
    /// Mirrors the basic process information record; only ParentPid is read.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)] private struct ProcessBasicInformation
    { public nint Reserved1; public nint Peb; public nint Reserved2; public nint Reserved3; public nint Pid; public nint ParentPid; }
    [DllImport("ntdll.dll")]
    private static extern int NtQueryInformationProcess(nint process, int informationClass, out ProcessBasicInformation info, int size, out int returned);
    private static int? ReadParentPid()
    {
        try
        {
            // Information class 0 fills the structure above; a nonzero status, or a parent id that
            // does not fit in int, gives null.
            return NtQueryInformationProcess(Process.GetCurrentProcess().Handle, 0,
                out var info, Marshal.SizeOf<ProcessBasicInformation>(), out _) == 0 ? checked((int)info.ParentPid) : null;
        }
        catch (Exception ex) when (ex is System.ComponentModel.Win32Exception or OverflowException) { return null; }
    }
    public void Dispose()
    {
        // Records "process-unfinished" only when no exit was recorded; completed stays false, so
        // the report is left out of exports.
        if (!closed) { closed = true; Record("process-unfinished"); }
        // Clears Current only if it still points here, so disposing an older instance does not
        // detach a newer one.
        if (ReferenceEquals(Current, this)) Current = null;
    }

    /// <summary>
    /// Serialized with camelCase names through JsonOptions, which must match the options used to
    /// read reports back during export.
    /// </summary>
    private sealed record ProcessEvent(DateTimeOffset AtUtc, string Step, string Operation, int? ChildPid, string? ChildKind, int? Code);
    private sealed record ProcessReport(string Schema, Guid CorrelationId, Guid ProcessRunId, string? EvidenceRunId, string Role, string Version, int Pid,
        int? ParentPid, bool Elevated, string ProfileFingerprint, string WorkingDirectoryCategory, int? FirstErrorCode, int? StorageErrorCode,
        bool Completed, ProcessEvent[] Events);
}
