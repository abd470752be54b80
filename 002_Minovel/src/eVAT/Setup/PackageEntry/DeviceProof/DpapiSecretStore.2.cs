using System.Security.Cryptography;
using System.Text;

namespace Minovel.eVAT.Setup.PackageEntry.DeviceProof;

public sealed class DpapiSecretStore
{
    /// <summary>
    /// Protect and Unprotect must use the same entropy, so changing this value makes every stored
    /// secret unreadable.
    /// </summary>
    private static readonly byte[] Entropy = Encoding.UTF8.GetBytes("Minovel.OS.SecretStore.v1");

    public string ProtectToBase64(string plaintext)
    {
        ArgumentNullException.ThrowIfNull(plaintext);
        var bytes = ProtectedData.Protect(
            Encoding.UTF8.GetBytes(plaintext),
            Entropy,
            DataProtectionScope.CurrentUser);
        return Convert.ToBase64String(bytes);
    }

    public string UnprotectFromBase64(string protectedBase64)
    {
        // Unlike ProtectToBase64, an empty input is rejected here, because an empty string is
        // never valid protected output.
        ArgumentException.ThrowIfNullOrWhiteSpace(protectedBase64);
        var bytes = ProtectedData.Unprotect(
            Convert.FromBase64String(protectedBase64),
            Entropy,
            DataProtectionScope.CurrentUser);
        return Encoding.UTF8.GetString(bytes);
    }
}
