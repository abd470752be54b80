/*
 * Checks an installation plan without changing the machine and returns one diagnostic per check in
 * a fixed order: the OS service port, then the SQL Server port, then the firewall allowlist. Each
 * check helper appends exactly one entry to a shared list, so the result always holds three
 * checks. Port checks call the injected availability checker only when the plan requires the check
 * and a port is given. The firewall check looks only at plan strings.
 */
namespace Minovel.OS.Contracts.Installation;

/// <summary>
/// Validates an installer plan without performing environment changes.
/// </summary>
public sealed class InstallPlanPreflightValidator
{
    /// <summary>
    /// Used only by CheckPortIfRequired, and only when a port check is required and a port is
    /// present.
    /// </summary>
    private IInstallationPortAvailabilityChecker _portAvailabilityChecker;

    /// <summary>
    /// Initializes a new instance of the <see cref="InstallPlanPreflightValidator"/> class.
    /// </summary>
    /// <param name="portAvailabilityChecker">Port availability abstraction.</param>
    public InstallPlanPreflightValidator(IInstallationPortAvailabilityChecker portAvailabilityChecker)
    {
        _portAvailabilityChecker = portAvailabilityChecker;
    }

    /// <summary>
    /// Validates required preflight conditions for an installation plan.
    /// </summary>
    /// <param name="plan">Installation plan to assess.</param>
    /// <returns>A validation result with per-check diagnostics.</returns>
    public InstallPreflightResult Validate(InstallPlan plan)
    {
        ArgumentNullException.ThrowIfNull(plan);

        List<InstallPreflightCheck> checks = [];
        CheckPortIfRequired(checks, InstallationPortPurpose.OsService, plan.OS.Port, plan.OS.BindAddress, plan.OS.RequirePortAvailabilityCheck);
        // Unlike the OS service check, the SQL check passes no bind address, only an empty string.
        CheckPortIfRequired(checks, InstallationPortPurpose.SqlServer, plan.SQL.TargetTcpPort, string.Empty, plan.SQL.RequirePortAvailabilityCheck);
        CheckExplicitFirewallAllowlist(checks, plan);

        return new InstallPreflightResult(checks);
    }

    private static void CheckExplicitFirewallAllowlist(
        List<InstallPreflightCheck> checks,
        InstallPlan plan)
    {
        // Policy names are compared case-insensitively. This policy passes without reading
        // AllowedNetwork, so an empty allowlist is accepted here.
        if (plan.Firewall.Policy.Equals("public-device-approval", StringComparison.OrdinalIgnoreCase))
        {
            checks.Add(InstallPreflightCheck.Passed(
                InstallationPortPurpose.Firewall,
                null,
                "FIREWALL_PUBLIC_DEVICE_APPROVAL",
                "Gépazonosítós kliensengedélyezés: fix kliens IP allowlist nem szükséges."));
            return;
        }

        // Any policy other than the two named ones yields Skipped rather than Failed, so the
        // result still gets exactly one firewall entry.
        if (!plan.Firewall.Policy.Equals("server-explicit", StringComparison.OrdinalIgnoreCase))
        {
            checks.Add(InstallPreflightCheck.Skipped(
                InstallationPortPurpose.Firewall,
                null,
                "FIREWALL_ALLOWLIST_NOT_REQUIRED",
                "Explicit szerver tűzfal allowlist nem szükséges ehhez a telepítési tervhez."));
            return;
        }

        // Trimming makes a whitespace-only value count as empty, and the success message shows the
        // trimmed text.
        string allowedNetwork = plan.Firewall.AllowedNetwork.Trim();
        if (LooksLikeFirewallRemoteAddresses(allowedNetwork))
        {
            checks.Add(InstallPreflightCheck.Passed(
                InstallationPortPurpose.Firewall,
                null,
                "FIREWALL_ALLOWLIST_CONFIGURED",
                $"Explicit szerver tűzfal allowlist beállítva: {allowedNetwork}."));
            return;
        }

        checks.Add(InstallPreflightCheck.Failed(
            InstallationPortPurpose.Firewall,
            null,
            "FIREWALL_ALLOWLIST_MISSING",
            "Explicit szerver tűzfal allowlist házirendnél meg kell adni az engedélyezett kliens IP címet vagy CIDR tartományt."));
    }

    private static bool LooksLikeFirewallRemoteAddresses(string value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return false;
        }

        if (value.Equals("LocalSubnet", StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }

        return value.Any(char.IsDigit)
            && value.All(static character => char.IsAsciiLetterOrDigit(character) || character is ' ' or ',' or '-' or '.' or '/' or ':' or '_');
    }

    private void CheckPortIfRequired(
        List<InstallPreflightCheck> checks,
        InstallationPortPurpose purpose,
        int? port,
        string bindAddress,
        bool isRequired)
    {
        // When the check is not required, the result is Skipped even if the port is null, and the
        // port is recorded as given.
        if (!isRequired)
        {
            checks.Add(InstallPreflightCheck.Skipped(purpose, port, "PORT_CHECK_NOT_REQUIRED", $"{FormatPurpose(purpose)} portellenőrzés nem szükséges a telepítési terv szerint."));
            return;
        }

        // A required check with no port fails here without calling the checker.
        if (port is null)
        {
            checks.Add(InstallPreflightCheck.Failed(purpose, null, "PORT_MISSING", $"{FormatPurpose(purpose)} portellenőrzés szükséges, de nincs port megadva."));
            return;
        }

        InstallationPortAvailabilityResult result = _portAvailabilityChecker.CheckTcpPort(
            new InstallationPortAvailabilityRequest(purpose, port.Value, bindAddress));

        if (result.IsAvailable)
        {
            checks.Add(InstallPreflightCheck.Passed(purpose, port, "PORT_AVAILABLE", $"{FormatPurpose(purpose)} port szabad: {port.Value}."));
            return;
        }

        // Listeners are joined with commas. An empty list is replaced by a fixed placeholder text,
        // so the message never ends in empty parentheses.
        string listeners = result.ActiveListeners.Count == 0 ? "nincs részletes folyamatinformáció" : string.Join(", ", result.ActiveListeners);
        checks.Add(InstallPreflightCheck.Failed(purpose, port, "PORT_IN_USE", $"{FormatPurpose(purpose)} port már foglalt: {port.Value} ({listeners})."));
    }

    private static string FormatPurpose(InstallationPortPurpose purpose)
    {
        // Any enum value not listed falls back to its ToString name, so a new purpose still gets a
        // label.
        return purpose switch
        {
            InstallationPortPurpose.OsService => "OS szolgáltatás",
            InstallationPortPurpose.SqlServer => "SQL Server",
            InstallationPortPurpose.DotNetDesktopRuntime => ".NET Desktop Runtime",
            InstallationPortPurpose.PdfReader => "PDF olvasó",
            InstallationPortPurpose.Firewall => "Tűzfal",
            _ => purpose.ToString()
        };
    }
}
