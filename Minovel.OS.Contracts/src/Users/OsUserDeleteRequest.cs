/*
 * Asks for one user to be deleted and names the actor who asked.
 */
using System;

namespace Minovel.OS.Contracts.Users;

public sealed record OsUserDeleteRequest
{
    public Guid UserId { get; init; }

    public string ActorDisplayName { get; init; } = string.Empty;
}
