/*
 * Returns the names of the SQL servers found, together with any error texts from discovery.
 */
using System.Collections.Generic;

namespace Minovel.OS.Contracts.Installation;

public sealed record InstallerSqlDiscoveryReply(
    IReadOnlyList<string> Servers,
    IReadOnlyList<string> Errors);
