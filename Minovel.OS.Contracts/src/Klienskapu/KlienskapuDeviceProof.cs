/*
 * Builds the canonical text of a device proof and normalizes its inputs. The v1 payload joins a
 * version tag, the device id, the environment and the channel with '|'. V2 adds a Unix-seconds
 * timestamp, a 16-byte hex nonce, the HTTP method, and the path with its query. The v2 inputs pass
 * through the public normalizers first, so differing case, spacing or a full URL yield the same
 * text.
 */
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace Minovel.OS.Contracts.Klienskapu;

public static class KlienskapuDeviceProof
{
    public const string Version1 = "klienskapu-device-proof-v1";
    public const string Version2 = "klienskapu-device-proof-v2";
    public const int NonceSizeBytes = 16;

    public static string CreatePayload(Guid deviceId, string environmentId, KlienskapuAccessChannel channel)
    {
        // A blank environment becomes "default"; any other value is trimmed, so "  prod " gives
        // "prod".
        var normalizedEnvironmentId = string.IsNullOrWhiteSpace(environmentId)
            ? "default"
            : environmentId.Trim();

        return string.Join(
            "|",
            Version1,
            deviceId.ToString("D"),
            normalizedEnvironmentId,
            channel.ToString());
    }

    public static string CreateV2Payload(
        Guid deviceId,
        string environmentId,
        KlienskapuAccessChannel channel,
        long timestampUnixSeconds,
        string nonce,
        string httpMethod,
        string pathAndQuery)
    {
        var normalizedEnvironmentId = string.IsNullOrWhiteSpace(environmentId)
            ? "default"
            : environmentId.Trim();
        var normalizedNonce = NormalizeNonce(nonce);
        var normalizedMethod = NormalizeHttpMethod(httpMethod);
        var normalizedPathAndQuery = CanonicalizePathAndQuery(pathAndQuery);

        // Free-text fields are base64url-encoded so that a '|' inside them cannot shift the
        // separators, and the timestamp is written with invariant digits.
        return string.Join(
            "|",
            Version2,
            deviceId.ToString("D"),
            EncodeVariableField(normalizedEnvironmentId),
            channel.ToString(),
            timestampUnixSeconds.ToString(CultureInfo.InvariantCulture),
            normalizedNonce,
            normalizedMethod,
            EncodeVariableField(normalizedPathAndQuery));
    }

    public static string CreateNonce()
    {
        // Yields 32 uppercase hex characters.
        return Convert.ToHexString(RandomNumberGenerator.GetBytes(NonceSizeBytes));
    }

    public static bool TryNormalizeNonce(string? nonce, out string normalizedNonce)
    {
        normalizedNonce = string.Empty;
        if (string.IsNullOrWhiteSpace(nonce))
        {
            return false;
        }

        var trimmed = nonce.Trim();
        // This is checked before decoding, since 16 bytes need exactly 32 hex characters.
        if (trimmed.Length != NonceSizeBytes * 2)
        {
            return false;
        }

        try
        {
            var bytes = Convert.FromHexString(trimmed);
            if (bytes.Length != NonceSizeBytes)
            {
                return false;
            }

            // Re-encoding uppercases the value, so lowercase and uppercase input normalize to the
            // same text.
            normalizedNonce = Convert.ToHexString(bytes);
            return true;
        }
        catch (FormatException)
        {
            return false;
        }
    }

    public static string NormalizeHttpMethod(string httpMethod)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(httpMethod);
        return httpMethod.Trim().ToUpperInvariant();
    }

    public static string CanonicalizePathAndQuery(string pathAndQuery)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(pathAndQuery);

        var trimmed = pathAndQuery.Trim();
        if (Uri.TryCreate(trimmed, UriKind.Absolute, out var uri) && !uri.IsFile)
        {
            trimmed = uri.GetComponents(UriComponents.PathAndQuery, UriFormat.UriEscaped);
        }

        // A fragment is dropped, so "/a#x" gives "/a".
        var fragmentIndex = trimmed.IndexOf('#', StringComparison.Ordinal);
        if (fragmentIndex >= 0)
        {
            trimmed = trimmed[..fragmentIndex];
        }

        // Input that was only a fragment, such as "#x", becomes the root.
        if (trimmed.Length == 0)
        {
            return "/";
        }

        // A leading slash is ensured: "?x=1" gives "/?x=1" and "a" gives "/a".
        return trimmed[0] switch
        {
            '/' => trimmed,
            '?' => "/" + trimmed,
            _ => "/" + trimmed
        };
    }

    private static string NormalizeNonce(string nonce)
    {
        if (!TryNormalizeNonce(nonce, out var normalizedNonce))
        {
            // CreateV2Payload uses this to throw where TryNormalizeNonce would return false.
            throw new ArgumentException(
                $"The proof nonce must be a {NonceSizeBytes * 8}-bit hexadecimal value.",
                nameof(nonce));
        }

        return normalizedNonce;
    }

    /// <summary>
    /// Produces unpadded base64url of the UTF-8 bytes, so "prod" gives "cHJvZA".
    /// </summary>
    private static string EncodeVariableField(string value)
    {
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(value))
            .TrimEnd('=')
            .Replace('+', '-')
            .Replace('/', '_');
    }
}
