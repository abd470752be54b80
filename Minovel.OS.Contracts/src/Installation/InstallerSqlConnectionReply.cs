/*
 * Holds the result of an SQL connection check: server details and permission flags stay null when
 * they are unknown.
 */
namespace Minovel.OS.Contracts.Installation;

public sealed record InstallerSqlConnectionReply(
    string DataSource,
    bool ConnectionSucceeded,
    string Status,
    string? ProductVersion = null,
    string? Edition = null,
    bool? CanProvisionLocalOs = null,
    bool? DatabaseAccessible = null,
    bool? CanCreateDatabase = null,
    bool? CanWriteDatabase = null,
    bool? CanAlterSchema = null)
{
    /// <summary>
    /// Requires a successful connection and a major version from 14 to 17, so "16.0.1000.6" gives
    /// true, while a null version gives false.
    /// </summary>
    public bool SupportQualified =>
        ConnectionSucceeded
        && int.TryParse(ProductVersion?.Split('.')[0], out var major)
        && major is >= 14 and <= 17;
}
