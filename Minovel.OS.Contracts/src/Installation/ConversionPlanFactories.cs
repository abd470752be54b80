/*
 * Turns a single-machine install plan into a server install plan. It copies the source plan with a
 * record `with` expression and fills in server values from a
 * `SingleMachineToServerConversionOptions` record, whose init-only defaults cover any option the
 * caller leaves unset. It also adds a "Conversion" section that records the source and target mode
 * and profile, so later steps can tell the plan came from a conversion.
 */
namespace Minovel.OS.Contracts.Installation;

public sealed class SingleMachineToServerConversionPlanFactory
{
    public InstallPlan CreateServerPlan(
        InstallPlan singleMachinePlan,
        SingleMachineToServerConversionOptions options)
    {
        ArgumentNullException.ThrowIfNull(singleMachinePlan);
        ArgumentNullException.ThrowIfNull(options);
        // The mode check ignores case, so "Single-Machine" is accepted as well; any other mode is
        // rejected before anything is built.
        if (!singleMachinePlan.Install.InstallMode.Equals("single-machine", StringComparison.OrdinalIgnoreCase))
        {
            throw new InvalidOperationException("Only a single-machine install plan can be converted to a server install plan.");
        }

        var effectiveEndpoint = string.IsNullOrWhiteSpace(options.Endpoint)
            ? $"https://{options.ServerHostName}:{options.OsPort ?? singleMachinePlan.OS.Port}"
            : options.Endpoint;
        // Copies the source sections into a case-insensitive dictionary; the indexer initializer
        // then replaces any existing "Conversion" section instead of throwing.
        var sections = new Dictionary<string, IReadOnlyDictionary<string, string>>(
            singleMachinePlan.Sections,
            StringComparer.OrdinalIgnoreCase)
        {
            ["Conversion"] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                ["SourceInstallMode"] = singleMachinePlan.Install.InstallMode,
                ["TargetInstallMode"] = "server",
                ["SourceProfileId"] = singleMachinePlan.Install.ProfileId,
                ["TargetProfileId"] = options.TargetProfileId,
                ["ConvertExistingLocalOs"] = "true",
                ["GenerateClientInfinstAfterConversion"] = options.GenerateClientInfinstAfterConversion
                    ? "true"
                    : "false"
            }
        };

        // Members not assigned here carry over from the source plan, but Install, OS, Firewall,
        // Security and Validation are new objects, so any of their members not set here take their
        // type defaults rather than the source values.
        return singleMachinePlan with
        {
            File = singleMachinePlan.File with
            {
                CreatedAt = options.CreatedAt ?? singleMachinePlan.File.CreatedAt,
                GeneratedBy = string.IsNullOrWhiteSpace(options.GeneratedBy)
                    ? "Minovel.OS.Configurator"
                    : options.GeneratedBy,
                EnvironmentId = string.IsNullOrWhiteSpace(options.EnvironmentId)
                    ? singleMachinePlan.File.EnvironmentId
                    : options.EnvironmentId
            },
            Install = new InstallPlanSettings
            {
                SetupLevel = options.SetupLevel,
                InstallMode = "server",
                ProfileId = options.TargetProfileId,
                ApplyMode = options.ApplyMode,
                StrictMode = singleMachinePlan.Install.StrictMode,
                UpdateChannel = singleMachinePlan.Install.UpdateChannel
            },
            OS = new OsInstallPlan
            {
                OsServerPlacement = options.OsServerPlacement,
                ServiceMode = "server",
                Endpoint = effectiveEndpoint,
                BindAddress = options.BindAddress,
                Port = options.OsPort ?? singleMachinePlan.OS.Port,
                RequirePortAvailabilityCheck = true,
                CertificateMode = options.CertificateMode,
                CertificateThumbprint = singleMachinePlan.OS.CertificateThumbprint
            },
            SQL = singleMachinePlan.SQL with
            {
                RequirePortAvailabilityCheck = singleMachinePlan.SQL.TcpEnabled
            },
            Firewall = new FirewallInstallPlan
            {
                Policy = options.FirewallPolicy,
                AllowedNetwork = options.AllowedNetwork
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
            },
            Sections = sections
        };
    }
}

/// <summary>
/// Defaults describe a LAN server with a generated certificate; callers override single values with
/// object initializers.
/// </summary>
public sealed record SingleMachineToServerConversionOptions
{
    public DateTimeOffset? CreatedAt { get; init; }

    /// <summary>
    /// A blank value here is replaced by this same name in the factory, so whitespace never reaches
    /// the plan.
    /// </summary>
    public string GeneratedBy { get; init; } = "Minovel.OS.Configurator";

    /// <summary>
    /// Left empty, the source plan's environment id is kept.
    /// </summary>
    public string EnvironmentId { get; init; } = string.Empty;

    public string SetupLevel { get; init; } = "advanced";

    public string ApplyMode { get; init; } = "offer";

    public string TargetProfileId { get; init; } = "server";

    public string OsServerPlacement { get; init; } = "lan-server";

    public string ServerHostName { get; init; } = "localhost";

    /// <summary>
    /// Left empty, the factory derives the endpoint from ServerHostName and the port.
    /// </summary>
    public string Endpoint { get; init; } = string.Empty;

    public string BindAddress { get; init; } = "0.0.0.0";

    /// <summary>
    /// Null keeps the source plan's OS port for both Port and the derived endpoint.
    /// </summary>
    public int? OsPort { get; init; }

    public string CertificateMode { get; init; } = "generated";

    public string FirewallPolicy { get; init; } = "lan-server";

    public string AllowedNetwork { get; init; } = "private-profile";

    public bool GenerateClientInfinstAfterConversion { get; init; } = true;
}
