// Reads an .infinst file, checks its ports on this machine, and prints the dry run and the MSI command line.
using System.Net;
using System.Net.Sockets;
using Minovel.OS.Contracts.Installation;

// The program takes exactly one argument, the .infinst path; any other count prints the usage line
// and exits with 2.
if (args.Length != 1)
{
    Console.Error.WriteLine("Usage: Minovel.OS.Contracts.Example <file.infinst>");
    return 2;
}

var parsed = new InfinstParser().Parse(File.ReadAllText(args[0]));
// Issues are printed before the success check, so a failed parse still shows them; an issue
// without a line number shows "-".
foreach (var issue in parsed.Issues)
{
    Console.WriteLine($"{issue.Severity} {issue.Code} (line {issue.LineNumber?.ToString() ?? "-"}, [{issue.Section}] {issue.Key}): {issue.Message}");
}

if (!parsed.Succeeded)
{
    return 1;
}

var plan = parsed.Plan!;
// Preflight checks the plan's ports through TcpListenerPortChecker, and its result feeds the dry
// run.
var preflight = new InstallPlanPreflightValidator(new TcpListenerPortChecker()).Validate(plan);
var dryRun = new InstallDryRunBuilder().Build(plan, preflight);

Console.WriteLine($"Status: {dryRun.Status} ({InstallDryRunIndicators.GetDisplayName(dryRun.Indicator)}), can start: {dryRun.CanStartInstall}, unattended: {dryRun.CanRunUnattended}");
foreach (var check in preflight.Checks)
{
    Console.WriteLine($"Check: {check.Purpose} {check.Port} {check.Status} {check.Code}");
}

foreach (var finding in dryRun.Findings)
{
    Console.WriteLine($"Finding: {finding.Severity} {finding.Code}: {finding.Message}");
}

// The msiexec line is built from the plan alone and is printed even when the dry run says the
// install cannot start.
var properties = new InstallerMsiPropertyBuilder().BuildOsMsiProperties(plan);
Console.WriteLine("msiexec /i Minovel.OS.Setup.msi " + properties.ToCommandLineArguments());
return 0;

/// <summary>A port is free when a TcpListener can bind it on the requested address.</summary>
sealed class TcpListenerPortChecker : IInstallationPortAvailabilityChecker
{
    public InstallationPortAvailabilityResult CheckTcpPort(InstallationPortAvailabilityRequest request)
    {
        // "localhost" maps to IPv4 loopback; any other value that does not parse as an IP address
        // falls back to IPAddress.Any.
        var address = request.BindAddress == "localhost" ? IPAddress.Loopback
            : IPAddress.TryParse(request.BindAddress, out var parsed) ? parsed : IPAddress.Any;
        try
        {
            var listener = new TcpListener(address, request.Port);
            // Binding and releasing at once tests the port without holding it; a failed bind
            // reports the port in use with the socket error code, for example AddressAlreadyInUse.
            listener.Start();
            listener.Stop();
            return InstallationPortAvailabilityResult.Available(request);
        }
        catch (SocketException error)
        {
            return InstallationPortAvailabilityResult.InUse(request, [error.SocketErrorCode.ToString()]);
        }
    }
}
