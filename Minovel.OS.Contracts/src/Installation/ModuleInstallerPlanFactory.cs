/*
 * Builds InstallPlan objects for five deployment shapes from one ModuleInstallerPlanOptions.
 * CreateBasePlan fills the shared sections (file header, module, SQL, PDF reader, security,
 * validation) from the options. Each public method then layers its own Install, OS, Firewall and
 * Connectivity sections on top with with-expressions. Some shapes start from others: the OS-only
 * LAN plan and the fixed-domain plan start from the LAN plan, and the VPN plan starts from the
 * fixed-domain plan. Each public method throws ArgumentNullException for null options.
 */
namespace Minovel.OS.Contracts.Installation;

public sealed class ModuleInstallerPlanFactory
{
    /// <summary>
    /// Builds a local-only plan. It binds and connects on localhost, uses the local-only firewall
    /// policy with no allowed network, and uses direct connectivity. SetupLevel is fixed to
    /// basic-auto instead of being taken from the options, and the base sections are left as built.
    /// </summary>
    public InstallPlan CreateBasicAutoSingleMachine(ModuleInstallerPlanOptions options)
    {
        ArgumentNullException.ThrowIfNull(options);

        return CreateBasePlan(options) with
        {
            Install = new InstallPlanSettings
            {
                SetupLevel = "basic-auto",
                InstallMode = "single-machine",
                ProfileId = "single-machine",
                ApplyMode = options.ApplyMode,
                UpdateChannel = options.UpdateChannel,
                StrictMode = true
            },
            OS = new OsInstallPlan
            {
                OsServerPlacement = "local-machine",
                ServiceMode = "local",
                Endpoint = options.EndpointOrDefault("localhost"),
                BindAddress = "localhost",
                Port = options.OsPort,
                RequirePortAvailabilityCheck = true,
                CertificateMode = "generated"
            },
            Firewall = new FirewallInstallPlan
            {
                Policy = "local-only",
                AllowedNetwork = string.Empty
            },
            Connectivity = new ConnectivityInstallPlan { Mode = "direct" }
        };
    }

    public InstallPlan CreateLanServer(ModuleInstallerPlanOptions options)
    {
        ArgumentNullException.ThrowIfNull(options);

        return CreateBasePlan(options) with
        {
            Install = new InstallPlanSettings
            {
                SetupLevel = options.SetupLevel,
                InstallMode = "server",
                ProfileId = "server",
                ApplyMode = options.ApplyMode,
                UpdateChannel = options.UpdateChannel,
                StrictMode = true
            },
            OS = new OsInstallPlan
            {
                OsServerPlacement = "lan-server",
                ServiceMode = "server",
                Endpoint = options.EndpointOrDefault(options.ServerHostName),
                BindAddress = "0.0.0.0",
                Port = options.OsPort,
                RequirePortAvailabilityCheck = true,
                CertificateMode = "generated"
            },
            Firewall = new FirewallInstallPlan
            {
                Policy = "lan-server",
                AllowedNetwork = "private-profile"
            },
            Connectivity = new ConnectivityInstallPlan { Mode = "direct" }
        };
    }

    public InstallPlan CreateLanServerOsOnly(ModuleInstallerPlanOptions options)
    {
        ArgumentNullException.ThrowIfNull(options);
        // The options copy turns off the module install before the base plan is built, so
        // CreateBasePlan already writes InstallOnThisMachine as false; every other LAN setting is
        // kept.
        InstallPlan plan = CreateLanServer(options with
        {
            InstallModuleOnThisMachine = false
        });

        // Only ProfileId and the module flag are set on the returned plan; the LAN OS, firewall
        // and connectivity sections pass through as built.
        return plan with
        {
            Install = plan.Install with
            {
                ProfileId = "lan-server-os-only"
            },
            Module = plan.Module with
            {
                InstallOnThisMachine = false
            }
        };
    }

    public InstallPlan CreateFixedDomainServer(ModuleInstallerPlanOptions options)
    {
        ArgumentNullException.ThrowIfNull(options);

        // Starts from the LAN plan but replaces Install, OS, Firewall and Connectivity whole, so
        // only the base sections carry over from it. CertificateMode comes from the options
        // instead of generated, ExpectedNetwork is cleared, and ClientPublicIpRegistrationMode
        // becomes first-connect-admin-approval.
        return CreateLanServer(options) with
        {
            Install = new InstallPlanSettings
            {
                SetupLevel = options.SetupLevel,
                InstallMode = "server",
                ProfileId = "fixed-domain-server",
                ApplyMode = options.ApplyMode,
                UpdateChannel = options.UpdateChannel,
                StrictMode = true
            },
            OS = new OsInstallPlan
            {
                OsServerPlacement = "fixed-domain",
                ServiceMode = "server",
                Endpoint = options.EndpointOrDefault(options.ServerHostName),
                BindAddress = "0.0.0.0",
                Port = options.OsPort,
                RequirePortAvailabilityCheck = true,
                CertificateMode = options.CertificateMode
            },
            Firewall = new FirewallInstallPlan
            {
                Policy = "public-device-approval",
                AllowedNetwork = string.Empty
            },
            Connectivity = new ConnectivityInstallPlan
            {
                Mode = "public-device-approval",
                ExpectedNetwork = string.Empty,
                ClientPublicIpDiscoveryRequired = false,
                ClientPublicIpRegistrationMode = "first-connect-admin-approval"
            }
        };
    }

    public InstallPlan CreateExistingVpnServer(ModuleInstallerPlanOptions options)
    {
        ArgumentNullException.ThrowIfNull(options);

        // The nested fixed-domain plan supplies Install, OS, Firewall and the base sections; only
        // the fields set below differ for the VPN shape.
        InstallPlan plan = CreateFixedDomainServer(options with
        {
            AllowedNetwork = options.VpnExpectedNetwork,
            CertificateMode = options.CertificateMode
        });

        // Connectivity is built new rather than copied with with, so the fixed-domain
        // ClientPublicIpRegistrationMode and ClientPublicIpDiscoveryRequired are not carried over
        // and keep ConnectivityInstallPlan's own initial values. VpnExpectedNetwork becomes
        // ExpectedNetwork.
        return plan with
        {
            Install = plan.Install with
            {
                ProfileId = "vpn-existing-server"
            },
            OS = plan.OS with
            {
                OsServerPlacement = "vpn-existing"
            },
            Firewall = plan.Firewall with
            {
                Policy = "public-device-approval",
                AllowedNetwork = string.Empty
            },
            Connectivity = new ConnectivityInstallPlan
            {
                Mode = "vpn-existing",
                VpnRequired = true,
                VpnConnectionName = options.VpnConnectionName,
                ExpectedNetwork = options.VpnExpectedNetwork
            }
        };
    }

    /// <summary>
    /// Copies the options into the file header, module, SQL and PDF reader sections. It fixes
    /// Security to RequireTls true with public internet exposure off, and Validation to a
    /// post-install check plus a support package on failure. None of the public methods replaces
    /// Security or Validation, so these values hold in every plan.
    /// </summary>
    private static InstallPlan CreateBasePlan(ModuleInstallerPlanOptions options)
        => new()
        {
            File = new InfinstFileInfo
            {
                FileFormat = "MinovelInstall",
                SchemaVersion = 1,
                CreatedAt = options.CreatedAt,
                GeneratedBy = options.GeneratedBy,
                EnvironmentId = options.EnvironmentId
            },
            Module = new ModuleInstallPlan
            {
                TargetModule = options.TargetModule,
                RequiredModuleVersion = options.RequiredModuleVersion,
                RequiredOsVersion = options.RequiredOsVersion,
                InstallOnThisMachine = options.InstallModuleOnThisMachine
            },
            SQL = new SqlInstallPlan
            {
                SqlMode = options.SqlMode,
                DataSource = options.SqlDataSource,
                DatabaseName = options.SqlDatabaseName,
                ExpressPayloadMode = options.SqlExpressPayloadMode,
                ExpressDownloadSource = options.SqlExpressDownloadSource,
                ExpressDownloadUrl = options.SqlExpressDownloadUrl,
                ExpressPayloadDescription = options.SqlExpressPayloadDescription,
                ExpressPayloadProductName = options.SqlExpressPayloadProductName,
                ExpressPayloadVersion = options.SqlExpressPayloadVersion,
                ExpressPayloadSizeBytes = options.SqlExpressPayloadSizeBytes,
                ExpressPayloadHashAlgorithm = options.SqlExpressPayloadHashAlgorithm,
                ExpressPayloadHash = options.SqlExpressPayloadHash,
                ExpressPayloadCertificatePublicKey = options.SqlExpressPayloadCertificatePublicKey,
                ExpressPayloadCertificateThumbprint = options.SqlExpressPayloadCertificateThumbprint,
                ExpressCachePolicy = options.SqlExpressCachePolicy,
                ExpressCacheDirectory = options.SqlExpressCacheDirectory,
                ExpressDownloadFailureAction = options.SqlExpressDownloadFailureAction,
                ExpressOfflinePackageMode = options.SqlExpressOfflinePackageMode,
                ExpressOfflinePayloadRelativePath = options.SqlExpressOfflinePayloadRelativePath,
                InstanceName = options.SqlInstanceName,
                TcpEnabled = !IsExistingSqlMode(options.SqlMode),
                TargetTcpPort = IsExistingSqlMode(options.SqlMode) ? null : options.SqlTcpPort,
                RequirePortAvailabilityCheck = !IsExistingSqlMode(options.SqlMode),
                FactorySqlCredentialProfile = options.FactorySqlCredentialProfile,
                SqlPasswordMode = options.SqlPasswordMode,
                RestoreAdminConnectionMode = options.RestoreAdminConnectionMode,
                RestoreAdminCredentialProfile = options.RestoreAdminCredentialProfile
            },
            PdfReader = new PdfReaderInstallPlan
            {
                Mode = options.PdfReaderMode,
                DownloadSource = options.PdfReaderDownloadSource,
                DownloadUrl = options.PdfReaderDownloadUrl,
                InstallerArguments = options.PdfReaderInstallerArguments,
                Language = options.PdfReaderLanguage
            },
            Security = new SecurityInstallPlan
            {
                RequireTls = true,
                AllowPublicInternetExposure = false
            },
            Validation = new ValidationInstallPlan
            {
                RunPostInstallCheck = true,
                CreateSupportPackageOnFailure = true
            }
        };

    /// <summary>
    /// Case-insensitive match on two mode names. For example, Remote-Server gives true, so the base
    /// plan turns TCP off, sets TargetTcpPort to null and skips the port check, while any other
    /// mode keeps SqlTcpPort with a check. A null mode throws NullReferenceException from the
    /// instance Equals call.
    /// </summary>
    private static bool IsExistingSqlMode(string mode)
        => mode.Equals("existing-local", StringComparison.OrdinalIgnoreCase)
           || mode.Equals("remote-server", StringComparison.OrdinalIgnoreCase);
}
