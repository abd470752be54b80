/*
 * Computes fallback ports that step up from a starting port, limited by MaxAutomaticAttempts, and
 * names the setup level to use once the attempts run out.
 */
namespace Minovel.OS.Contracts.Installation;

public sealed record InstallPortFallbackPolicy
{
    public int Step { get; init; } = 1;

    public int MaxAutomaticAttempts { get; init; } = 10;

    public string ExhaustedSetupLevel { get; init; } = "advanced";

    public int GetCandidatePort(int initialPort, int attempt)
    {
        if (attempt < 1 || attempt > MaxAutomaticAttempts)
        {
            throw new ArgumentOutOfRangeException(nameof(attempt));
        }

        return initialPort + (attempt * Step);
    }

    public int GetCandidatePort(
        int initialPort,
        int attempt,
        InstallationPortPurpose purpose)
    {
        // Only checks that attempt lies in 1..MaxAutomaticAttempts; the returned value is
        // discarded.
        _ = GetCandidatePort(initialPort, attempt);

        var candidate = initialPort;
        for (var index = 0; index < attempt; index++)
        {
            candidate += Step;
            // For SqlServer, landing on 1434 or 1435 (the Browser and compatibility ports) adds
            // steps and shifts every later candidate. From 1432, attempt 2 gives 1436.
            while (purpose == InstallationPortPurpose.SqlServer && candidate is InstallationDefaults.SqlBrowserUdpPort or InstallationDefaults.SqlCompatibilityTcpPort)
            {
                candidate += Step;
            }
        }

        return candidate;
    }
}
