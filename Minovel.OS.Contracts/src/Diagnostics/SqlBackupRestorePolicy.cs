/*
 * Decides whether local SQL backup and restore may run by checking whether the configured SQL
 * server name points at the machine running the code. Evaluate strips a protocol prefix, a named
 * instance and a port from the server string. It then compares the remaining host with local
 * aliases and the machine name. EnsureAllowed calls Evaluate with the current machine and throws
 * with the returned message when the capability is disabled.
 */
namespace Minovel.OS.Contracts.Diagnostics;

public sealed record SqlBackupRestoreCapabilityRequest(string CompanyId);

public sealed record SqlBackupRestoreCapability(
    bool Enabled,
    string? ReasonCode,
    string? Message)
{
    public const string Route = "support/backup/capability";
}

public static class SqlBackupRestorePolicy
{
    public const string DisabledCode = "remote-sql-backup-admin-managed";
    public const string UnknownCode = "sql-backup-locality-unverified";
    public const string AdminMessage =
        "Külön SQL-kiszolgálón a mentést és visszatöltést a rendszergazda kezeli. " +
        "Az OS/eVAT saját mentési és visszatöltési műveletei ki vannak kapcsolva.";

    public static SqlBackupRestoreCapability Evaluate(
        string? server,
        string? executingMachine = null)
    {
        string current = executingMachine ?? Environment.MachineName;
        // An empty or whitespace server or machine name gives the unverified code instead of a
        // guess.
        if (string.IsNullOrWhiteSpace(server) || string.IsNullOrWhiteSpace(current))
            return new SqlBackupRestoreCapability(
                false,
                UnknownCode,
                "Az SQL-kiszolgáló helyi azonossága nem ellenőrizhető. A mentést és visszatöltést a rendszergazda kezeli.");

        string host = server.Trim();
        if (host.StartsWith("tcp:", StringComparison.OrdinalIgnoreCase))
            host = host[4..];
        else if (host.StartsWith("np:", StringComparison.OrdinalIgnoreCase))
            host = host[3..].TrimStart('\\');
        else if (host.StartsWith("lpc:", StringComparison.OrdinalIgnoreCase))
            host = host[4..];
        else if (host.Contains(':') && !host.StartsWith("[::1]", StringComparison.Ordinal))
            return new SqlBackupRestoreCapability(false, UnknownCode, AdminMessage);

        // Example: "tcp:SRV01\SQLEXPRESS,1433" is reduced to "SRV01\SQLEXPRESS,1433" and then to
        // "SRV01", which counts as local only when the machine name is SRV01.
        int instance = host.IndexOf('\\');
        if (instance >= 0)
            host = host[..instance];

        int port = host.IndexOf(',');
        if (port >= 0)
            host = host[..port];

        bool local = host.Equals(".", StringComparison.Ordinal)
            || host.Equals("(local)", StringComparison.OrdinalIgnoreCase)
            || host.Equals("(localdb)", StringComparison.OrdinalIgnoreCase)
            || host.Equals("localhost", StringComparison.OrdinalIgnoreCase)
            || host.Equals("127.0.0.1", StringComparison.Ordinal)
            || host.Equals("[::1]", StringComparison.Ordinal)
            || host.Equals(current, StringComparison.OrdinalIgnoreCase);

        return local
            ? new SqlBackupRestoreCapability(
                true,
                "local-sql",
                "A szolgáltatásgépen helyi SQL mentési és visszatöltési műveletei elérhetők.")
            : new SqlBackupRestoreCapability(false, DisabledCode, AdminMessage);
    }

    /// <summary>
    /// Uses the current machine name, because no executing machine is passed.
    /// </summary>
    public static void EnsureAllowed(string? server)
    {
        SqlBackupRestoreCapability capability = Evaluate(server);
        if (!capability.Enabled)
            throw new InvalidOperationException(capability.Message);
    }
}
