/*
 * Describes an SQL connection or database access check, with SQL authentication off, encryption
 * on, certificate validation on and an existing database as the defaults.
 */
using System.Text.Json.Serialization;

namespace Minovel.OS.Contracts.Installation;

/// <summary>
/// SQL-kiszolgáló felderítése vagy kiválasztott kiszolgálóhoz tartozó adatbázis-hozzáférés vizsgálata.
/// </summary>
public sealed record InstallerSqlConnectionRequest(
    string DataSource,
    string DatabaseName,
    bool UseSqlAuthentication = false,
    string? Username = null,
    string? Password = null,
    bool Encrypt = true,
    bool TrustServerCertificate = false,
    bool ExistingDatabase = true)
{
    /// <summary>
    /// The property is redeclared from the positional parameter so that the attribute applies,
    /// which keeps the password out of JSON output.
    /// </summary>
    [JsonIgnore]
    public string? Password { get; init; } = Password;
    
    /// <summary>
    /// Replaces the generated record text, which would otherwise print every property, including
    /// Password.
    /// </summary>
    public override string ToString() => "SQL-kapcsolati kérés (hitelesítőadatok nélkül)";
}
