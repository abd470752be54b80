/*
 * Immutable records describe one user's access grants. A module grant is scoped to a company and a
 * module code, and carries an optional profile, an optional validity window and per-function
 * overrides. A global grant has the same flags with no company or module.
 */
using System;
using System.Collections.Generic;

namespace Minovel.OS.Contracts.Users;

public sealed record OsModuleGrant
{
    public Guid UserId { get; init; }
    public Guid CompanyId { get; init; }
    public string ModuleCode { get; init; } = string.Empty;
    /// <summary>
    /// Defaults to true, so a grant is active unless the initializer sets it to false.
    /// </summary>
    public bool IsActive { get; init; } = true;
    public string? ProfileCode { get; init; }
    public DateTimeOffset? ValidFromUtc { get; init; }
    public DateTimeOffset? ValidUntilUtc { get; init; }
    public string Source { get; init; } = string.Empty;
    /// <summary>
    /// Defaults to an empty array when no overrides are given.
    /// </summary>
    public IReadOnlyList<OsFunctionGrant> Overrides { get; init; } =
        System.Array.Empty<OsFunctionGrant>();
}

public sealed record OsGlobalGrant
{
    public Guid UserId { get; init; }
    public bool IsActive { get; init; } = true;
    public string? ProfileCode { get; init; }
    public DateTimeOffset? ValidFromUtc { get; init; }
    public DateTimeOffset? ValidUntilUtc { get; init; }
    public string Source { get; init; } = string.Empty;
}

public sealed record OsFunctionGrant(
    string FunctionCode,
    OsFunctionOverride Decision);
