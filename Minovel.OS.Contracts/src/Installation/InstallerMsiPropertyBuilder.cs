/*
 * Turns an install plan into the named string properties passed to the OS MSI, resolving each
 * value from the plan with fallbacks to fixed defaults. BuildOsMsiProperties is the single entry
 * point. The install-root helpers look for an earlier install in the local machine registry and
 * otherwise fall back to a folder under Program Files; the other helpers work from the plan alone.
 * Client detection drives most decisions: a client install disables SQL Express, the service host
 * and parameterization, and forces client-only firewall values, the client profile and no public
 * endpoint.
 */
using System.Runtime.Versioning;

namespace Minovel.OS.Contracts.Installation;

public sealed class InstallerMsiPropertyBuilder
{
    private const string DefaultInstallRootName = "Infotéka";
    /// <summary>
    /// Written as-is to the shared data root property; unlike the install root it is never looked
    /// up.
    /// </summary>
    private const string DefaultSharedDataRootPath = @"C:\Infotéka\Adatmentés";
    /// <summary>
    /// Subkeys under HKEY_LOCAL_MACHINE whose InstallPath value is read, in both the 64-bit and
    /// 32-bit views, to reuse an earlier install root.
    /// </summary>
    private const string MinovelOsProductRegistryPath = @"Software\MinovelSoftware\MinovelOS";
    private const string MinovelEvatProductRegistryPath = @"Software\MinovelSoftware\MinovelEVAT";

    /// <summary>
    /// The dictionary built from the resulting set matches these names ignoring case.
    /// </summary>
    public const string OsServicePortProperty = "OS_SERVICE_PORT";
    public const string OsBindAddressProperty = "OS_BIND_ADDRESS";
    public const string OsPublicEndpointProperty = "OS_PUBLIC_ENDPOINT";
    public const string OsFirewallPolicyProperty = "OS_FIREWALL_POLICY";
    public const string OsFirewallRemoteAddressesProperty = "OS_FIREWALL_REMOTE_ADDRESSES";
    public const string SqlFirewallPolicyProperty = "SQL_FIREWALL_POLICY";
    public const string SqlTcpPortProperty = "SQL_TCP_PORT";
    public const string SqlBrowserUdpPortProperty = "SQL_BROWSER_UDP_PORT";
    public const string SqlCompatibilityTcpPortProperty = "SQL_COMPAT_TCP_PORT";
    public const string ConfigureSqlTcpPortProperty = "CONFIGURE_SQL_TCP_PORT";
    public const string InstallSqlExpressProperty = "INSTALL_SQL_EXPRESS";
    public const string InstallOsServiceHostProperty = "INSTALL_OS_SERVICEHOST";
    public const string InstallParameterizationServiceProperty = "INSTALL_PARAMETERIZATION_SERVICE";
    public const string InstallEvatOnThisMachineProperty = "INSTALL_EVAT_ON_THIS_MACHINE";
    public const string InstallAdobeReaderProperty = "INSTALL_ADOBE_READER";
    public const string OsDeploymentProfileProperty = "OS_DEPLOYMENT_PROFILE";
    public const string AdobeReaderDownloadUrlProperty = "ADOBE_READER_DOWNLOAD_URL";
    public const string AdobeReaderInstallArgumentsProperty = "ADOBE_READER_INSTALL_ARGUMENTS";
    public const string SqlInstanceExistsProperty = "SQL_INSTANCE_EXISTS";
    public const string SqlInstanceNameProperty = "SQL_INSTANCE_NAME";
    public const string SqlDataSourceProperty = "SQL_DATA_SOURCE";
    public const string OsDatabaseNameProperty = "OS_DB_NAME";
    public const string SharedDataRootProperty = "MINOVEL_SHARED_DATA_ROOT";
    public const string MinovelInstallRootProperty = "MINOVEL_INSTALL_ROOT";
    public const string OsInstallFolderProperty = "OS_INSTALLFOLDER";
    public const string EvatInstallFolderProperty = "EVAT_INSTALLFOLDER";
    public const string OsServiceDirectoryProperty = "OS_SERVICE_DIR";

    public InstallerMsiPropertySet BuildOsMsiProperties(InstallPlan plan)
    {
        ArgumentNullException.ThrowIfNull(plan);

        // List order is the order of NAME=value pairs on the command line, and numbers use the
        // invariant culture so no locale separators appear. The SQL TCP port flag and the SQL
        // Express flag share one check, so they are always equal; the service host flag is the
        // inverse of client detection, e.g. InstallMode "client" gives INSTALL_SQL_EXPRESS=0 and
        // INSTALL_OS_SERVICEHOST=0. Each of the last four entries resolves the install root
        // separately, repeating the registry lookup.
        var properties = new List<InstallerMsiProperty>
        {
            new(OsServicePortProperty, ResolveOsServicePort(plan).ToString(System.Globalization.CultureInfo.InvariantCulture)),
            new(OsBindAddressProperty, ResolveOsBindAddress(plan)),
            new(OsPublicEndpointProperty, ResolveOsPublicEndpoint(plan)),
            new(OsFirewallPolicyProperty, ResolveOsFirewallPolicy(plan)),
            new(OsFirewallRemoteAddressesProperty, ResolveOsFirewallRemoteAddresses(plan)),
            new(SqlFirewallPolicyProperty, ResolveSqlFirewallPolicy(plan)),
            new(SqlTcpPortProperty, ResolveSqlTcpPort(plan).ToString(System.Globalization.CultureInfo.InvariantCulture)),
            new(SqlBrowserUdpPortProperty, InstallationDefaults.SqlBrowserUdpPort.ToString(System.Globalization.CultureInfo.InvariantCulture)),
            new(SqlCompatibilityTcpPortProperty, InstallationDefaults.SqlCompatibilityTcpPort.ToString(System.Globalization.CultureInfo.InvariantCulture)),
            new(ConfigureSqlTcpPortProperty, RequiresSqlExpress(plan) ? "1" : "0"),
            new(InstallSqlExpressProperty, RequiresSqlExpress(plan) ? "1" : "0"),
            new(InstallOsServiceHostProperty, IsClientInstall(plan) ? "0" : "1"),
            new(InstallParameterizationServiceProperty, RequiresParameterizationService(plan) ? "1" : "0"),
            new(InstallEvatOnThisMachineProperty, plan.Module.InstallOnThisMachine ? "1" : "0"),
            new(InstallAdobeReaderProperty, RequiresPdfReader(plan) ? "1" : "0"),
            new(OsDeploymentProfileProperty, ResolveOsDeploymentProfile(plan)),
            new(AdobeReaderDownloadUrlProperty, ResolvePdfReaderDownloadUrl(plan)),
            new(AdobeReaderInstallArgumentsProperty, ResolvePdfReaderInstallArguments(plan)),
            new(SqlInstanceExistsProperty, "0"),
            new(SqlInstanceNameProperty, ResolveSqlInstanceName(plan)),
            new(SqlDataSourceProperty, ResolveSqlDataSource(plan)),
            new(OsDatabaseNameProperty, string.IsNullOrWhiteSpace(plan.SQL.DatabaseName) ? "MinovelOS" : plan.SQL.DatabaseName.Trim()),
            new(SharedDataRootProperty, DefaultSharedDataRootPath),
            new(MinovelInstallRootProperty, ResolveDefaultInstallRootPath()),
            new(OsInstallFolderProperty, ResolveDefaultOsInstallFolder()),
            new(EvatInstallFolderProperty, ResolveDefaultEvatInstallFolder()),
            new(OsServiceDirectoryProperty, Path.Combine(ResolveDefaultOsInstallFolder(), "service"))
        };

        return new InstallerMsiPropertySet { Properties = properties };
    }

    private static int ResolveOsServicePort(InstallPlan plan)
        => plan.OS.Port ?? InstallationDefaults.OsServicePort;

    private static string ResolveOsBindAddress(InstallPlan plan)
    {
        if (!string.IsNullOrWhiteSpace(plan.OS.BindAddress))
        {
            return plan.OS.BindAddress.Trim();
        }

        // Without an explicit address, server mode listens on all IPv4 interfaces and every other
        // mode, client-agent included, only on localhost.
        return plan.OS.ServiceMode.Equals("server", StringComparison.OrdinalIgnoreCase)
            ? "0.0.0.0"
            : "localhost";
    }

    private static string ResolveOsPublicEndpoint(InstallPlan plan)
    {
        if (IsClientInstall(plan) || string.IsNullOrWhiteSpace(plan.OS.Endpoint))
        {
            return string.Empty;
        }

        var endpoint = plan.OS.Endpoint.Trim();

        // A value that is not an absolute URI is passed through trimmed, without port rewriting.
        if (!Uri.TryCreate(endpoint, UriKind.Absolute, out var uri))
        {
            return endpoint;
        }

        // A loopback endpoint is dropped for the client-server profile as unusable from other
        // machines; a single-machine install keeps it.
        if (IsLocalHost(uri.Host)
            && ResolveOsDeploymentProfile(plan).Equals("client-server", StringComparison.OrdinalIgnoreCase))
        {
            return string.Empty;
        }

        var port = ResolveOsServicePort(plan);

        if (uri.Port == port)
        {
            return uri.GetLeftPart(UriPartial.Authority);
        }

        var uriBuilder = new UriBuilder(uri)
        {
            Port = port,
            Path = string.Empty,
            Query = string.Empty,
            Fragment = string.Empty
        };

        return uriBuilder.Uri.GetLeftPart(UriPartial.Authority);
    }

    /// <summary>
    /// Only these exact spellings count as loopback; other 127.x addresses do not match. Uri.Host
    /// keeps the brackets of an IPv6 address.
    /// </summary>
    private static bool IsLocalHost(string host)
        => host.Equals("localhost", StringComparison.OrdinalIgnoreCase)
            || host.Equals("127.0.0.1", StringComparison.OrdinalIgnoreCase)
            || host.Equals("[::1]", StringComparison.OrdinalIgnoreCase);

    private static string ResolveOsDeploymentProfile(InstallPlan plan)
    {
        if (IsClientInstall(plan))
        {
            return "client";
        }

        // Any of the three fields containing "server" anywhere, ignoring case, selects
        // client-server; ProfileId "school-server-test" does so even with a non-server
        // ServiceMode.
        return plan.OS.ServiceMode.Equals("server", StringComparison.OrdinalIgnoreCase)
            || plan.Install.ProfileId.Contains("server", StringComparison.OrdinalIgnoreCase)
            || plan.OS.OsServerPlacement.Contains("server", StringComparison.OrdinalIgnoreCase)
                ? "client-server"
                : "single-machine";
    }

    private static bool RequiresParameterizationService(InstallPlan plan)
    {
        if (IsClientInstall(plan))
        {
            return false;
        }

        // Substring match, so an EnvironmentId such as "pilot-test" counts as a test setup.
        var isTest = plan.Install.ProfileId.Contains("test", StringComparison.OrdinalIgnoreCase)
            || plan.File.EnvironmentId.Contains("test", StringComparison.OrdinalIgnoreCase);

        if (!isTest || !plan.Sections.TryGetValue("Parameterization", out var section))
        {
            return false;
        }

        // Enabled must be "1" or parse as true; bool.TryParse ignores case, so "TRUE" counts while
        // "yes" or a missing key leaves the service off.
        return section.TryGetValue("Enabled", out var value)
            && (value == "1" || bool.TryParse(value, out var parsed) && parsed);
    }

    private static int ResolveSqlTcpPort(InstallPlan plan)
        => plan.SQL.TargetTcpPort ?? InstallationDefaults.SqlServerTcpPort;

    private static string ResolveSqlInstanceName(InstallPlan plan)
    {
        if (!string.IsNullOrWhiteSpace(plan.SQL.InstanceName))
        {
            return plan.SQL.InstanceName.Trim();
        }

        return "MINOVEL_SQL";
    }

    private static string ResolveSqlDataSource(InstallPlan plan)
    {
        if (!RequiresSqlExpress(plan))
        {
            return plan.SQL.DataSource.Trim();
        }

        return $"127.0.0.1,{ResolveSqlTcpPort(plan)}";
    }

    private static bool RequiresSqlExpress(InstallPlan plan)
        => !IsClientInstall(plan)
            && plan.SQL.SqlMode.Equals("express-local", StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// A blank mode resolves to "auto", so the reader is installed unless the mode is "skip" in any
    /// casing.
    /// </summary>
    private static bool RequiresPdfReader(InstallPlan plan)
        => !ResolvePdfReaderMode(plan).Equals("skip", StringComparison.OrdinalIgnoreCase);

    private static string ResolvePdfReaderMode(InstallPlan plan)
    {
        if (!string.IsNullOrWhiteSpace(plan.PdfReader.Mode))
        {
            return plan.PdfReader.Mode.Trim();
        }

        return "auto";
    }

    private static string ResolvePdfReaderDownloadUrl(InstallPlan plan)
    {
        if (!string.IsNullOrWhiteSpace(plan.PdfReader.DownloadUrl))
        {
            return plan.PdfReader.DownloadUrl.Trim();
        }

        return string.Empty;
    }

    private static string ResolvePdfReaderInstallArguments(InstallPlan plan)
    {
        if (!string.IsNullOrWhiteSpace(plan.PdfReader.InstallerArguments))
        {
            return plan.PdfReader.InstallerArguments.Trim();
        }

        return "/sPB /rs /msi EULA_ACCEPT=YES";
    }

    private static string ResolveOsFirewallPolicy(InstallPlan plan)
    {
        if (IsClientInstall(plan))
        {
            return "client-only";
        }

        // Normalize maps blank to "none" and lowercases, so " Local-Subnet " becomes
        // "local-subnet"; an unrecognized value such as "open" falls back to "local-subnet".
        var policy = Normalize(plan.Firewall.Policy);

        return policy is "none"
            or "client-only"
            or "local-only"
            or "local-subnet"
            or "server-explicit"
            or "public-device-approval"
                ? policy
                : "local-subnet";
    }

    private static string ResolveSqlFirewallPolicy(InstallPlan plan)
    {
        if (IsClientInstall(plan))
        {
            return "client-only";
        }

        // Only client detection matters here; every non-client install gets "none" whatever the
        // plan's firewall policy says.
        return "none";
    }

    private static string ResolveOsFirewallRemoteAddresses(InstallPlan plan)
    {
        // Addresses are written only under the server-explicit policy, and a value failing the
        // shape check yields an empty property instead of an error.
        if (!ResolveOsFirewallPolicy(plan).Equals("server-explicit", StringComparison.OrdinalIgnoreCase))
        {
            return string.Empty;
        }

        var value = plan.Firewall.AllowedNetwork.Trim();

        return LooksLikeFirewallRemoteAddresses(value)
            ? value
            : string.Empty;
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
            && value.All(character => char.IsAsciiLetterOrDigit(character)
                || character is ' ' or ',' or '-' or '.' or '/' or ':' or '_');
    }

    /// <summary>
    /// Any one of three signals marks a client install; the firewall policy is compared as raw
    /// text, ignoring case only, not through Normalize.
    /// </summary>
    private static bool IsClientInstall(InstallPlan plan)
        => plan.Install.InstallMode.Equals("client", StringComparison.OrdinalIgnoreCase)
            || plan.OS.ServiceMode.Equals("client-agent", StringComparison.OrdinalIgnoreCase)
            || plan.Firewall.Policy.Equals("client-only", StringComparison.OrdinalIgnoreCase);

    private static string Normalize(string value)
        => string.IsNullOrWhiteSpace(value)
            ? "none"
            : value.Trim().ToLowerInvariant();

    private static string ResolveDefaultInstallRootPath()
    {
        // A root found in the registry wins; otherwise Program Files plus the default folder name.
        return TryResolveExistingInstallRootPath()
            ?? Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
                DefaultInstallRootName);
    }

    private static string? TryResolveExistingInstallRootPath()
    {
        // Off Windows the registry is skipped and the caller uses the Program Files fallback.
        if (!OperatingSystem.IsWindows())
        {
            return null;
        }

        // Search order is the eVAT key before the OS key, each in the 64-bit view before the
        // 32-bit view; the first InstallPath that yields a root wins.
        foreach (var productRegistryPath in new[] { MinovelEvatProductRegistryPath, MinovelOsProductRegistryPath })
        {
            foreach (var registryView in new[] { Microsoft.Win32.RegistryView.Registry64, Microsoft.Win32.RegistryView.Registry32 })
            {
                // Any exception from opening a key or reading a value is swallowed, so the next
                // key and view pair is still tried.
                try
                {
                    using var hive = Microsoft.Win32.RegistryKey.OpenBaseKey(
                        Microsoft.Win32.RegistryHive.LocalMachine,
                        registryView);
                    using var productKey = hive.OpenSubKey(productRegistryPath);

                    // A missing key, a non-string value or a blank path moves on to the next pair.
                    if (productKey?.GetValue("InstallPath") is not string installPath || string.IsNullOrWhiteSpace(installPath))
                    {
                        continue;
                    }

                    var installRoot = TryGetInstallRootFromProductPath(installPath);

                    if (!string.IsNullOrWhiteSpace(installRoot))
                    {
                        return installRoot;
                    }
                }
                catch
                {
                }
            }
        }

        return null;
    }

    private static string? TryGetInstallRootFromProductPath(string installPath)
    {
        string fullPath;

        try
        {
            // Environment variables are expanded before the path is made absolute. Trailing
            // separators are trimmed so GetFileName returns the last folder instead of an empty
            // string, and a path that cannot be resolved gives null.
            fullPath = Path
                .GetFullPath(Environment.ExpandEnvironmentVariables(installPath.Trim()))
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        }
        catch
        {
            return null;
        }

        var folderName = Path.GetFileName(fullPath);

        // A path ending in one of the four product folder names maps to its parent, e.g.
        // "C:\Apps\Minovel OS\" gives "C:\Apps"; this branch does not require the folder to exist.
        if (folderName.Equals("Infotéka eVAT", StringComparison.OrdinalIgnoreCase)
            || folderName.Equals("Minovel eVAT", StringComparison.OrdinalIgnoreCase)
            || folderName.Equals("Infotéka OS", StringComparison.OrdinalIgnoreCase)
            || folderName.Equals("Minovel OS", StringComparison.OrdinalIgnoreCase))
        {
            return Directory.GetParent(fullPath)?.FullName;
        }

        // Any other path is taken as the root itself, but only if that directory exists.
        if (!Directory.Exists(fullPath))
        {
            return null;
        }

        return fullPath;
    }

    private static string ResolveDefaultOsInstallFolder()
    {
        // The product folder name is fixed, so a root found through a "Minovel OS" path still gets
        // this folder name appended.
        return Path.Combine(ResolveDefaultInstallRootPath(), "Infotéka OS");
    }

    private static string ResolveDefaultEvatInstallFolder()
    {
        return Path.Combine(ResolveDefaultInstallRootPath(), "Infotéka eVAT");
    }
}
