/*
 * Builds the port-check request and the two result shapes a checker returns: Available reports no
 * listeners, while InUse marks the port as taken and carries the listeners it was given.
 */
namespace Minovel.OS.Contracts.Installation;

public sealed record InstallationPortAvailabilityRequest(
    InstallationPortPurpose Purpose,
    int Port,
    string BindAddress);

public sealed record InstallationPortAvailabilityResult(
    InstallationPortPurpose Purpose,
    int Port,
    bool IsAvailable,
    IReadOnlyList<string> ActiveListeners)
{
    public static InstallationPortAvailabilityResult Available(InstallationPortAvailabilityRequest request)
    {
        return new InstallationPortAvailabilityResult(
            request.Purpose,
            request.Port,
            true,
            Array.Empty<string>());
    }

    /// <summary>
    /// Purpose and port are copied from the request, so a result always names the port that was
    /// asked about.
    /// </summary>
    public static InstallationPortAvailabilityResult InUse(
        InstallationPortAvailabilityRequest request,
        IReadOnlyList<string> activeListeners)
    {
        return new InstallationPortAvailabilityResult(
            request.Purpose,
            request.Port,
            false,
            activeListeners);
    }
}
