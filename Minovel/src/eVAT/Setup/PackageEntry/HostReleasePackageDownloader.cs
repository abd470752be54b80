/*
 * Fetches release artifacts from a fixed HTTPS update root and writes them to a target directory
 * only after their size and SHA-256 match expected values. Every entry point funnels into
 * DownloadReleaseAsync. A channel download reads and checks a JSON manifest. A core download reads
 * no manifest: it takes its hash from the caller and its size from a small meta file beside the
 * archive. Body bytes are hashed as they stream to disk, and with a protected cache a verified
 * core can be reused or handed back as an open FileStream. Both HTTP reads pass through
 * CheckResponse, and small reads are capped at 1 MiB by ReadLimitedAsync.
 */
using System.Text.Json;
using System.Text.RegularExpressions;

namespace Minovel.eVAT.Setup.PackageEntry;
/// <summary>
/// Downloads the pinned versioned core and the host's full release manifest, then exact-size/SHA-verifies each admitted segment.
/// </summary>
internal sealed class HostReleasePackageDownloader
{
    /// <summary>
    /// All artifact and manifest URIs are resolved relative to this root, so its trailing slash
    /// keeps the last segment from being replaced during Uri combination.
    /// </summary>
    private static readonly Uri HostRoot = new("https://updates.example/updates/release/");
    /// <summary>
    /// Ids must start with a letter or digit and may contain only letters, digits, dot, underscore
    /// and hyphen, so no path separator can reach Path.Combine.
    /// </summary>
    private static readonly Regex SegmentPattern = new("^[a-zA-Z0-9][a-zA-Z0-9._-]*$", RegexOptions.CultureInvariant);
    /// <summary>
    /// Exactly 64 hex characters, the length of a SHA-256 digest in hex; case is ignored later when
    /// digests are compared.
    /// </summary>
    private static readonly Regex HashPattern = new("^[a-fA-F0-9]{64}$", RegexOptions.CultureInvariant);
    private HttpClient httpClient;
    /// <summary>
    /// ManifestLimit is 1 MiB (1048576 bytes) and caps manifests and the meta file; FileLimit is 20
    /// GiB (20 × 1073741824 bytes) and caps any declared, cached or announced artifact size.
    /// </summary>
    private const int ManifestLimit = 1048576; private const long FileLimit = 21474836480;
    /// <summary>
    /// The client's redirect handling matters: CheckResponse rejects any response whose final
    /// request URI differs from the one asked for.
    /// </summary>
    public HostReleasePackageDownloader(HttpClient client) { httpClient = client; }
    /// <summary>Downloads the named release role after manifest and artifact hash/size verification.</summary>
    public Task<string> DownloadAsync(string channel, string version, string role, string targetDirectory, CancellationToken cancellationToken = default)
        => DownloadAsync(HostRoot, channel, version, role, targetDirectory, cancellationToken);
    /// <summary>Downloads one verified pinned core. The manifest's version is never used to divert to a newer core.</summary>
    public Task<string> DownloadPinnedCoreAsync(string version, string expectedCoreSha256, string targetDirectory, CancellationToken cancellationToken = default, Action<HostReleaseDownloadProgress>? progress = null)
        => DownloadPinnedCoreAsync(HostRoot, version, expectedCoreSha256, targetDirectory, cancellationToken, progress);

    /// <summary>
    /// Passes no channel, and the caller's hash replaces any manifest hash, so the core path needs
    /// a non-null expectedCoreSha256 (the synthesized entry has no sha256 to fall back on).
    /// </summary>
    internal async Task<string> DownloadPinnedCoreAsync(Uri hostRoot, string version, string expectedCoreSha256, string targetDirectory, CancellationToken cancellationToken = default, Action<HostReleaseDownloadProgress>? progress = null)
        => (await DownloadReleaseAsync(hostRoot, null, version, "core", targetDirectory, expectedCoreSha256, cancellationToken, progress).ConfigureAwait(false)).path;

    /// <summary>Verifies the pinned core, proves it is the exact setup behind the opened handle, then keeps
    /// that same handle active so nothing can substitute the executable between verification and backup/copy.</summary>
    internal async Task<FileStream> OpenPinnedCoreAsync(string version, string expectedCoreSha256, string targetDirectory, string? protectedCache, CancellationToken cancellationToken = default, Action<HostReleaseDownloadProgress>? progress = null)
        => (await DownloadReleaseAsync(HostRoot, null, version, "core", targetDirectory, expectedCoreSha256, cancellationToken, progress, protectedCache, openCore: true).ConfigureAwait(false)).core!;

    /// <summary>
    /// Manifest-driven path: both size and hash come from the channel manifest, and no cache or
    /// open handle is used.
    /// </summary>
    internal async Task<string> DownloadAsync(Uri hostRoot, string channel, string version, string role, string targetDirectory, CancellationToken cancellationToken = default)
        => (await DownloadReleaseAsync(hostRoot, channel, version, role, targetDirectory, null, cancellationToken).ConfigureAwait(false)).path;

    /// <summary>
    /// Returns the written file path plus, only when openCore is set, an open, verified handle the
    /// caller must dispose. The returned path is cachePath when the handle comes from the cache.
    /// </summary>
    private async Task<(string path, FileStream? core)> DownloadReleaseAsync(Uri hostRoot, string? channel, string version, string role, string targetDirectory, string? pinnedCoreSha256, CancellationToken cancellationToken, Action<HostReleaseDownloadProgress>? progress = null, string? protectedCache = null, bool openCore = false)
    {
        // A non-core role requires the manifest to list a core entry as well; for example role
        // "packager" requires both "core" and "packager". Only the manifest branch reads this.
        var required = role == "core" ? new[] { "core" } : new[] { "core", role };
        Uri manifestUri;
        JsonDocument? manifest = null;
        if (role == "core")
        {
            // Deliberately do not read or history-search any manifest for this artifact.
            manifestUri = new Uri(hostRoot, $"{version}/app.zip");
            // The synthesized manifest has exactly one core artifact named app.zip, so the loop
            // below handles core the same way as a manifest entry.
            manifest = JsonDocument.Parse("""{"artifacts":[{"id":"app.zip","role":"core","fileName":"app.zip"}]}""");
        }
        else
        {
            // The channel is lower-cased for the URL only: "stable" maps to stable.json, and
            // "Beta" maps to releases/beta.json.
            manifestUri = new Uri(hostRoot, channel!.ToLowerInvariant() == "stable" ? "stable.json" : $"releases/{channel.ToLowerInvariant()}.json");
            var bytes = await ReadLimitedAsync(manifestUri, cancellationToken).ConfigureAwait(false);
            var readManifest = JsonDocument.Parse(bytes);
            var artifacts = readManifest.RootElement.GetProperty("artifacts").EnumerateArray();
            var roles = artifacts.Select(item => item.GetProperty("role").GetString()!).ToArray();
            // Every id must be a single safe segment and every required role must appear (ordinal
            // match). An entry missing id or role makes GetProperty throw KeyNotFoundException
            // instead.
            if (artifacts.Select(item => item.GetProperty("id").GetString()!).Any(id => !IsSegment(id)) || required.Any(item => !roles.Contains(item, StringComparer.Ordinal))) throw new InvalidDataException("A host kiadásjegyzéke érvénytelen.");
            // The optional channel field must equal the channel exactly as passed,
            // case-sensitively and without lower-casing.
            if (readManifest.RootElement.TryGetProperty("channel", out var manifestChannelEl) && manifestChannelEl.GetString() != channel) throw new InvalidDataException($"A host {channel} csatornakérésre {manifestChannelEl.GetString()}-csatorna kiadásjegyzéket adott.");
            // For packager, the version to check is the core entry's, not the packager entry's.
            var entryRole = role == "packager" ? "core" : role;
            // First cannot fail here, because the required-role check above already proved an
            // entry with entryRole exists.
            var entry = artifacts.First(item => item.GetProperty("role").GetString() == entryRole);
            // "current" accepts whatever version the manifest lists. Any other value must equal
            // the entry's version string exactly.
            if (version != "current" && (entry.GetProperty("version").GetString() != version)) throw new InvalidDataException("A host kiadásjegyzéke nem a kérett verziót adta.");
            // The value is discarded; the call only makes a missing layout property throw
            // KeyNotFoundException.
            readManifest.RootElement.GetProperty("layout");
            manifest = readManifest;
        }
        // Disposes whichever JsonDocument was chosen when the method exits, including early
        // returns inside the loop.
        using var document = manifest;
        foreach (var artifact in manifest.RootElement.GetProperty("artifacts").EnumerateArray())
        {
            var id = artifact.GetProperty("id").GetString()!;
            // Artifacts of any other role than the requested one are skipped. A role listed twice
            // causes each matching entry to be downloaded in turn, but the method returns after the first one.
            if (artifact.GetProperty("role").GetString() != role) continue;
            // Folder by case: core uses "{version}/", stable uses "stable/{version}/", other
            // channels use "releases/{version}/". The channel itself is not part of the folder
            // path.
            var folder = new Uri(hostRoot, role == "core" ? $"{version}/" : (channel!.ToLowerInvariant() == "stable" ? $"stable/{version}/" : $"releases/{version}/"));
            var uri = new Uri(folder, artifact.GetProperty("fileName").GetString()!);
            // The pinned hash wins for core. Other roles use the manifest digest.
            var hash = (role == "core" ? pinnedCoreSha256 : null) ?? artifact.GetProperty("sha256").GetString()!;
            long? size = role == "core" ? null : artifact.GetProperty("sizeBytes").GetInt64();
            // An empty or malformed digest is rejected before any download. A declared size must
            // lie between 0 and FileLimit.
            if (!HashPattern.IsMatch(hash) || (size is { } declared && (declared is < 0 or > FileLimit))) throw new InvalidDataException("A host kiadásjegyzéke érvénytelen.");
            // Core size comes from the app.zip.meta text in the same folder, parsed as an
            // invariant-culture integer. Non-numeric text throws FormatException.
            var expectedSize = size ?? long.Parse(System.Text.Encoding.UTF8.GetString(await ReadLimitedAsync(new Uri(folder, "app.zip.meta"), cancellationToken).ConfigureAwait(false)), System.Globalization.CultureInfo.InvariantCulture);
            // The cache name ties contents to both digest and size, e.g.
            // <protectedCache>/1.4.0/<hash>-5000.zip for a 5000-byte core.
            var cachePath = protectedCache is null || role != "core" ? null : Path.Combine(protectedCache, version, $"{hash}-{expectedSize}.zip");
            var path = Path.Combine(targetDirectory, Path.GetFileName(id));
            if (cachePath is not null) Directory.CreateDirectory(Path.GetDirectoryName(cachePath)!);
            // A cached file is only considered at or below FileLimit, so an oversized file is
            // never hashed.
            if (cachePath is not null && File.Exists(cachePath) && new FileInfo(cachePath).Length <= FileLimit)
            {
                try
                {
                    var verifiedCore = await OpenVerifiedCoreAsync(cachePath, expectedSize, hash, cancellationToken).ConfigureAwait(false);
                    // A cache hit reports a single progress event with done equal to total.
                    progress?.Invoke(new(HostReleaseDownloadPhase.CheckingCachedCore, verifiedCore.Length, verifiedCore.Length));
                    // The verified handle is returned still open with FileShare.Read, so others
                    // cannot write to the file while the caller holds it.
                    if (openCore) return (cachePath, verifiedCore);
                    using var cached = verifiedCore;
                    await cached.CopyToAsync(File.Create(path), cancellationToken).ConfigureAwait(false);
                    return (path, null);
                }
                catch (Exception ex) when (ex is not OperationCanceledException) { File.Delete(cachePath); }
            }
            // ResponseHeadersRead lets the length checks run before the body is read, and the body
            // is then streamed rather than buffered.
            using var response = await httpClient.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
            CheckResponse(response, uri);
            var length = response.Content.Headers.ContentLength;
            // A response without Content-Length is rejected, as well as one above FileLimit.
            if (length is null or > FileLimit) throw new InvalidDataException("A host csomagja hiányzó vagy túl nagy.");
            if (length is not null && size is not null && length != size) throw new InvalidDataException("A host csomagmérete eltér.");
            // This applies to core too, so a core download must announce exactly the size from its
            // meta file.
            if (length != expectedSize) throw new InvalidDataException("A mért versenycsomag mérete eltér a rögzített induló-ellenőrzőtől.");
            using var source = await response.Content.ReadAsStreamAsync(cancellationToken).ConfigureAwait(false);
            // CreateNew on the cache path fails if a file already exists there. An invalid earlier
            // cache file has been deleted by the catch above.
            FileStream target = cachePath is null
                ? File.Create(path)
                : new FileStream(cachePath, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None, 128 * 1024, useAsync: true);
            // When the core handle is handed to the caller, it is not disposed here, except on a
            // failure below. Otherwise disposal happens on every exit, including a failed hash.
            await using var owner = openCore ? null : target;
            try
            {
                // Hashing while writing avoids a second pass over a file of up to 20 GiB.
                using var algorithm = System.Security.Cryptography.IncrementalHash.CreateHash(System.Security.Cryptography.HashAlgorithmName.SHA256);
                var buffer = new byte[128 * 1024]; long total = 0;
                while (true)
                {
                    var read = await source.ReadAsync(buffer, cancellationToken).ConfigureAwait(false);
                    if (read == 0) break;
                    total += read;
                    // Stops as soon as the body exceeds the expected size, even if the server
                    // sends more than it announced.
                    if (total > expectedSize) throw new InvalidDataException("A host csomagja nagyobb a vártnál.");
                    algorithm.AppendData(buffer, 0, read);
                    await target.WriteAsync(buffer.AsMemory(0, read), cancellationToken).ConfigureAwait(false);
                    progress?.Invoke(new(HostReleaseDownloadPhase.Downloading, total, expectedSize));
                }
                await target.FlushAsync(cancellationToken).ConfigureAwait(false);
                // Length and digest are both checked, against the flushed file, before any path or
                // handle is returned. Convert.ToHexString gives uppercase, so the comparison
                // ignores case.
                if (target.Length != expectedSize || !Convert.ToHexString(algorithm.GetHashAndReset()).Equals(hash, StringComparison.OrdinalIgnoreCase))
                    throw new InvalidDataException("A host csomagja sérült vagy elavult.");
                // Without a cache, the handle is rewound and handed out only for openCore;
                // otherwise owner disposes it.
                if (cachePath is null) { target.Position = 0; return (path, openCore ? target : null); }
            }
            catch when (openCore) { await target.DisposeAsync().ConfigureAwait(false); throw; }
            // Reached only when a cache path exists. The rewind lets the next copy start from the
            // first byte.
            target.Position = 0;
            // Transaction-start uses this handle as the final admitted byte authority. A durable cache is
            // a warm path only; a cache-write failure must not discard a fully hashed, in-use setup handle.
            if (openCore) { await TryCacheCoreAsync(target, cachePath, cancellationToken).ConfigureAwait(false); return (cachePath, target); }
            // Without openCore, the verified cache file is copied into the target directory, and
            // target is disposed by the surrounding using.
            await using (target.ConfigureAwait(false)) await new FileStream(cachePath, FileMode.Open, FileAccess.Read, FileShare.None, 128 * 1024, useAsync: true).CopyToAsync(File.Create(path), cancellationToken).ConfigureAwait(false);
            return (path, null);
        }
        throw new KeyNotFoundException("Nincs ilyen szerepkörű kiadóanyag.");
    }

    /// <summary>
    /// Rejects directories and reparse points before opening. It then hashes the whole file and
    /// returns it rewound to position 0 on a match; on a mismatch the stream is disposed and the
    /// exception propagates.
    /// </summary>
    private static async Task<FileStream> OpenVerifiedCoreAsync(string path, long expectedSize, string expectedHash, CancellationToken cancellationToken)
    {
        if ((File.GetAttributes(path) & (FileAttributes.Directory | FileAttributes.ReparsePoint)) != 0) throw new InvalidDataException("A telepítőanyag nem közönséges fájl.");
        var core = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read, 128 * 1024, useAsync: true);
        try
        {
            if (core.Length != expectedSize || !Convert.ToHexString(await System.Security.Cryptography.SHA256.HashDataAsync(core, cancellationToken).ConfigureAwait(false)).Equals(expectedHash, StringComparison.OrdinalIgnoreCase))
                throw new InvalidDataException("A telepítőanyag mérete vagy SHA-256 értéke eltér.");
            core.Position = 0;
            return core;
        }
        catch { core.Dispose(); throw; }
    }

    /// <summary>
    /// Copies from the handle's current position into a uniquely named temporary file, forces it to
    /// disk, then moves it over cachePath. IO and access errors are swallowed, while cancellation
    /// still propagates.
    /// </summary>
    private static async Task TryCacheCoreAsync(FileStream core, string cachePath, CancellationToken cancellationToken)
    {
        var temporary = cachePath + ".partial-" + Guid.NewGuid().ToString("N");
        try
        {
            await using (var target = new FileStream(temporary, FileMode.CreateNew, FileAccess.Write, FileShare.None, 128 * 1024, useAsync: true))
            {
                await core.CopyToAsync(target, cancellationToken).ConfigureAwait(false);
                target.Flush(true);
            }
            File.Move(temporary, cachePath, overwrite: true);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException) { }
        finally { core.Position = 0; try { File.Delete(temporary); } catch (Exception ex) when (ex is IOException or UnauthorizedAccessException) { } }
    }

    /// <summary>
    /// The regex already rules out "." and "..", because the first character must be a letter or
    /// digit.
    /// </summary>
    private static bool IsSegment(string value) => value is { } && value is not ("." or "..") && SegmentPattern.IsMatch(value);
    private async Task<byte[]> ReadLimitedAsync(Uri uri, CancellationToken cancellationToken)
    {
        using var response = await httpClient.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
        CheckResponse(response, uri);
        // A declared length over 1 MiB is rejected early. The copy below still enforces the cap
        // when no length is sent or the sent length is too small.
        if (response.Content.Headers.ContentLength is > ManifestLimit) throw new InvalidDataException("A host kiadásjegyzéke túl nagy.");
        await using var source = await response.Content.ReadAsStreamAsync(cancellationToken).ConfigureAwait(false);
        using var target = new MemoryStream();
        await CopyLimitedAsync(source, target, ManifestLimit, cancellationToken).ConfigureAwait(false);
        return target.ToArray();
    }
    private static void CheckResponse(HttpResponseMessage response, Uri expected)
    {
        // Only exactly 200 is accepted, so 206 and other 2xx codes fail. A redirect to any other
        // URI fails as well.
        if (response.StatusCode != System.Net.HttpStatusCode.OK || response.RequestMessage?.RequestUri != expected)
            throw new HttpRequestException($"A host nem a várt HTTPS-fájlt adta: {expected}");
    }
    private static async Task CopyLimitedAsync(Stream source, Stream destination, long limit, CancellationToken cancellationToken)
    {
        var buffer = new byte[8192];
        var total = 0L;
        // Reads until a zero-length read signals end of stream. Each read is counted before it is
        // written.
        while (await source.ReadAsync(buffer, cancellationToken).ConfigureAwait(false) is > 0 and var read)
        {
            total += read;
            if (total > limit) throw new InvalidDataException("A host kiadásjegyzéke túl nagy.");
            await destination.WriteAsync(buffer.AsMemory(0, read), cancellationToken).ConfigureAwait(false);
        }
    }
}
