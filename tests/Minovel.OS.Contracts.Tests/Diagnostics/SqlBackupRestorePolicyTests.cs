/*
 * Checks that SQL backup and restore is enabled only for a server name shown to be on this
 * machine, with a reason code otherwise.
 */
using Minovel.OS.Contracts.Diagnostics;

namespace Minovel.OS.Contracts.Tests.Diagnostics;

public class SqlBackupRestorePolicyTests
{
    [Fact]
    public void LocalServerIsAllowedAndRemoteServerIsRefused()
    {
        // The second argument is this machine's name, and a server on MYPC matches it.
        Assert.True(SqlBackupRestorePolicy.Evaluate(@"MYPC\SQLEXPRESS", "MYPC").Enabled);
        SqlBackupRestorePolicy.EnsureAllowed(@".\SQLEXPRESS");

        var error = Assert.Throws<InvalidOperationException>(
            () => SqlBackupRestorePolicy.EnsureAllowed(@"remote-sql-host\SQL"));
        Assert.Equal(SqlBackupRestorePolicy.AdminMessage, error.Message);
    }

    /// <summary>
    /// Protocol prefixes, a comma port, bracketed IPv6, the dot and (local) aliases, and the
    /// machine name in another case are all recognised as this machine.
    /// </summary>
    [Theory]
    [InlineData(".")]
    [InlineData(@"(local)\SQLEXPRESS")]
    [InlineData("localhost,1433")]
    [InlineData("tcp:127.0.0.1,1433")]
    [InlineData(@"np:\\.\pipe\sql\query")]
    [InlineData(@"lpc:mypc\SQL")]
    [InlineData("[::1],1433")]
    public void ServerNamingThisMachineIsLocal(string server)
    {
        var capability = SqlBackupRestorePolicy.Evaluate(server, "MYPC");

        Assert.True(capability.Enabled);
        Assert.Equal("local-sql", capability.ReasonCode);
    }

    /// <summary>
    /// A pipe on another host and a fully qualified name are refused as disabled. A colon port, a
    /// blank server or null cannot be judged and gets the unknown code.
    /// </summary>
    [Theory]
    [InlineData(@"np:\\OTHER\pipe\sql\query", SqlBackupRestorePolicy.DisabledCode)]
    [InlineData("MYPC.corp.local", SqlBackupRestorePolicy.DisabledCode)]
    [InlineData("db.example:1433", SqlBackupRestorePolicy.UnknownCode)]
    [InlineData(" ", SqlBackupRestorePolicy.UnknownCode)]
    [InlineData(null, SqlBackupRestorePolicy.UnknownCode)]
    public void ServerNotProvenLocalIsRefused(string? server, string reasonCode)
    {
        var capability = SqlBackupRestorePolicy.Evaluate(server, "MYPC");

        Assert.False(capability.Enabled);
        Assert.Equal(reasonCode, capability.ReasonCode);
    }
}
