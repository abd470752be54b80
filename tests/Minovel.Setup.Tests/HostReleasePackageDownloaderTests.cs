/*
 * Exercises HostReleasePackageDownloader against the release files served from StandIns.State. A
 * core package pinned by its SHA-256 hex digest is downloaded, checked, kept in a cache directory
 * and reopened from it, and a channel manifest maps a role name to an artifact file. Each test
 * builds its own HttpClient and fresh directories. The pin is always computed from the bytes the
 * server serves on disk. The refusal theory changes one byte or one character to show which
 * exception type each kind of failure surfaces as.
 */
using System.IO.Compression;
using System.Security.Cryptography;
using Minovel.eVAT.Setup.PackageEntry;

namespace Minovel.Setup.Tests;

/// <summary>Against the release host stand-in, reached as the fixed host updates.example.</summary>
public class HostReleasePackageDownloaderTests
{
    /// <summary>
    /// The served core path is built from this version, so the request and the file on disk name
    /// the same release folder.
    /// </summary>
    private static readonly string Version = PackageBuildInfo.Version;
    private static readonly string Served = Path.Combine(StandIns.State, "release", Version, "app.zip");
    /// <summary>
    /// The pin is the uppercase hex form of the SHA-256 of the served file, 64 characters long, and
    /// it is recomputed from disk on every call.
    /// </summary>
    private static string Pin() => Convert.ToHexString(SHA256.HashData(File.ReadAllBytes(Served)));

    [Fact]
    public async Task Pinned_core_is_downloaded_verified_and_reopened_from_the_cache()
    {
        using var http = new HttpClient();
        var downloader = new HostReleasePackageDownloader(http);
        // Fresh work and cache directories mean the first open cannot find anything already
        // cached.
        var (work, cache, pin) = (StandIns.NewDirectory(), StandIns.NewDirectory(), Pin());
        var phases = new List<HostReleaseDownloadPhase>();
        // With an empty cache the progress callback may fire many times, but Distinct().Single()
        // requires every report to be the Downloading phase. Opening the result as a zip shows the
        // handle is readable from its start.
        using (var core = await downloader.OpenPinnedCoreAsync(Version, pin, work, cache, progress: step => phases.Add(step.Phase)))
        using (var zip = new ZipArchive(core))
            Assert.NotNull(zip.GetEntry("Minovel.Setup.exe"));
        Assert.Equal(HostReleaseDownloadPhase.Downloading, phases.Distinct().Single());

        phases.Clear();
        // Same version, pin and cache as before: exactly one CheckingCachedCore report and no
        // download phase. Hashing the handle shows the cached bytes still match the pin.
        using (var core = await downloader.OpenPinnedCoreAsync(Version, pin, work, cache, progress: step => phases.Add(step.Phase)))
            Assert.Equal(pin, Convert.ToHexString(SHA256.HashData(core)));
        Assert.Equal([HostReleaseDownloadPhase.CheckingCachedCore], phases);

        // Without a protected cache the verified download itself is the handle handed over.
        using (var core = await downloader.OpenPinnedCoreAsync(Version, pin, StandIns.NewDirectory(), null))
            Assert.Equal(pin, Convert.ToHexString(SHA256.HashData(core)));
    }

    /// <summary>
    /// Adds a random 5000-byte packager.zip to the stable channel folder, asks for role "packager",
    /// and expects a file of that name with identical bytes. The finally removes it because the
    /// refusal theory asks for the same role and expects it missing.
    /// </summary>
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

    [Theory]
    [InlineData("one byte other than pinned", typeof(InvalidDataException))]
    [InlineData("one byte other than pinned, cached", typeof(InvalidDataException))]
    [InlineData("short pin", typeof(InvalidDataException))]
    [InlineData("role missing from the manifest", typeof(InvalidDataException))]
    [InlineData("unknown version", typeof(HttpRequestException))]
    public async Task Download_is_refused(string fault, Type refusal)
    {
        using var http = new HttpClient();
        var downloader = new HostReleasePackageDownloader(http);
        var pinned = File.ReadAllBytes(Served);
        // Both "one byte other than pinned" rows flip the lowest bit of the middle byte before
        // hashing, so the pin names content the server does not serve. For a 10-byte file, byte 5
        // changes.
        if (fault.StartsWith("one byte other than pinned")) pinned[pinned.Length / 2] ^= 1;
        var pin = Convert.ToHexString(SHA256.HashData(pinned));
        var cache = StandIns.NewDirectory();
        await Assert.ThrowsAsync(refusal, () => fault switch
        {
            "role missing from the manifest" => downloader.DownloadAsync("stable", Version, "packager", StandIns.NewDirectory()),
            "one byte other than pinned, cached" => downloader.OpenPinnedCoreAsync(Version, pin, StandIns.NewDirectory(), cache),
            _ => downloader.DownloadPinnedCoreAsync(fault == "unknown version" ? "0.0.0.1" : Version, fault == "short pin" ? pin[..63] : pin, StandIns.NewDirectory())
        });
        // A refused core leaves no handle open on what it wrote to the cache.
        foreach (var file in Directory.GetFiles(cache, "*", SearchOption.AllDirectories)) File.Delete(file);
    }
}
