/*
 * Tests install preflight validation and port fallback against a fake checker that reports only
 * the listed ports as taken. The validator returns its checks in a fixed order: OS service port,
 * then SQL port, then firewall. The tests read them by index, so a change to that order breaks
 * them. The fallback resolver asks the policy for candidate ports and writes the chosen ports into
 * a copy of the plan. The copy then feeds the MSI property builder. The policy tests pin the
 * candidate arithmetic and the range of allowed attempt numbers.
 */
using Minovel.OS.Contracts.Installation;

namespace Minovel.OS.Contracts.Tests.Installation;

public sealed class InstallPreflightTests
{
    [Fact]
    public void Validate_OsPortTaken_FailsWithTheListenerAndChecksSqlPort()
    {
        // Only the OS port is busy, so the SQL probe on 1433 answers free while the OS probe
        // fails.
        var checker = new FakePortChecker(48731);

        var result = new InstallPlanPreflightValidator(checker).Validate(InstallTestData.ParseSingleMachine());

        Assert.False(result.Succeeded);
        Assert.Equal(
            [
                (InstallationPortPurpose.OsService, InstallPreflightCheckStatus.Failed, "PORT_IN_USE"),
                (InstallationPortPurpose.SqlServer, InstallPreflightCheckStatus.Passed, "PORT_AVAILABLE"),
                (InstallationPortPurpose.Firewall, InstallPreflightCheckStatus.Skipped, "FIREWALL_ALLOWLIST_NOT_REQUIRED")
            ],
            result.Checks.Select(check => (check.Purpose, check.Status, check.Code)));
        // The listener text that the fake returns in its InUse result must reach the failed
        // check's message.
        Assert.Contains("sqlservr.exe (pid 4242)", result.Checks[0].Message);
        // The OS probe passes the plan's bind address and the SQL probe passes an empty one, one
        // request per checked port, OS first.
        Assert.Equal([("localhost", 48731), ("", 1433)], checker.Requests.Select(request => (request.BindAddress, request.Port)));
    }

    [Fact]
    public void Validate_RequiredPortMissingOrCheckOff_FailsOrSkipsWithoutAskingTheChecker()
    {
        var plan = InstallTestData.ParseSingleMachine();
        var checker = new FakePortChecker();

        // A missing OS port fails the run, while a disabled SQL check is only reported. Neither
        // case may call the checker, which the empty request list proves.
        var result = new InstallPlanPreflightValidator(checker).Validate(plan with
        {
            OS = plan.OS with { Port = null },
            SQL = plan.SQL with { RequirePortAvailabilityCheck = false }
        });

        Assert.Equal(("PORT_MISSING", "PORT_CHECK_NOT_REQUIRED"), (result.Checks[0].Code, result.Checks[1].Code));
        Assert.False(result.Succeeded);
        Assert.Empty(checker.Requests);
    }

    /// <summary>
    /// Policy names compare without regard to case. A policy that needs no allowlist is skipped. An
    /// explicit server policy passes only with an address or CIDR list, spaces allowed around
    /// entries, or the LocalSubnet keyword. Blank text, free words and text with a ';' fail.
    /// </summary>
    [Theory]
    [InlineData("public-device-approval", "", InstallPreflightCheckStatus.Passed, "FIREWALL_PUBLIC_DEVICE_APPROVAL")]
    [InlineData("lan-server", "", InstallPreflightCheckStatus.Skipped, "FIREWALL_ALLOWLIST_NOT_REQUIRED")]
    [InlineData("server-explicit", " 10.0.0.0/24, 192.168.1.5 ", InstallPreflightCheckStatus.Passed, "FIREWALL_ALLOWLIST_CONFIGURED")]
    [InlineData("Server-Explicit", "LocalSubnet", InstallPreflightCheckStatus.Passed, "FIREWALL_ALLOWLIST_CONFIGURED")]
    [InlineData("server-explicit", "   ", InstallPreflightCheckStatus.Failed, "FIREWALL_ALLOWLIST_MISSING")]
    [InlineData("server-explicit", "any host", InstallPreflightCheckStatus.Failed, "FIREWALL_ALLOWLIST_MISSING")]
    [InlineData("server-explicit", "10.0.0.1;rm", InstallPreflightCheckStatus.Failed, "FIREWALL_ALLOWLIST_MISSING")]
    public void Validate_FirewallAllowlist(string policy, string network, InstallPreflightCheckStatus status, string code)
    {
        var plan = InstallTestData.ParseSingleMachine();

        var check = new InstallPlanPreflightValidator(new FakePortChecker())
            .Validate(plan with { Firewall = new FirewallInstallPlan { Policy = policy, AllowedNetwork = network } })
            .Checks[2];

        Assert.Equal((status, code), (check.Status, check.Code));
    }

    [Fact]
    public void Resolve_TakenPorts_MovesToNextFreePortsAndKeepsTheOriginal()
    {
        var plan = InstallTestData.ParseSingleMachine();

        // With 48731 and 1433 taken, the OS port steps once to 48732 and the endpoint is rewritten
        // to match. The SQL port skips 1434 and 1435 and lands on 1436.
        var result = new InstallPortFallbackResolver(new FakePortChecker(48731, 1433)).Resolve(plan);

        Assert.True(result.HasChanges);
        Assert.False(result.RequiresAdvancedSetup);
        Assert.Equal((48732, "https://localhost:48732"), (result.UpdatedPlan.OS.Port, result.UpdatedPlan.OS.Endpoint));
        Assert.Equal(1436, result.UpdatedPlan.SQL.TargetTcpPort);
        // The input plan still holds 48731, so the resolver works on a copy and never edits its
        // argument.
        Assert.Equal(48731, plan.OS.Port);
        Assert.Equal(
            [(1433, InstallPortFallbackAttemptKind.InitialPort, false), (1436, InstallPortFallbackAttemptKind.FallbackCandidate, true)],
            result.Resolutions[1].Attempts.Select(attempt => (attempt.Port, attempt.Kind, attempt.IsAvailable)));
        // After the move, the SQL compatibility port property must differ from the new SQL TCP
        // port, so the two never coincide.
        var msi = new InstallerMsiPropertyBuilder().BuildOsMsiProperties(result.UpdatedPlan).AsDictionary();
        Assert.NotEqual(msi[InstallerMsiPropertyBuilder.SqlCompatibilityTcpPortProperty], msi[InstallerMsiPropertyBuilder.SqlTcpPortProperty]);
    }

    [Fact]
    public void Resolve_EveryCandidateTaken_KeepsPortAndAsksForAdvancedSetup()
    {
        var plan = InstallTestData.ParseSingleMachine();
        // Eleven busy ports from 48731 cover the initial port plus every candidate the default
        // limit allows, so the OS search runs out.
        var checker = new FakePortChecker(Enumerable.Range(48731, 11).ToArray());

        var result = new InstallPortFallbackResolver(checker, new InstallPortFallbackPolicy { ExhaustedSetupLevel = "custom" }).Resolve(plan);

        var os = result.Resolutions[0];
        // An exhausted search selects no port, records all eleven attempts and reports the setup
        // level given in the policy. The plan keeps its original ports.
        Assert.Equal((null, true, "custom", 11), (os.SelectedPort, os.RequiresAdvancedSetup, os.ExhaustedSetupLevel, os.Attempts.Count));
        Assert.True(result.RequiresAdvancedSetup);
        Assert.Equal(48731, result.UpdatedPlan.OS.Port);
        Assert.Equal(1433, result.UpdatedPlan.SQL.TargetTcpPort);
    }

    /// <summary>
    /// Candidate = initial + attempt × step, except that a SQL candidate landing on 1434 or 1435
    /// jumps to 1436. For example, 1432 + 1 × 1 gives 1433, which is kept, and 1430 + 2 × 2 gives
    /// 1434, which becomes 1436. OS candidates are not shifted, so 1433 + 1 stays 1434, and 8080 +
    /// 3 × 5 gives 8095.
    /// </summary>
    [Theory]
    [InlineData(1433, 1, 1, InstallationPortPurpose.SqlServer, 1436)]
    [InlineData(1432, 1, 1, InstallationPortPurpose.SqlServer, 1433)]
    [InlineData(1432, 2, 1, InstallationPortPurpose.SqlServer, 1436)]
    [InlineData(1430, 2, 2, InstallationPortPurpose.SqlServer, 1436)]
    [InlineData(1433, 1, 1, InstallationPortPurpose.OsService, 1434)]
    [InlineData(8080, 3, 5, InstallationPortPurpose.OsService, 8095)]
    public void GetCandidatePort_StepsAndSkipsSqlBrowserAndCompatibilityPorts(int initial, int attempt, int step, InstallationPortPurpose purpose, int expected)
    {
        Assert.Equal(expected, new InstallPortFallbackPolicy { Step = step }.GetCandidatePort(initial, attempt, purpose));
    }

    [Theory]
    [InlineData(0)]
    [InlineData(11)]
    public void GetCandidatePort_AttemptOutsideTheLimit_Throws(int attempt)
    {
        // Attempt numbers 0 and 11 fall outside the default limit. Together with the eleven
        // recorded attempts above, this means one initial port plus up to ten candidates.
        Assert.Throws<ArgumentOutOfRangeException>(() => new InstallPortFallbackPolicy().GetCandidatePort(48731, attempt, InstallationPortPurpose.OsService));
    }
}
