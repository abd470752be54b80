/*
 * Derives a client installation plan from a server's installation plan plus caller options, and
 * can render the result as text. An option that is null or blank falls back to the matching server
 * value or to a fixed default. Client-side settings such as install mode, service mode, SQL mode
 * and firewall policy are always fixed values. Helper methods work out the connectivity settings
 * and a display name for the OS server. That name and the server's profile id are also written
 * into a "ClientBootstrap" section.
 */
using System;
using System.Collections.Generic;

namespace Minovel.OS.Contracts.Installation;

public sealed class ClientBootstrapInfinstFactory
{
    public InstallPlan CreatePlan(InstallPlan serverPlan, ClientBootstrapInfinstOptions options)
    {
        ArgumentNullException.ThrowIfNull(serverPlan);
        ArgumentNullException.ThrowIfNull(options);

        // Endpoint and thumbprint are resolved first because the display name, certificate mode
        // and OS section all depend on the resolved values.
        var endpoint = string.IsNullOrWhiteSpace(options.Endpoint) ? serverPlan.OS.Endpoint : options.Endpoint;
        var certificateThumbprint = string.IsNullOrWhiteSpace(options.CertificateThumbprint)
            ? serverPlan.OS.CertificateThumbprint
            : options.CertificateThumbprint;
        // Both endpoints are passed so that the server's endpoint is tried when the chosen one
        // yields no host.
        var osServerDisplayName = ResolveOsServerDisplayName(
            options.OsServerDisplayName,
            endpoint,
            serverPlan.OS.Endpoint);

        // Both section names and key names are looked up without regard to case.
        var sections = new Dictionary<string, IReadOnlyDictionary<string, string>>(StringComparer.OrdinalIgnoreCase)
        {
            ["ClientBootstrap"] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                ["OsServerDisplayName"] = osServerDisplayName,
                ["OsServerId"] = options.OsServerId,
                ["GeneratedFromProfile"] = serverPlan.Install.ProfileId
            }
        };

        // Defaults applied here: a blank file format becomes "MinovelInstall", schema version 0
        // becomes 1, a blank setup level becomes "basic-auto" and a blank apply mode becomes
        // "offer". The certificate mode becomes "pinned-thumbprint" whenever a thumbprint is known
        // from the options or the server. Otherwise the server's certificate mode is kept. Strict
        // mode, update channel, module requirements, port, SQL instance name and the TLS
        // requirement are copied from the server.
        return new InstallPlan
        {
            File = new InfinstFileInfo
            {
                FileFormat = string.IsNullOrWhiteSpace(serverPlan.File.FileFormat) ? "MinovelInstall" : serverPlan.File.FileFormat,
                SchemaVersion = serverPlan.File.SchemaVersion == 0 ? 1 : serverPlan.File.SchemaVersion,
                CreatedAt = options.CreatedAt,
                GeneratedBy = string.IsNullOrWhiteSpace(options.GeneratedBy) ? "Minovel.OS.Configurator" : options.GeneratedBy,
                EnvironmentId = string.IsNullOrWhiteSpace(options.EnvironmentId)
                    ? serverPlan.File.EnvironmentId
                    : options.EnvironmentId
            },
            Install = new InstallPlanSettings
            {
                SetupLevel = string.IsNullOrWhiteSpace(options.SetupLevel) ? "basic-auto" : options.SetupLevel,
                InstallMode = "client",
                ProfileId = "client",
                ApplyMode = string.IsNullOrWhiteSpace(options.ApplyMode) ? "offer" : options.ApplyMode,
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
                CertificateMode = string.IsNullOrWhiteSpace(certificateThumbprint) ? serverPlan.OS.CertificateMode : "pinned-thumbprint",
                CertificateThumbprint = certificateThumbprint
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

    public string CreateText(InstallPlan serverPlan, ClientBootstrapInfinstOptions options)
    {
        // Builds a fresh plan on every call, so it throws on the same null arguments as
        // CreatePlan.
        return new InfinstTextWriter().Write(CreatePlan(serverPlan, options));
    }

    /// <summary>
    /// Called only when the options give no placement.
    /// </summary>
    private static string ResolveClientOsServerPlacement(InstallPlan serverPlan)
    {
        if (!string.IsNullOrWhiteSpace(serverPlan.OS.OsServerPlacement))
        {
            return serverPlan.OS.OsServerPlacement;
        }

        return "lan-server";
    }

    private static string ResolveOsServerDisplayName(string? configuredDisplayName, string endpoint, string fallbackEndpoint)
    {
        if (!string.IsNullOrWhiteSpace(configuredDisplayName))
        {
            return configuredDisplayName;
        }

        return TryResolveEndpointHost(endpoint, out var host) || TryResolveEndpointHost(fallbackEndpoint, out host)
            ? host
            : string.Empty;
    }

    private static bool TryResolveEndpointHost(string endpoint, out string host)
    {
        host = string.Empty;
        // Succeeds only for an absolute URI that has a non-empty host. A relative value or a URI
        // with no host returns false.
        if (string.IsNullOrWhiteSpace(endpoint) ||
            !Uri.TryCreate(endpoint, UriKind.Absolute, out var uri) ||
            string.IsNullOrWhiteSpace(uri.Host))
        {
            return false;
        }

        host = uri.Host;
        return true;
    }

    private static ConnectivityInstallPlan CreateClientConnectivity(
        InstallPlan serverPlan,
        ClientBootstrapInfinstOptions options)
    {
        // A blank server mode counts as "direct". Mode names match without regard to case, but the
        // plan always stores the lowercase name.
        var mode = string.IsNullOrWhiteSpace(serverPlan.Connectivity.Mode)
            ? "direct"
            : serverPlan.Connectivity.Mode;

        // For VPN clients, the option values override the server's connection name and expected
        // network when they are set.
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

        if (mode.Equals("public-ip-allowlist", StringComparison.OrdinalIgnoreCase) ||
            mode.Equals("public-device-approval", StringComparison.OrdinalIgnoreCase))
        {
            // Device approval clears the expected network and turns off public IP discovery. An
            // allowlist keeps the network and requires discovery. If the server gives no
            // registration mode, the default is "first-connect-admin-approval" for device approval
            // and "manual-server-approval" for an allowlist.
            bool usesDeviceApproval = mode.Equals("public-device-approval", StringComparison.OrdinalIgnoreCase);
            return new ConnectivityInstallPlan
            {
                Mode = usesDeviceApproval ? "public-device-approval" : "public-ip-allowlist",
                ExpectedNetwork = usesDeviceApproval
                    ? string.Empty
                    : string.IsNullOrWhiteSpace(options.ExpectedNetwork) ? serverPlan.Connectivity.ExpectedNetwork : options.ExpectedNetwork,
                ClientPublicIpDiscoveryRequired = !usesDeviceApproval,
                ClientPublicIpRegistrationMode = string.IsNullOrWhiteSpace(serverPlan.Connectivity.ClientPublicIpRegistrationMode)
                    ? usesDeviceApproval ? "first-connect-admin-approval" : "manual-server-approval"
                    : serverPlan.Connectivity.ClientPublicIpRegistrationMode
            };
        }

        // Any other mode, including an unrecognised name, becomes a plain direct connection with
        // no VPN or public IP settings.
        return new ConnectivityInstallPlan { Mode = "direct" };
    }
}
