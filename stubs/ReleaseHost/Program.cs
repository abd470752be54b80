// Stands in for the release host https://updates.example/updates/release/ that the setup's
// HostReleasePackageDownloader reads. It serves, from one folder:
//   <version>/app.zip            the pinned core package, and <version>/app.zip.meta, its size in bytes
//   stable.json                  the manifest of the newest version folder under stable/
//   releases/<channel>.json      the manifest of the newest version folder under releases/
//   any other file below the folder, e.g. stable/<version>/<file>
// Manifests are built from the files on disk at each request: one artifact per file, its role the
// file name before the first dot, with the file's real SHA-256 and size, so a changed byte fails
// verification. Usage: ReleaseHost <folder> <certificate.pem> <key.pem> [port]; listens on 127.0.0.1 only.
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

var root = Path.GetFullPath(args[0]);
var certificate = X509Certificate2.CreateFromPemFile(args[1], args[2]);
var builder = WebApplication.CreateBuilder();
builder.WebHost.ConfigureKestrel(kestrel => kestrel.Listen(IPAddress.Loopback, args.Length > 3 ? int.Parse(args[3]) : 443,
    listen => listen.UseHttps(certificate)));
var app = builder.Build();
var release = app.MapGroup("/updates/release");
release.MapGet("/stable.json", () => Manifest("stable", "stable"));
release.MapGet("/releases/{channel}.json", (string channel) => Manifest(channel, "releases"));
release.MapGet("/{version}/app.zip.meta", (string version) => Find($"{version}/app.zip") is { } file
    ? Results.Text(new FileInfo(file).Length.ToString(System.Globalization.CultureInfo.InvariantCulture))
    : Results.NotFound());
release.MapGet("/{**path}", (string path) => Find(path) is { } file ? Results.File(file, "application/octet-stream") : Results.NotFound());
app.Run();

// A path is served only when it names an existing file inside the folder.
string? Find(string relative)
{
    var full = Path.GetFullPath(Path.Combine(root, relative));
    return full.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.Ordinal) && File.Exists(full) ? full : null;
}

IResult Manifest(string channel, string area)
{
    var newest = Directory.Exists(Path.Combine(root, area))
        ? Directory.GetDirectories(Path.Combine(root, area)).Select(Path.GetFileName)
            .Where(name => Version.TryParse(name, out _)).MaxBy(name => Version.Parse(name!))
        : null;
    if (newest is null) return Results.NotFound();
    var artifacts = Directory.GetFiles(Path.Combine(root, area, newest)).Order(StringComparer.Ordinal).Select(file =>
    {
        using var stream = File.OpenRead(file);
        var name = Path.GetFileName(file);
        return new
        {
            id = name,
            role = name.Split('.')[0],
            fileName = name,
            version = newest,
            sha256 = Convert.ToHexString(SHA256.HashData(stream)),
            sizeBytes = stream.Length
        };
    }).ToArray();
    return Results.Json(new { channel, layout = $"{area}/{newest}/", artifacts });
}
