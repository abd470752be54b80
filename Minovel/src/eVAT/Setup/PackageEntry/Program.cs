using System.Diagnostics;
using System.IO.Compression;
using Minovel.eVAT.Setup.Launcher;
using Minovel.Setup.Diagnostics;

namespace Minovel.eVAT.Setup.PackageEntry;

/// <summary>
/// Entry point of the web setup package: records the process, shows the startup window, downloads
/// the pinned core setup and hands off to it.
/// </summary>
internal static class Program
{
    /// <summary>
    /// An operation word (update, repair, recovery) selects maintenance; any other start installs.
    /// A failure that ends in an exception exits with 1603, the installer failure code.
    /// </summary>
    [STAThread]
    private static int Main(string[] args)
    {
        using var evidence = SetupProcessEvidence.Start(ref args, "package-entry", PackageBuildInfo.Version);
        SetupElevationBoundary.Take(ref args);
        var operation = args.FirstOrDefault(arg => arg.ToLowerInvariant() is "update" or "repair" or "recovery");
        if (operation is not null) evidence.SetOperation(operation);
        ApplicationConfiguration.Initialize();
        using var feedback = SetupStartupFeedback.Start(operation is not null, PackageBuildInfo.Version, SetupStartupFeedback.ShouldShow(args));
        var code = 1603;
        try { code = evidence.Execute(() => Run(args, operation, feedback)); }
        catch (Exception error) { Console.Error.WriteLine(error.Message); }
        evidence.ExportCompleted(text => SetupSecretRedactor.Redact(text, out _));
        return code;
    }

    private static int Run(string[] args, string? operation, SetupStartupFeedback? feedback)
    {
        // Without a stored installation profile the guard treats the machine as a client-server
        // server, so a silent start refuses and an interactive one asks the operator.
        if (operation is not null)
        {
            var guard = SetupNetworkUpdateGuard.Check(false, null!, PackageBuildInfo.Version, SetupStartupFeedback.IsSilent(args),
                message => { Console.Error.WriteLine(message); feedback?.Report(message); }, operation: operation);
            if (!guard.Allowed) return guard.ExitCode;
        }
        var work = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "Minovel.Setup", SetupProcessEvidence.Current!.CorrelationId.ToString("N"))).FullName;
        var cache = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Minovel", "SetupCache");
        using var http = new HttpClient();
        // The verified handle stays open until the core setup returns, so its bytes cannot change.
        using var core = new HostReleasePackageDownloader(http).OpenPinnedCoreAsync(PackageBuildInfo.Version, PackageBuildInfo.ArchiveSha256, work, cache,
            progress: step => feedback?.Report("A telepítőcsomag letöltése…", step.CompletedBytes, step.TotalBytes)).GetAwaiter().GetResult();
        ZipFile.ExtractToDirectory(core, work);
        var start = new ProcessStartInfo(Path.Combine(work, "Minovel.Setup.exe")) { UseShellExecute = false };
        foreach (var argument in SetupElevationBoundary.Current.PrepareElevationArguments(args, Environment.CurrentDirectory)) start.ArgumentList.Add(argument);
        SetupElevationBoundary.Current.Forward(start);
        SetupProcessEvidence.ForwardArgument(start);
        using var child = Process.Start(start)!;
        SetupProcessEvidence.ChildStarted(child, "core-setup");
        feedback?.HandOffTo(child);
        child.WaitForExit();
        SetupProcessEvidence.ChildReturned(child, "core-setup", child.ExitCode);
        SetupElevationBoundary.Current.ExportClosedOutputs(child.Id);
        return child.ExitCode;
    }
}
