/*
 * Carries the editable user fields and the name of the acting user. If a field is not set, it
 * defaults to an empty string, an active user, operator level "munkatars" and no access packages.
 */
using System;
using System.Collections.Generic;

namespace Minovel.OS.Contracts.Users;

public sealed record OsUserSaveRequest
{
    /// <summary>
    /// Nullable here, unlike OsUserListItem.UserId.
    /// </summary>
    public Guid? UserId { get; init; }

    public string Login { get; init; } = string.Empty;

    public string DisplayName { get; init; } = string.Empty;

    public string GreetingName { get; init; } = string.Empty;

    public string Email { get; init; } = string.Empty;

    public string Mobile { get; init; } = string.Empty;

    public bool IsActive { get; init; } = true;

    public string OperatorLevel { get; init; } = "munkatars";

    public IReadOnlyList<string> OsAccessPackages { get; init; } = Array.Empty<string>();

    public string ActorDisplayName { get; init; } = string.Empty;
}
