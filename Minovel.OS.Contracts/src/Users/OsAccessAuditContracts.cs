/*
 * Immutable records carry an access audit entry: an operation id, time, actor, summary and a list
 * of before/after changes. Separate records group company ids found at a source path, together
 * with any problems reported for that group.
 */
using System;
using System.Collections.Generic;

namespace Minovel.OS.Contracts.Users;

public sealed record OsAccessAuditItem(
    Guid OperationId,
    DateTimeOffset AtUtc,
    string Actor,
    string Summary)
{
    /// <summary>
    /// Defaults to an empty array when the initializer doesn't set it, so an entry with no changes
    /// needs no list.
    /// </summary>
    public IReadOnlyList<OsAccessImpact> Changes { get; init; } =
        System.Array.Empty<OsAccessImpact>();
}

public sealed record OsAccessImpact(string Subject, string Before, string After);

public sealed record OsAccessCompanyListGroup(
    string SourceApp,
    string Path,
    IReadOnlyList<Guid> CompanyIds,
    IReadOnlyList<string> Problems)
{
    public string GroupId { get; init; } = string.Empty;
    public string SourceId { get; init; } = string.Empty;
}
