/*
 * One user as shown in lists and returned after a save: login, names, contact details, activity
 * flag, operator level, granted access packages and timestamps. String fields start empty and the
 * package list starts as an empty array, so none of them is null unless set so.
 */
using System;
using System.Collections.Generic;

namespace Minovel.OS.Contracts.Users;

public sealed record OsUserListItem
{
    public Guid UserId { get; init; }

    public string Login { get; init; } = string.Empty;

    public string DisplayName { get; init; } = string.Empty;

    public string GreetingName { get; init; } = string.Empty;

    public string Email { get; init; } = string.Empty;

    public string Mobile { get; init; } = string.Empty;

    public bool IsActive { get; init; }

    public string OperatorLevel { get; init; } = string.Empty;

    public IReadOnlyList<string> OsAccessPackages { get; init; } = Array.Empty<string>();

    public string Source { get; init; } = string.Empty;

    public DateTimeOffset CreatedAtUtc { get; init; }

    public DateTimeOffset UpdatedAtUtc { get; init; }

    /// <summary>
    /// Null when no last login time is set.
    /// </summary>
    public DateTimeOffset? LastLoginAtUtc { get; init; }
}
