/*
 * Records and rechecks what a setup UI approved: the install plan, the options JSON and, for some
 * plans, a protected SQL input, each pinned by byte length and SHA-256. All artifact paths are
 * derived from the directory of a fully qualified approval.json path. Create hashes the supplied
 * bytes and immediately runs Validate, so a new approval must already pass the same checks a later
 * consumer applies before receiving the parsed plan.
 */
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace Minovel.OS.Contracts.Installation;

public sealed record SetupUiPlanApproval
{
    public const string ResultFileName = "approval.json"; public const string PlanFileName = "approved.infinst";
    public const string WorkingFileName = "working.infinst"; public const string OptionsFileName = "setup-ui-options.json";
    public const string SqlFileName = "sql-protected-input.bin";

    public int SchemaVersion { get; init; } = 1;
    public string PlanPath { get; init; } = "";
    public long PlanLength { get; init; }
    public string PlanSha256 { get; init; } = "";
    public string InstallMode { get; init; } = "";
    public string ProfileId { get; init; } = "";
    public long OptionsLength { get; init; }
    public string OptionsSha256 { get; init; } = "";
    public long? ProtectedSqlInputLength { get; init; }
    public string? ProtectedSqlInputSha256 { get; init; }

    /// <summary>
    /// Example: C:\x\approval.json gives C:\x, so the plan is C:\x\approved.infinst, and the
    /// options and SQL input sit under C:\x\setup-state. Any other file name, a relative path or
    /// blank input throws.
    /// </summary>
    public static string DirectoryFor(string resultPath)
    {
        if (string.IsNullOrWhiteSpace(resultPath) || !Path.IsPathFullyQualified(resultPath) ||
            !Path.GetFileName(resultPath).Equals(ResultFileName, StringComparison.OrdinalIgnoreCase))
            throw new ArgumentException("A jóváhagyási eredményhez teljes approval.json fájlútvonal szükséges.");
        return Path.GetDirectoryName(Path.GetFullPath(resultPath))!;
    }
    public static string PlanFor(string resultPath) => Path.Combine(DirectoryFor(resultPath), PlanFileName);
    public static string OptionsFor(string resultPath) => Path.Combine(DirectoryFor(resultPath), "setup-state", OptionsFileName);
    public static string SqlFor(string resultPath) => Path.Combine(DirectoryFor(resultPath), "setup-state", SqlFileName);
    /// <summary>
    /// Produces uppercase hex, and CheckBytes compares hashes ordinally, so a stored lowercase hash
    /// would not match.
    /// </summary>
    public static string Hash(byte[] bytes) => Convert.ToHexString(SHA256.HashData(bytes));
    public static SetupUiPlanApproval Create(string resultPath, byte[] planBytes, byte[] optionsBytes,
        byte[]? protectedSqlBytes)
    {
        var plan = Parse(planBytes);
        var approval = new SetupUiPlanApproval
        {
            PlanPath = PlanFor(resultPath), PlanLength = planBytes.Length, PlanSha256 = Hash(planBytes),
            InstallMode = plan.Install.InstallMode, ProfileId = plan.Install.ProfileId,
            OptionsLength = optionsBytes.Length, OptionsSha256 = Hash(optionsBytes),
            ProtectedSqlInputLength = protectedSqlBytes?.Length,
            ProtectedSqlInputSha256 = protectedSqlBytes is null ? null : Hash(protectedSqlBytes)
        };
        approval.Validate(resultPath, planBytes, optionsBytes, protectedSqlBytes);
        return approval;
    }

    /// <summary>
    /// Checks run in this order: schema and plan location, plan and options bytes, options root
    /// being a JSON object, install mode and profile matching the parsed plan, then the SQL input.
    /// The first mismatch throws InvalidDataException. The recorded plan path must resolve to the
    /// plan beside resultPath, which ties the approval to its own directory.
    /// </summary>
    public InstallPlan Validate(string resultPath, byte[] planBytes, byte[] optionsBytes, byte[]? protectedSqlBytes)
    {
        if (SchemaVersion != 1 || !Path.IsPathFullyQualified(PlanPath) ||
            !Path.GetFullPath(PlanPath).Equals(PlanFor(resultPath), StringComparison.OrdinalIgnoreCase))
            throw new InvalidDataException("A jóváhagyott telepítési terv helye vagy sémája eltér.");
        CheckBytes(planBytes, PlanLength, PlanSha256); CheckBytes(optionsBytes, OptionsLength, OptionsSha256);
        using var options = JsonDocument.Parse(optionsBytes);
        if (options.RootElement.ValueKind != JsonValueKind.Object)
            throw new InvalidDataException("A jóváhagyott telepítési beállítások hiányosak.");
        var plan = Parse(planBytes);
        if (!string.Equals(InstallMode, plan.Install.InstallMode, StringComparison.Ordinal) ||
            !string.Equals(ProfileId, plan.Install.ProfileId, StringComparison.Ordinal))
            throw new InvalidDataException("A jóváhagyott telepítési szerepkör eltér a tervtől.");
        // SQL input is required only for non-client installs in remote-server SQL mode. For
        // example, mode server with remote-server needs it, while a client install must have none.
        // The bytes, stored length and stored hash must be all present or all absent.
        var needsSql = !plan.Install.InstallMode.Equals("client", StringComparison.OrdinalIgnoreCase) &&
                       plan.SQL.SqlMode.Equals("remote-server", StringComparison.OrdinalIgnoreCase);
        if (needsSql != (protectedSqlBytes is not null) ||
            needsSql != ProtectedSqlInputLength.HasValue || needsSql != (ProtectedSqlInputSha256 is not null))
            throw new InvalidDataException("A jóváhagyott terv védett SQL-átadása hiányzik vagy nem ehhez a tervhez tartozik.");
        if (protectedSqlBytes is not null)
            CheckBytes(protectedSqlBytes, ProtectedSqlInputLength!.Value, ProtectedSqlInputSha256!);
        return plan;
    }

    /// <summary>
    /// A zero or negative recorded length fails, so empty plan, options or SQL input is never
    /// accepted.
    /// </summary>
    private static void CheckBytes(byte[] bytes, long length, string hash)
    {
        if (length <= 0 || bytes.Length != length || !Hash(bytes).Equals(hash, StringComparison.Ordinal))
            throw new InvalidDataException("A jóváhagyott telepítési átadás hiányos vagy megváltozott. A telepítés nem folytatható.");
    }

    private static InstallPlan Parse(byte[] bytes)
    {
        // A leading byte order mark is stripped before parsing, and a parse that reports failure
        // or yields no plan throws.
        var result = new InfinstParser().Parse(Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'));
        if (!result.Succeeded || result.Plan is null) throw new InvalidDataException("A jóváhagyott telepítési terv nem olvasható.");
        return result.Plan;
    }
}
