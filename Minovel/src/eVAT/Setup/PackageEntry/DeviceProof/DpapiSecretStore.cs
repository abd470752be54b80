/*
 * Encrypts strings with Windows DPAPI under the current user's scope and returns Base64, and
 * reverses this, so only the same Windows user can decrypt them.
 */
using System.Security.Cryptography;
using System.Text;

namespace Minovel.eVAT.Setup.PackageEntry.DeviceProof;

public sealed class DpapiSecretStore
{
    /// <summary>
    /// Both methods must pass these same bytes; changing them makes previously stored values
    /// undecryptable.
    /// </summary>
    private static readonly byte[] Entropy = Encoding.UTF8.GetBytes("Minovel.OS.SecretStore.v1");

    public string ProtectToBase64(string plaintext)
    {
        ArgumentNullException.ThrowIfNull(plaintext);
        var bytes = ProtectedData.Protect(Encoding.UTF8.GetBytes(plaintext), Entropy, DataProtectionScope.CurrentUser);
        return Convert.ToBase64String(bytes);
    }

    public string UnprotectFromBase64(string protectedBase64)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(protectedBase64);
        var bytes = ProtectedData.Unprotect(Convert.FromBase64String(protectedBase64), Entropy, DataProtectionScope.CurrentUser);
        return Encoding.UTF8.GetString(bytes);
    }
}
