/*
 * Checks the plan's OS service port and SQL Server port, and moves any port that is taken to the
 * first free fallback port. It returns both the original plan and the rewritten one. ResolvePort
 * asks the checker about the initial port, then about the policy's candidates in order, and stops
 * at the first free one. Every check is logged as an attempt. The plans are records, so each
 * change is made on a with-copy, and this code never mutates the input plan.
 */
namespace Minovel.OS.Contracts.Installation;

public sealed class InstallPortFallbackResolver
{
    private readonly IInstallationPortAvailabilityChecker portAvailabilityChecker;
    private readonly InstallPortFallbackPolicy policy;

    public InstallPortFallbackResolver(
        IInstallationPortAvailabilityChecker portAvailabilityChecker,
        InstallPortFallbackPolicy? policy = null)
    {
        this.portAvailabilityChecker = portAvailabilityChecker;
        // A null policy falls back to the defaults: step 1, ten attempts and the "advanced" setup
        // level.
        this.policy = policy ?? new InstallPortFallbackPolicy();
    }

    public InstallPortFallbackResolutionResult Resolve(InstallPlan plan)
    {
        ArgumentNullException.ThrowIfNull(plan);

        var currentPlan = plan;
        // Gets one entry per port that was checked, OS before SQL. A part whose check is not
        // required adds no entry.
        var resolutions = new List<InstallPortFallbackResolution>();

        if (plan.OS.RequirePortAvailabilityCheck)
        {
            var osResolution = ResolvePort(
                InstallationPortPurpose.OsService,
                plan.OS.Port,
                plan.OS.BindAddress);
            resolutions.Add(osResolution);

            // A null SelectedPort means the search failed. The plan keeps its port, and the
            // failure is reported only through the resolution.
            if (osResolution.SelectedPort is not null
                && osResolution.SelectedPort != plan.OS.Port)
            {
                // The endpoint URL is rewritten together with Port, so both name the new port.
                currentPlan = currentPlan with
                {
                    OS = currentPlan.OS with
                    {
                        Port = osResolution.SelectedPort,
                        Endpoint = RewriteEndpointPort(
                            currentPlan.OS.Endpoint,
                            osResolution.SelectedPort.Value)
                    }
                };
            }
        }

        if (plan.SQL.RequirePortAvailabilityCheck)
        {
            // The SQL check always passes an empty bind address, unlike the OS check.
            var sqlResolution = ResolvePort(
                InstallationPortPurpose.SqlServer,
                plan.SQL.TargetTcpPort,
                string.Empty);
            resolutions.Add(sqlResolution);

            if (sqlResolution.SelectedPort is not null
                && sqlResolution.SelectedPort != plan.SQL.TargetTcpPort)
            {
                // Builds on currentPlan, so an OS change made above is kept.
                currentPlan = currentPlan with
                {
                    SQL = currentPlan.SQL with
                    {
                        TargetTcpPort = sqlResolution.SelectedPort
                    }
                };
            }
        }

        return new InstallPortFallbackResolutionResult
        {
            OriginalPlan = plan,
            UpdatedPlan = currentPlan,
            Resolutions = resolutions
        };
    }

    private InstallPortFallbackResolution ResolvePort(
        InstallationPortPurpose purpose,
        int? initialPort,
        string bindAddress)
    {
        // With no port configured, nothing is checked: the result asks for advanced setup and
        // lists no attempts.
        if (initialPort is null)
        {
            return new InstallPortFallbackResolution
            {
                Purpose = purpose,
                InitialPort = null,
                SelectedPort = null,
                RequiresAdvancedSetup = true,
                ExhaustedSetupLevel = policy.ExhaustedSetupLevel,
                Attempts =  Array.Empty<InstallPortFallbackAttempt>()
            };
        }

        var attempts = new List<InstallPortFallbackAttempt>();
        var initialRequest = new InstallationPortAvailabilityRequest(
            purpose,
            initialPort.Value,
            bindAddress);
        var initialResult = portAvailabilityChecker.CheckTcpPort(initialRequest);
        // The initial check is recorded but does not count toward MaxAutomaticAttempts, so with
        // the defaults the checker can be called up to 11 times.
        attempts.Add(CreateAttempt(initialResult, InstallPortFallbackAttemptKind.InitialPort));

        if (initialResult.IsAvailable)
        {
            return new InstallPortFallbackResolution
            {
                Purpose = purpose,
                InitialPort = initialPort,
                SelectedPort = initialPort,
                RequiresAdvancedSetup = false,
                ExhaustedSetupLevel = string.Empty,
                Attempts =  attempts
            };
        }

        // Example: if 5000 is taken and 5001 is free, the attempts are 5000 as InitialPort and
        // 5001 as FallbackCandidate, and SelectedPort is 5001.
        for (var attempt = 1; attempt <= policy.MaxAutomaticAttempts; attempt++)
        {
            var candidatePort = policy.GetCandidatePort(
                initialPort.Value,
                attempt,
                purpose);
            var request = new InstallationPortAvailabilityRequest(
                purpose,
                candidatePort,
                bindAddress);
            var result = portAvailabilityChecker.CheckTcpPort(request);
            attempts.Add(CreateAttempt(result, InstallPortFallbackAttemptKind.FallbackCandidate));

            if (result.IsAvailable)
            {
                return new InstallPortFallbackResolution
                {
                    Purpose = purpose,
                    InitialPort = initialPort,
                    SelectedPort = candidatePort,
                    RequiresAdvancedSetup = false,
                    ExhaustedSetupLevel = string.Empty,
                    Attempts =  attempts
                };
            }
        }

        // Reached only when every candidate was in use. All attempts are kept for reporting.
        return new InstallPortFallbackResolution
        {
            Purpose = purpose,
            InitialPort = initialPort,
            SelectedPort = null,
            RequiresAdvancedSetup = true,
            ExhaustedSetupLevel = policy.ExhaustedSetupLevel,
            Attempts =  attempts
        };
    }

    private static InstallPortFallbackAttempt CreateAttempt(
        InstallationPortAvailabilityResult result,
        InstallPortFallbackAttemptKind kind)
    {
        return new InstallPortFallbackAttempt
        {
            Purpose = result.Purpose,
            Port = result.Port,
            Kind = kind,
            IsAvailable = result.IsAvailable,
            ActiveListeners = result.ActiveListeners
        };
    }

    private static string RewriteEndpointPort(string endpoint, int port)
    {
        // An endpoint that is not an absolute URI is returned unchanged.
        if (!Uri.TryCreate(endpoint, UriKind.Absolute, out var uri))
        {
            return endpoint;
        }

        var uriBuilder = new UriBuilder(uri)
        {
            Port = port
        };
        return uriBuilder.Uri.ToString().TrimEnd('/');
    }
}
