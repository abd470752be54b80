/*
 * Covers SetupNetworkUpdateGuard.Check in its two modes. As a client it reads the server health
 * endpoint with the certificate pinned by thumbprint, and allows the update only when the reported
 * runtime version equals the target. As a server it decides by installation profile and, when not
 * silent, by asking the operator. Every refusal here yields Allowed false with exit code 4, except
 * the operator's decline, which is a user cancel with 1602.
 */
using Minovel.eVAT.Setup.PackageEntry;

namespace Minovel.Setup.Tests;

/// <summary>A client reads the server health stand-in (runtime version PackageBuildInfo.Version) with its certificate pinned.</summary>
public class SetupNetworkUpdateGuardTests
{
    private static readonly string Version = PackageBuildInfo.Version;

    /// <summary>
    /// True selects client mode, silent is false, and the log callback does nothing when no list is
    /// given.
    /// </summary>
    private static SetupNetworkUpdateGuard.Result Client(string url, string pin, string target, List<string>? log = null)
        => SetupNetworkUpdateGuard.Check(true, new ClientEndpointConfig(url, pin), target, false, message => log?.Add(message));

    [Fact]
    public void Client_update_goes_ahead_only_when_the_pinned_server_runs_the_target_version()
    {
        var (pin, log) = (StandIns.Thumbprint("localhost"), new List<string>());
        var matching = Client(StandIns.HealthUrl, pin, Version, log);
        var mismatching = Client(StandIns.HealthUrl, pin, "9.9.9.9", log);
        // Nothing answers the health request on port 1, so the version cannot be proven.
        var unreachable = Client("https://localhost:1/health", pin, Version, log);

        Assert.Equal((true, 0), (matching.Allowed, matching.ExitCode));
        Assert.Equal($"Szerver: localhost. A szerver futó verziója megfelel a klienscsomagnak: {Version}.", matching.Message);
        Assert.Equal((false, 4), (mismatching.Allowed, mismatching.ExitCode));
        Assert.StartsWith($"Szerver: localhost. A szerver futó verziója: {Version}; a klienscsomaghoz elvárt szerververzió: 9.9.9.9.", mismatching.Message);
        Assert.Equal((false, 4), (unreachable.Allowed, unreachable.ExitCode));
        Assert.StartsWith("A szerver futó verziója nem igazolható.", unreachable.Message);
        // Each check writes its result message to the log exactly once, in call order.
        Assert.Equal([matching.Message, mismatching.Message, unreachable.Message], log);
    }

    [Theory]
    [InlineData("another certificate's pin")]
    [InlineData("plain HTTP")]
    [InlineData("oversized health body")]
    public void Client_update_is_refused_when_the_server_is_not_proven(string fault)
    {
        // Each row breaks one proof: the pin belongs to another host's certificate, the scheme is
        // plain HTTP, or the body is too large.
        var result = fault switch
        {
            "another certificate's pin" => Client(StandIns.HealthUrl, StandIns.Thumbprint("updates.example"), Version),
            "plain HTTP" => Client("http://localhost:44380/health", StandIns.Thumbprint("localhost"), Version),
            // The release host's core package is far over the 64 KiB a health answer may have.
            _ => Client($"https://updates.example/updates/release/{Version}/app.zip", StandIns.Thumbprint("updates.example"), Version),
        };
        // None of these counts as a user cancel.
        Assert.Equal((false, false, 4), (result.Allowed, result.UserCancelled, result.ExitCode));
    }

    [Fact]
    public void Server_maintenance_asks_the_operator_and_refuses_silently_when_clients_may_run()
    {
        var asked = 0;
        // False selects server mode, where the client endpoint is passed as null; the confirm
        // callback counts its calls and returns the given answer.
        SetupNetworkUpdateGuard.Result Server(string profile, bool silent, bool answer)
            => SetupNetworkUpdateGuard.Check(false, null!, Version, silent, _ => { }, () => { asked++; return answer; }, profile);

        var confirmed = Server("client-server", false, true);
        var declined = Server("client-server", false, false);
        var silent = Server("client-server", true, true);
        var silentSingle = Server("Single-Machine", true, true);
        var unknown = Server("cluster", false, true);

        Assert.Equal((true, 0), (confirmed.Allowed, confirmed.ExitCode));
        Assert.Equal((false, true, 1602), (declined.Allowed, declined.UserCancelled, declined.ExitCode));
        Assert.Equal((false, 4), (silent.Allowed, silent.ExitCode));
        // Single-Machine is allowed even when silent.
        Assert.Equal((true, 0), (silentSingle.Allowed, silentSingle.ExitCode));
        Assert.Equal((false, 4), (unknown.Allowed, unknown.ExitCode));
        // Only the two non-silent client-server calls prompt: silent runs and the unknown
        // "cluster" profile decide without asking.
        Assert.Equal(2, asked);
    }
}
