using System.Security.Cryptography.X509Certificates;

// One test at a time: several tests share the static SetupProcessEvidence.Current and the stand-ins' served files.
[assembly: CollectionBehavior(CollectionBehavior.CollectionPerAssembly)]

namespace Minovel.Setup.Tests;

/// <summary>
/// The stand-ins that stubs/stubs.sh starts (tests/run-all.sh starts them before this exe runs under Wine);
/// their state folder, a Unix path, is seen here through Wine's Z: drive.
/// </summary>
internal static class StandIns
{
    internal static readonly string State = "Z:" + (Environment.GetEnvironmentVariable("MINOVEL_STUBS_STATE") ?? "/tmp/minovel-stubs").Replace('/', '\\');
    internal const string HealthUrl = "https://localhost:44380/health";
    internal static readonly Uri DeviceTrust = new("http://127.0.0.1:44381/");

    internal static string Thumbprint(string host)
        => X509Certificate2.CreateFromPem(File.ReadAllText(Path.Combine(State, "pki", host + ".crt"))).Thumbprint;

    internal static string NewDirectory()
        => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "minovel-setup-tests", Guid.NewGuid().ToString("N"))).FullName;
}
