/*
 * Keeps the device's registration record and RSA key pair in one JSON file, holding the private
 * key only in the form the secret store returns. Every read and write runs under a named mutex
 * derived from the file's full path, so processes in the same session take turns on that file.
 * LoadOrCreate builds on Load and Save, while SignProof works only on a state the caller already
 * loaded.
 */
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Minovel.OS.Contracts.Klienskapu;

namespace Minovel.eVAT.Setup.PackageEntry.DeviceProof;

public sealed class KlienskapuDeviceStateStore
{
    /// <summary>
    /// Web defaults mean camelCase property names and case-insensitive reading.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web);
    private static readonly TimeSpan FileLockTimeout = TimeSpan.FromSeconds(10);

    private readonly DpapiSecretStore _secretStore;
    private readonly string _filePath;
    private readonly string _mutexName;

    public KlienskapuDeviceStateStore(string filePath)
        : this(filePath, new DpapiSecretStore())
    {
    }

    public KlienskapuDeviceStateStore(string filePath, DpapiSecretStore secretStore)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(filePath);
        _filePath = filePath;
        _mutexName = CreateMutexName(filePath);
        _secretStore = secretStore ?? throw new ArgumentNullException(nameof(secretStore));
    }

    public static KlienskapuDeviceStateStore CreateDefault()
    {
        var directory = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "Minovel.OS",
            "_local");
        return new KlienskapuDeviceStateStore(Path.Combine(directory, "klienskapu-device.json"));
    }

    public KlienskapuDeviceClientState? Load()
    {
        return WithFileLock(() =>
        {
            if (!File.Exists(_filePath))
            {
                return null;
            }

            var json = File.ReadAllText(_filePath);
            return JsonSerializer.Deserialize<KlienskapuDeviceClientState>(json, JsonOptions);
        });
    }

    public KlienskapuDeviceClientState LoadOrCreate(string environmentId)
    {
        // Blank ids become default, others are trimmed, and the comparison ignores case, so " Prod
        // " reuses the registration stored for prod.
        var normalizedEnvironmentId = string.IsNullOrWhiteSpace(environmentId)
            ? "default"
            : environmentId.Trim();

        var existing = Load();
        if (existing is not null && string.Equals(existing.EnvironmentId, normalizedEnvironmentId, StringComparison.OrdinalIgnoreCase))
        {
            return existing;
        }

        if (existing is not null)
        {
            // Keeps the key pair and installation id but clears everything tied to the old
            // registration, so the device must register again.
            var rebound = existing with
            {
                DeviceId = null,
                EnvironmentId = normalizedEnvironmentId,
                LastStatus = null,
                LastChannel = null,
                LastSeenAtUtc = null
            };

            Save(rebound);
            return rebound;
        }

        // On first run a new 2048-bit key pair is created. The private key is exported as PKCS#8
        // and the public key as SubjectPublicKeyInfo, both in Base64, and only the public key is
        // stored in clear.
        using var rsa = RSA.Create(2048);
        var privateKeyBase64 = Convert.ToBase64String(rsa.ExportPkcs8PrivateKey());
        var publicKeyBase64 = Convert.ToBase64String(rsa.ExportSubjectPublicKeyInfo());
        var created = new KlienskapuDeviceClientState
        {
            EnvironmentId = normalizedEnvironmentId,
            InstallationId = Guid.NewGuid().ToString("N"),
            ClientPublicKey = publicKeyBase64,
            ProtectedPrivateKey = _secretStore.ProtectToBase64(privateKeyBase64),
            CreatedAtUtc = DateTimeOffset.UtcNow
        };

        Save(created);
        return created;
    }

    public void Save(KlienskapuDeviceClientState state)
    {
        ArgumentNullException.ThrowIfNull(state);

        WithFileLock(() =>
        {
            var directory = Path.GetDirectoryName(_filePath);
            if (!string.IsNullOrWhiteSpace(directory))
            {
                Directory.CreateDirectory(directory);
            }

            var json = JsonSerializer.Serialize(state, JsonOptions);
            File.WriteAllText(_filePath, json);
        });
    }

    public string SignProof(KlienskapuDeviceClientState state, string proofPayload)
    {
        ArgumentNullException.ThrowIfNull(state);
        ArgumentException.ThrowIfNullOrWhiteSpace(proofPayload);

        // The key is unprotected and imported again on every call. The result is a Base64 RSA
        // PKCS#1 v1.5 signature over the SHA-256 hash of the UTF-8 payload.
        var privateKeyBytes = Convert.FromBase64String(_secretStore.UnprotectFromBase64(state.ProtectedPrivateKey));
        using var rsa = RSA.Create();
        rsa.ImportPkcs8PrivateKey(privateKeyBytes, out _);
        var signature = rsa.SignData(Encoding.UTF8.GetBytes(proofPayload), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        return Convert.ToBase64String(signature);
    }

    private static string CreateMutexName(string filePath)
    {
        // Upper-casing the full path lets different casings or relative spellings of one file
        // share a mutex. The hex hash keeps backslashes out of the name apart from the Local\
        // prefix, which limits the mutex to the current session.
        var fullPath = Path.GetFullPath(filePath).ToUpperInvariant();
        var hash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(fullPath)));
        return @"Local\Minovel.OS.KlienskapuDeviceState." + hash;
    }

    private T WithFileLock<T>(Func<T> action)
    {
        using var mutex = new Mutex(false, _mutexName);
        var ownsLock = false;
        try
        {
            try
            {
                // AbandonedMutexException still grants ownership after a holder exits without
                // releasing. A wait longer than ten seconds throws IOException.
                ownsLock = mutex.WaitOne(FileLockTimeout);
            }
            catch (AbandonedMutexException)
            {
                ownsLock = true;
            }

            if (!ownsLock)
            {
                throw new IOException("A Klienskapu eszközállapot fájl zárolása időtúllépés miatt nem sikerült: " + _filePath);
            }

            return action();
        }
        finally
        {
            // Releases only an owned mutex, because releasing one that is not owned throws.
            if (ownsLock)
            {
                mutex.ReleaseMutex();
            }
        }
    }

    private void WithFileLock(Action action)
    {
        WithFileLock<object?>(() =>
        {
            action();
            return null;
        });
    }
}
