/*
 * An empty record that asks for SQL server discovery and carries no parameters.
 */
namespace Minovel.OS.Contracts.Installation;

public sealed record InstallerSqlDiscoveryRequest;
