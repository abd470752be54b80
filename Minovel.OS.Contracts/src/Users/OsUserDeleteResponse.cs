/*
 * Result of a delete: it echoes the user id and gives an outcome flag and a message.
 */
using System;

namespace Minovel.OS.Contracts.Users;

public sealed record OsUserDeleteResponse
{
    public Guid UserId { get; init; }

    public bool Deleted { get; init; }

    public string Message { get; init; } = string.Empty;
}
