/*
 * Builds the exact pipe-separated strings that a device proof is computed over, in two versions.
 * Version 1 covers only the device id, environment and channel. Version 2 adds a Unix timestamp, a
 * 128-bit hex nonce, the HTTP method and a canonical path and query. The public normalizing
 * helpers are what make two sides build identical strings from differently written input.
 */
using System;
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
        // A null or blank environment id becomes "default", so a device with no environment and
        // one set to "default" produce the same payload.
        var normalizedEnvironment = string.IsNullOrWhiteSpace(environmentId)
            ? "default"
            : environmentId.Trim();

        return string.Join(
            '|',
            Version1,
            deviceId.ToString("D"),
            normalizedEnvironment,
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
        var normalizedEnvironment = string.IsNullOrWhiteSpace(environmentId)
            ? "default"
            : environmentId.Trim();
        var normalizedNonce = NormalizeNonce(nonce);
        var normalizedMethod = NormalizeHttpMethod(httpMethod);
        var normalizedPathAndQuery = CanonicalizePathAndQuery(pathAndQuery);

        // Environment and path are base64url-encoded, so a '|' inside them cannot shift the field
        // boundaries. Invalid nonces, methods or paths throw before anything is built.
        return string.Join(
            '|',
            Version2,
            deviceId.ToString("D"),
            EncodeVariableField(normalizedEnvironment),
            channel.ToString(),
            timestampUnixSeconds.ToString(CultureInfo.InvariantCulture),
            normalizedNonce,
            normalizedMethod,
            EncodeVariableField(normalizedPathAndQuery));
    }

    public static string CreateNonce()
    {
        // 16 random bytes give 32 uppercase hex characters.
        return Convert.ToHexString(RandomNumberGenerator.GetBytes(NonceSizeBytes));
    }

    public static bool TryNormalizeNonce(string? nonce, out string normalizedNonce)
    {
        normalizedNonce = string.Empty;
        // The trimmed text must be exactly 32 characters, which is 16 bytes, before any parsing is
        // tried.
        if (string.IsNullOrWhiteSpace(nonce) || nonce.Trim().Length != NonceSizeBytes * 2)
        {
            return false;
        }

        try
        {
            var bytes = Convert.FromHexString(nonce.Trim());
            if (bytes.Length != NonceSizeBytes)
            {
                return false;
            }

            // Re-encoding gives uppercase hex, so lowercase and uppercase forms of one nonce
            // normalize to the same text.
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

        var value = pathAndQuery.Trim();
        if (Uri.TryCreate(value, UriKind.Absolute, out var absolute))
        {
            value = absolute.GetComponents(UriComponents.PathAndQuery, UriFormat.UriEscaped);
        }

        var fragmentIndex = value.IndexOf('#', StringComparison.Ordinal);
        if (fragmentIndex >= 0)
        {
            value = value[..fragmentIndex];
        }

        // An input that is only a fragment, such as "#top", leaves nothing and maps to the root
        // path.
        if (value.Length == 0)
        {
            return "/";
        }

        // Any value that does not start with '/' gets one: "?a=1" becomes "/?a=1" and "api/x"
        // becomes "/api/x".
        return value[0] switch
        {
            '/' => value,
            '?' => "/" + value,
            _ => "/" + value,
        };
    }

    private static string NormalizeNonce(string nonce)
    {
        if (!TryNormalizeNonce(nonce, out var normalized))
        {
            // Unlike TryNormalizeNonce, this throws, and the message works out to 128 bits.
            throw new ArgumentException(
                $"The proof nonce must be a {NonceSizeBytes * 8}-bit hexadecimal value.",
                nameof(nonce));
        }

        return normalized;
    }

    private static string EncodeVariableField(string value)
    {
        // Unpadded base64url: "default" encodes to "ZGVmYXVsdA==" and is stored as "ZGVmYXVsdA".
        var bytes = Encoding.UTF8.GetBytes(value);
        return Convert.ToBase64String(bytes)
            .TrimEnd('=')
            .Replace('+', '-')
            .Replace('/', '_');
    }
}
