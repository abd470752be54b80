namespace Minovel.OS.Contracts.Installation;

/// <summary>
/// Derives a client install plan from a server plan; client settings override server values only
/// when non-blank.
/// </summary>
public sealed class ClientBootstrapInfinstFactory
{
    public InstallPlan CreatePlan(InstallPlan serverPlan, ClientBootstrapInfinstOptions options)
    {
        ArgumentNullException.ThrowIfNull(serverPlan);
        ArgumentNullException.ThrowIfNull(options);

        // The resolved endpoint feeds both the plan and the display-name fallback.
        var endpoint = string.IsNullOrWhiteSpace(options.Endpoint)
            ? serverPlan.OS.Endpoint
            : options.Endpoint;
        // A non-blank thumbprint from either source switches certificate mode to pinned-thumbprint
        // below.
        var thumbprint = string.IsNullOrWhiteSpace(options.CertificateThumbprint)
            ? serverPlan.OS.CertificateThumbprint
            : options.CertificateThumbprint;
        // Display name comes from options, else the resolved endpoint host, else the server
        // endpoint host, else empty.
        var osServerDisplayName = ResolveOsServerDisplayName(
            options.OsServerDisplayName,
            endpoint,
            serverPlan.OS.Endpoint);

        // Case-insensitive keys so readers can look up sections and keys in any case.
        var sections = new Dictionary<string, IReadOnlyDictionary<string, string>>(StringComparer.OrdinalIgnoreCase)
        {
            ["ClientBootstrap"] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                ["OsServerDisplayName"] = osServerDisplayName,
                ["OsServerId"] = options.OsServerId,
                ["GeneratedFromProfile"] = serverPlan.Install.ProfileId
            }
        };

        // Client plans never bind, open SQL ports or expose the machine publicly; these values are
        // fixed regardless of the server plan.
        return new InstallPlan
        {
            File = new InfinstFileInfo
            {
                FileFormat = string.IsNullOrWhiteSpace(serverPlan.File.FileFormat)
                    ? "MinovelInstall"
                    : serverPlan.File.FileFormat,
                SchemaVersion = serverPlan.File.SchemaVersion == 0 ? 1 : serverPlan.File.SchemaVersion,
                CreatedAt = options.CreatedAt,
                GeneratedBy = string.IsNullOrWhiteSpace(options.GeneratedBy)
                    ? "Minovel.OS.Configurator"
                    : options.GeneratedBy,
                EnvironmentId = string.IsNullOrWhiteSpace(options.EnvironmentId)
                    ? serverPlan.File.EnvironmentId
                    : options.EnvironmentId
            },
            Install = new InstallPlanSettings
            {
                SetupLevel = string.IsNullOrWhiteSpace(options.SetupLevel)
                    ? "basic-auto"
                    : options.SetupLevel,
                InstallMode = "client",
                ProfileId = "client",
                ApplyMode = string.IsNullOrWhiteSpace(options.ApplyMode)
                    ? "offer"
                    : options.ApplyMode,
                StrictMode = serverPlan.Install.StrictMode,
                UpdateChannel = serverPlan.Install.UpdateChannel
            },
            Module = new ModuleInstallPlan
            {
                TargetModule = serverPlan.Module.TargetModule,
                RequiredModuleVersion = serverPlan.Module.RequiredModuleVersion,
                RequiredOsVersion = serverPlan.Module.RequiredOsVersion,
                InstallOnThisMachine = true
            },
            OS = new OsInstallPlan
            {
                OsServerPlacement = string.IsNullOrWhiteSpace(options.OsServerPlacement)
                    ? ResolveClientOsServerPlacement(serverPlan)
                    : options.OsServerPlacement,
                ServiceMode = "client-agent",
                Endpoint = endpoint,
                BindAddress = string.Empty,
                Port = serverPlan.OS.Port,
                RequirePortAvailabilityCheck = false,
                CertificateMode =
                    string.IsNullOrWhiteSpace(thumbprint)
                        ? serverPlan.OS.CertificateMode
                        : "pinned-thumbprint",
                CertificateThumbprint = thumbprint
            },
            SQL = new SqlInstallPlan
            {
                SqlMode = "server-managed",
                InstanceName = serverPlan.SQL.InstanceName,
                TcpEnabled = false,
                TargetTcpPort = null,
                RequirePortAvailabilityCheck = false,
                FactorySqlCredentialProfile = string.Empty,
                SqlPasswordMode = "not-needed-on-client",
                RestoreAdminConnectionMode = "server-managed",
                RestoreAdminCredentialProfile = string.Empty
            },
            Firewall = new FirewallInstallPlan
            {
                Policy = "client-only",
                AllowedNetwork = string.Empty
            },
            Connectivity = CreateClientConnectivity(serverPlan, options),
            Security = new SecurityInstallPlan
            {
                RequireTls = serverPlan.Security.RequireTls,
                AllowPublicInternetExposure = false
            },
            Validation = new ValidationInstallPlan
            {
                RunPostInstallCheck = true,
                CreateSupportPackageOnFailure = true
            },
            Sections = sections
        };
    }

    /// <summary>
    /// Same plan as CreatePlan, serialized as text.
    /// </summary>
    public string CreateText(InstallPlan serverPlan, ClientBootstrapInfinstOptions options)
    {
        return new InfinstTextWriter().Write(CreatePlan(serverPlan, options));
    }

    /// <summary>
    /// Server placement is kept when set, else "lan-server".
    /// </summary>
    private static string ResolveClientOsServerPlacement(InstallPlan serverPlan)
    {
        if (!string.IsNullOrWhiteSpace(serverPlan.OS.OsServerPlacement))
        {
            return serverPlan.OS.OsServerPlacement;
        }

        return "lan-server";
    }

    private static string ResolveOsServerDisplayName(
        string configuredDisplayName,
        string endpoint,
        string fallbackEndpoint)
    {
        if (!string.IsNullOrWhiteSpace(configuredDisplayName))
        {
            return configuredDisplayName;
        }

        if (TryResolveEndpointHost(endpoint, out var endpointHost))
        {
            return endpointHost;
        }

        return TryResolveEndpointHost(fallbackEndpoint, out var fallbackHost)
            ? fallbackHost
            : string.Empty;
    }

    /// <summary>
    /// Only absolute URIs with a host count; "host:8080" without a scheme does not yield a host
    /// here.
    /// </summary>
    private static bool TryResolveEndpointHost(string endpoint, out string host)
    {
        host = string.Empty;
        if (string.IsNullOrWhiteSpace(endpoint)
            || !Uri.TryCreate(endpoint, UriKind.Absolute, out var uri)
            || string.IsNullOrWhiteSpace(uri.Host))
        {
            return false;
        }

        host = uri.Host;
        return true;
    }

    /// <summary>
    /// Unknown or blank server modes fall back to "direct" with all other fields at defaults.
    /// </summary>
    private static ConnectivityInstallPlan CreateClientConnectivity(
        InstallPlan serverPlan,
        ClientBootstrapInfinstOptions options)
    {
        var mode = string.IsNullOrWhiteSpace(serverPlan.Connectivity.Mode)
            ? "direct"
            : serverPlan.Connectivity.Mode;
        // VPN name and expected network prefer client options, else the server plan.
        if (mode.Equals("vpn-existing", StringComparison.OrdinalIgnoreCase))
        {
            return new ConnectivityInstallPlan
            {
                Mode = "vpn-existing",
                VpnRequired = true,
                VpnConnectionName = string.IsNullOrWhiteSpace(options.VpnConnectionName)
                    ? serverPlan.Connectivity.VpnConnectionName
                    : options.VpnConnectionName,
                ExpectedNetwork = string.IsNullOrWhiteSpace(options.ExpectedNetwork)
                    ? serverPlan.Connectivity.ExpectedNetwork
                    : options.ExpectedNetwork
            };
        }

        // Device-approval mode clears the expected network and skips public IP discovery, since
        // access is approved per device rather than per address.
        if (mode.Equals("public-ip-allowlist", StringComparison.OrdinalIgnoreCase)
            || mode.Equals("public-device-approval", StringComparison.OrdinalIgnoreCase))
        {
            var deviceApproval = mode.Equals(
                "public-device-approval",
                StringComparison.OrdinalIgnoreCase);
            return new ConnectivityInstallPlan
            {
                Mode = deviceApproval ? "public-device-approval" : "public-ip-allowlist",
                ExpectedNetwork = deviceApproval
                    ? string.Empty
                    : string.IsNullOrWhiteSpace(options.ExpectedNetwork)
                        ? serverPlan.Connectivity.ExpectedNetwork
                        : options.ExpectedNetwork,
                ClientPublicIpDiscoveryRequired = !deviceApproval,
                ClientPublicIpRegistrationMode = string.IsNullOrWhiteSpace(serverPlan.Connectivity.ClientPublicIpRegistrationMode)
                    ? deviceApproval ? "first-connect-admin-approval" : "manual-server-approval"
                    : serverPlan.Connectivity.ClientPublicIpRegistrationMode
            };
        }

        return new ConnectivityInstallPlan
        {
            Mode = "direct"
        };
    }
}
