/*
 * Request and response shapes for a user list, filtered by search text and active state.
 */
using System;
using System.Collections.Generic;

namespace Minovel.OS.Contracts.Users;

public sealed record OsUserListRequest
{
    public string SearchText { get; init; } = string.Empty;

    public bool IncludeInactive { get; init; }

    /// <summary>
    /// Defaults to 500 items when the caller sets no limit.
    /// </summary>
    public int MaxItems { get; init; } = 500;
}

public sealed record OsUserListResponse
{
    public DateTimeOffset GeneratedAtUtc { get; init; } = DateTimeOffset.UtcNow;

    public int TotalCount { get; init; }

    public IReadOnlyList<OsUserListItem> Items { get; init; } = Array.Empty<OsUserListItem>();
}
