/*
 * Turns a "db::server::database" key into a physical database name. The name joins a readable
 * prefix taken from the database name with 24 hex characters of a SHA-256 hash of the
 * case-normalised key.
 */
using System.Security.Cryptography;
using System.Text;

namespace Minovel.OS.Contracts.CompanyRegistry;

public static class CompanyDatabasePhysicalName
{
    public static string BuildOperationalDatabaseName(string databaseKey)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(databaseKey);
        if (!databaseKey.StartsWith("db::", StringComparison.OrdinalIgnoreCase))
            throw new ArgumentException("An explicit database identity is required.", nameof(databaseKey));
        // Searching from index 4 skips the leading "db::", so the next "::" splits server from
        // database; any later "::" stays in the database name.
        var server = databaseKey.IndexOf("::", 4, StringComparison.Ordinal);
        if (server < 0)
            throw new ArgumentException("Invalid database identity.", nameof(databaseKey));
        var serverKey = databaseKey[4..server].Trim().ToLowerInvariant();
        var databaseName = databaseKey[(server + 2)..];
        if (string.IsNullOrWhiteSpace(serverKey) || serverKey.Length > 50 ||
            string.IsNullOrWhiteSpace(databaseName) || databaseName.Length > 128)
            throw new ArgumentException("Invalid database identity.", nameof(databaseKey));
        // Keys that differ only in letter case, or in spaces around the server, hash alike.
        var normalized = "db::" + serverKey + "::" + databaseName.ToUpperInvariant();
        var stablePrefix = new string(databaseName.ToLowerInvariant().Select(static character =>
            char.IsAsciiLetterLower(character) || char.IsAsciiDigit(character) ? character : '_').ToArray());
        stablePrefix = stablePrefix[..Math.Min(stablePrefix.Length, 40)];
        var id = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(normalized)))[..24].ToLowerInvariant();
        // For example, "db::Srv1::Sales-2" gives the prefix "sales_2"; the whole name is at most
        // 9+40+1+24+3 = 77 characters.
        return $"infoevat_{stablePrefix}_{id}_op";
    }
}
