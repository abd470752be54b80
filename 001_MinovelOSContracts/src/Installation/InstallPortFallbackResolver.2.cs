using System;
using System.Collections.Generic;

namespace Minovel.OS.Contracts.Installation;

/// <summary>
/// Разрешает отдельные TCP-порты до запуска установки. Дальнейшие установщики
/// SQL Server и OS должны получить уже обновлённый план.
/// </summary>
public sealed class InstallPortFallbackResolver(
    IInstallationPortAvailabilityChecker portAvailabilityChecker,
    InstallPortFallbackPolicy? policy = null)
{
    /// <summary>
    /// A missing policy falls back to step 1, ten attempts and setup level "advanced".
    /// </summary>
    private readonly InstallPortFallbackPolicy policy = policy ?? new InstallPortFallbackPolicy();

    public InstallPortFallbackResolutionResult Resolve(InstallPlan plan)
    {
        ArgumentNullException.ThrowIfNull(plan);

        // Starts as the input plan. Each port change builds a new record with "with", so the
        // original plan stays unchanged for the result.
        var updatedPlan = plan;
        var resolutions = new List<InstallPortFallbackResolution>();

        if (plan.OS.RequirePortAvailabilityCheck)
        {
            var osResolution = ResolvePort(
                InstallationPortPurpose.OsService,
                plan.OS.Port,
                plan.OS.BindAddress);
            resolutions.Add(osResolution);

            if (osResolution.SelectedPort is not null &&
                osResolution.SelectedPort != plan.OS.Port)
            {
                // Endpoint is rewritten together with Port so that both name the same port.
                updatedPlan = updatedPlan with
                {
                    OS = updatedPlan.OS with
                    {
                        Port = osResolution.SelectedPort,
                        Endpoint = RewriteEndpointPort(
                            updatedPlan.OS.Endpoint,
                            osResolution.SelectedPort.Value)
                    }
                };
            }
        }

        if (plan.SQL.RequirePortAvailabilityCheck)
        {
            var sqlResolution = ResolvePort(
                InstallationPortPurpose.SqlServer,
                plan.SQL.TargetTcpPort,
                string.Empty);
            resolutions.Add(sqlResolution);

            // An unchanged port or a null selection leaves the SQL part of the plan as it was.
            if (sqlResolution.SelectedPort is not null &&
                sqlResolution.SelectedPort != plan.SQL.TargetTcpPort)
            {
                updatedPlan = updatedPlan with
                {
                    SQL = updatedPlan.SQL with
                    {
                        TargetTcpPort = sqlResolution.SelectedPort
                    }
                };
            }
        }

        return new InstallPortFallbackResolutionResult
        {
            OriginalPlan = plan,
            UpdatedPlan = updatedPlan,
            Resolutions = resolutions
        };
    }

    private InstallPortFallbackResolution ResolvePort(
        InstallationPortPurpose purpose,
        int? initialPort,
        string bindAddress)
    {
        // With no starting port, no check is run, and the purpose is marked for advanced setup
        // with no attempts.
        if (initialPort is null)
        {
            return new InstallPortFallbackResolution
            {
                Purpose = purpose,
                InitialPort = null,
                SelectedPort = null,
                RequiresAdvancedSetup = true,
                ExhaustedSetupLevel = policy.ExhaustedSetupLevel,
                Attempts = Array.Empty<InstallPortFallbackAttempt>()
            };
        }

        var attempts = new List<InstallPortFallbackAttempt>();
        var initialRequest = new InstallationPortAvailabilityRequest(
            purpose,
            initialPort.Value,
            bindAddress);
        var initialResult = portAvailabilityChecker.CheckTcpPort(initialRequest);
        // The first check of the configured port is recorded as InitialPort, so fallback attempts
        // can be told apart.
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
                Attempts = attempts
            };
        }

        // Attempts stop at the first free candidate. Only if every one is taken does the resolver
        // give up and require advanced setup.
        for (var attempt = 1; attempt <= policy.MaxAutomaticAttempts; attempt++)
        {
            var candidatePort = policy.GetCandidatePort(initialPort.Value, attempt, purpose);
            var candidateRequest = new InstallationPortAvailabilityRequest(
                purpose,
                candidatePort,
                bindAddress);
            var candidateResult = portAvailabilityChecker.CheckTcpPort(candidateRequest);
            attempts.Add(CreateAttempt(candidateResult, InstallPortFallbackAttemptKind.FallbackCandidate));

            if (candidateResult.IsAvailable)
            {
                return new InstallPortFallbackResolution
                {
                    Purpose = purpose,
                    InitialPort = initialPort,
                    SelectedPort = candidatePort,
                    RequiresAdvancedSetup = false,
                    ExhaustedSetupLevel = string.Empty,
                    Attempts = attempts
                };
            }
        }

        // SelectedPort null signals to Resolve to keep the original port in the plan.
        return new InstallPortFallbackResolution
        {
            Purpose = purpose,
            InitialPort = initialPort,
            SelectedPort = null,
            RequiresAdvancedSetup = true,
            ExhaustedSetupLevel = policy.ExhaustedSetupLevel,
            Attempts = attempts
        };
    }

    private static InstallPortFallbackAttempt CreateAttempt(
        InstallationPortAvailabilityResult result,
        InstallPortFallbackAttemptKind kind) =>
        new()
        {
            Purpose = result.Purpose,
            Port = result.Port,
            Kind = kind,
            IsAvailable = result.IsAvailable,
            ActiveListeners = result.ActiveListeners
        };

    /// <summary>
    /// An endpoint that is not an absolute URI is returned unchanged even though the port changed.
    /// </summary>
    private static string RewriteEndpointPort(string endpoint, int port)
    {
        if (!Uri.TryCreate(endpoint, UriKind.Absolute, out var uri))
        {
            return endpoint;
        }

        var builder = new UriBuilder(uri) { Port = port };
        return builder.Uri.ToString().TrimEnd('/');
    }
}
