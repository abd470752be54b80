/*
 * Shared fixtures: a minimal single-machine plan text, a helper that parses it, and a fake port
 * checker that records every request. The helper fails the calling test with the parser's issue
 * codes. Tests derive variants with `with` expressions or string Replace on this text, so editing
 * a value such as Port=48731 changes expectations across several test classes.
 */
using Minovel.OS.Contracts.Installation;

namespace Minovel.OS.Contracts.Tests.Installation;

internal static class InstallTestData
{
    /// <summary>A minimal single-machine .infinst with every required section and key, unsigned.</summary>
    public const string SingleMachineInfinst = """
        [File]
        FileFormat=MinovelInstall
        SchemaVersion=1
        [Install]
        SetupLevel=basic-auto
        InstallMode=single-machine
        ProfileId=single-machine
        ApplyMode=apply
        [Module]
        TargetModule=eVAT
        [OS]
        OsServerPlacement=local-machine
        ServiceMode=local
        Endpoint=https://localhost:48731
        BindAddress=localhost
        Port=48731
        RequirePortAvailabilityCheck=true
        [SQL]
        SqlMode=express-local
        InstanceName=MINOVEL_SQL
        TcpEnabled=true
        TargetTcpPort=1433
        RequirePortAvailabilityCheck=true
        [Firewall]
        Policy=local-only
        [Security]
        RequireTls=true
        AllowPublicInternetExposure=false
        [Validation]
        RunPostInstallCheck=true
        CreateSupportPackageOnFailure=true
        """;

    public static InstallPlan ParseSingleMachine(string? text = null)
    {
        var result = new InfinstParser().Parse(text ?? SingleMachineInfinst);
        // The assert message lists every parser issue code when parsing fails. Plan is
        // dereferenced only after Succeeded has been checked.
        Assert.True(result.Succeeded, string.Join("; ", result.Issues.Select(issue => issue.Code)));
        return result.Plan!;
    }
}

/// <summary>The caller's port checker: the listed ports are taken, every other port is free.</summary>
internal sealed class FakePortChecker(params int[] busyPorts) : IInstallationPortAvailabilityChecker
{
    /// <summary>
    /// Requests keeps the calls in order, so tests can assert which ports and bind addresses were
    /// probed, or that nothing was.
    /// </summary>
    public List<InstallationPortAvailabilityRequest> Requests { get; } = [];

    public InstallationPortAvailabilityResult CheckTcpPort(InstallationPortAvailabilityRequest request)
    {
        Requests.Add(request);
        // Each busy port answers InUse with the same single listener entry, which the preflight
        // test expects to find in the failed check's message.
        return busyPorts.Contains(request.Port)
            ? InstallationPortAvailabilityResult.InUse(request, ["sqlservr.exe (pid 4242)"])
            : InstallationPortAvailabilityResult.Available(request);
    }
}
