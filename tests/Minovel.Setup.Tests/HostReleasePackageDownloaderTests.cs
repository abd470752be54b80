using System.IO.Compression;
using System.Security.Cryptography;
using Minovel.eVAT.Setup.PackageEntry;

namespace Minovel.Setup.Tests;

/// <summary>Against the release host stand-in, reached as the fixed host updates.example.</summary>
public class HostReleasePackageDownloaderTests
{
    private static readonly string Version = PackageBuildInfo.Version;
    private static readonly string Served = Path.Combine(StandIns.State, "release", Version, "app.zip");
    private static string Pin() => Convert.ToHexString(SHA256.HashData(File.ReadAllBytes(Served)));

    [Fact]
    public async Task Pinned_core_is_downloaded_verified_and_reopened_from_the_cache()
    {
        using var http = new HttpClient();
        var downloader = new HostReleasePackageDownloader(http);
        var (work, cache, pin) = (StandIns.NewDirectory(), StandIns.NewDirectory(), Pin());
        var phases = new List<HostReleaseDownloadPhase>();
        using (var core = await downloader.OpenPinnedCoreAsync(Version, pin, work, cache, progress: step => phases.Add(step.Phase)))
        using (var zip = new ZipArchive(core))
            Assert.NotNull(zip.GetEntry("Minovel.Setup.exe"));
        Assert.Equal(HostReleaseDownloadPhase.Downloading, phases.Distinct().Single());

        phases.Clear();
        using (var core = await downloader.OpenPinnedCoreAsync(Version, pin, work, cache, progress: step => phases.Add(step.Phase)))
            Assert.Equal(pin, Convert.ToHexString(SHA256.HashData(core)));
        Assert.Equal([HostReleaseDownloadPhase.CheckingCachedCore], phases);
    }

    [Fact]
    public async Task Channel_manifest_gives_the_artifact_of_the_requested_role()
    {
        var packager = Path.Combine(StandIns.State, "release", "stable", Version, "packager.zip");
        File.WriteAllBytes(packager, RandomNumberGenerator.GetBytes(5000));
        try
        {
            using var http = new HttpClient();
            var path = await new HostReleasePackageDownloader(http).DownloadAsync("stable", Version, "packager", StandIns.NewDirectory());
            Assert.Equal("packager.zip", Path.GetFileName(path));
            Assert.Equal(File.ReadAllBytes(packager), File.ReadAllBytes(path));
        }
        finally { File.Delete(packager); }
    }

    [Fact]
    public async Task Tampered_bytes_wrong_pins_missing_roles_and_unknown_versions_are_refused()
    {
        using var http = new HttpClient();
        var downloader = new HostReleasePackageDownloader(http);
        var (pin, original) = (Pin(), File.ReadAllBytes(Served));
        var tampered = (byte[])original.Clone();
        tampered[tampered.Length / 2] ^= 1;
        File.WriteAllBytes(Served, tampered);
        try { await Assert.ThrowsAsync<InvalidDataException>(() => downloader.DownloadPinnedCoreAsync(Version, pin, StandIns.NewDirectory())); }
        finally { File.WriteAllBytes(Served, original); }

        await Assert.ThrowsAsync<InvalidDataException>(() => downloader.DownloadPinnedCoreAsync(Version, pin[..63], StandIns.NewDirectory()));
        await Assert.ThrowsAsync<InvalidDataException>(() => downloader.DownloadAsync("stable", Version, "packager", StandIns.NewDirectory()));
        await Assert.ThrowsAsync<HttpRequestException>(() => downloader.DownloadPinnedCoreAsync("0.0.0.1", pin, StandIns.NewDirectory()));
    }
}
