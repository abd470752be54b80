using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Minovel.OS.Contracts.Klienskapu;

namespace Minovel.eVAT.Setup.PackageEntry.DeviceProof;

public sealed class KlienskapuDeviceStateStore
{
    private static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web);

    private static readonly TimeSpan FileLockTimeout = TimeSpan.FromSeconds(10);
    private readonly string _filePath;
    private readonly string _mutexName;
    private readonly DpapiSecretStore _secretStore;

    public KlienskapuDeviceStateStore(string filePath) : this(filePath, new DpapiSecretStore())
    {
    }

    public KlienskapuDeviceStateStore(string filePath, DpapiSecretStore secretStore)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(filePath);
        _filePath = filePath;
        // The mutex name is derived from the full path, so every store instance pointing at the
        // same file shares one lock across processes.
        _mutexName = CreateMutexName(filePath);
        _secretStore = secretStore ?? throw new ArgumentNullException(nameof(secretStore));
    }

    public static KlienskapuDeviceStateStore CreateDefault()
    {
        var folder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "Minovel.OS",
            "_local");
        return new KlienskapuDeviceStateStore(Path.Combine(folder, "klienskapu-device.json"));
    }

    public KlienskapuDeviceClientState? Load()
    {
        return WithFileLock(() =>
        {
            if (!File.Exists(_filePath))
            {
                return null;
            }

            return JsonSerializer.Deserialize<KlienskapuDeviceClientState>(File.ReadAllText(_filePath), JsonOptions);
        });
    }

    public KlienskapuDeviceClientState LoadOrCreate(string environmentId)
    {
        // A blank or missing environment becomes "default", and matching is case-insensitive, so
        // "Prod" and "prod" reuse the same identity.
        var normalizedEnvironment = string.IsNullOrWhiteSpace(environmentId) ? "default" : environmentId.Trim();
        // Load and the later Save each take the lock separately, so another process may write
        // between the read and the write.
        var existing = Load();
        if (existing is not null && string.Equals(existing.EnvironmentId, normalizedEnvironment, StringComparison.OrdinalIgnoreCase))
        {
            return existing;
        }

        if (existing is not null)
        {
            // Moving to another environment keeps the key pair and installation id but clears the
            // server-assigned device id and last status.
            var migrated = existing with
            {
                DeviceId = null,
                EnvironmentId = normalizedEnvironment,
                LastStatus = null,
                LastChannel = null,
                LastSeenAtUtc = null,
            };
            Save(migrated);
            return migrated;
        }

        // A new 2048-bit key pair is made only when no state file exists; the private key is
        // stored only in its protected form.
        using var rsa = RSA.Create(2048);
        var privateKeyPkcs8 = Convert.ToBase64String(rsa.ExportPkcs8PrivateKey());
        var publicKeySpki = Convert.ToBase64String(rsa.ExportSubjectPublicKeyInfo());
        var state = new KlienskapuDeviceClientState
        {
            EnvironmentId = normalizedEnvironment,
            InstallationId = Guid.NewGuid().ToString("N"),
            ClientPublicKey = publicKeySpki,
            ProtectedPrivateKey = _secretStore.ProtectToBase64(privateKeyPkcs8),
            CreatedAtUtc = DateTimeOffset.UtcNow,
        };
        Save(state);
        return state;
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

        // Unprotecting works only for the same Windows user that created the state, because the
        // secret store uses the current-user scope.
        var privateKeyPkcs8 = Convert.FromBase64String(_secretStore.UnprotectFromBase64(state.ProtectedPrivateKey));
        using var rsa = RSA.Create();
        rsa.ImportPkcs8PrivateKey(privateKeyPkcs8, out _);
        // Signs the UTF-8 bytes of the payload with SHA-256 and PKCS#1 v1.5 padding; the verifier
        // must use the same scheme.
        var signature = rsa.SignData(
            Encoding.UTF8.GetBytes(proofPayload),
            HashAlgorithmName.SHA256,
            RSASignaturePadding.Pkcs1);
        return Convert.ToBase64String(signature);
    }

    private static string CreateMutexName(string filePath)
    {
        // Upper-casing before hashing makes paths that differ only in case map to the same mutex,
        // matching case-insensitive Windows paths.
        var fullPath = Path.GetFullPath(filePath).ToUpperInvariant();
        var hash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(fullPath)));
        // The Local\ prefix limits the mutex to the current session, and the hex SHA-256 keeps the
        // name short and free of path separators.
        return $@"Local\Minovel.OS.KlienskapuDeviceState.{hash}";
    }

    private T WithFileLock<T>(Func<T> action)
    {
        using var mutex = new Mutex(false, _mutexName);
        var acquired = false;
        try
        {
            try
            {
                acquired = mutex.WaitOne(FileLockTimeout);
            }
            catch (AbandonedMutexException)
            {
                // An abandoned mutex is still owned by this thread after the wait, so it counts as
                // acquired and must be released.
                acquired = true;
            }

            if (!acquired)
            {
                throw new IOException($"A Klienskapu eszközállapot fájl zárolása időtúllépés miatt nem sikerült: {_filePath}");
            }

            return action();
        }
        finally
        {
            // Release only after a successful wait; ReleaseMutex on a mutex this thread does not
            // own throws.
            if (acquired)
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

public sealed record KlienskapuDeviceClientState
{
    public Guid? DeviceId { get; init; }

    public required string EnvironmentId { get; init; }

    public required string InstallationId { get; init; }

    public required string ClientPublicKey { get; init; }

    public required string ProtectedPrivateKey { get; init; }

    public required DateTimeOffset CreatedAtUtc { get; init; }

    public KlienskapuDeviceStatus? LastStatus { get; init; }

    public KlienskapuAccessChannel? LastChannel { get; init; }

    public DateTimeOffset? LastSeenAtUtc { get; init; }
}
