/*
 * Result of a save: the stored user, whether it was newly created, and a message. User starts as
 * an empty item.
 */
namespace Minovel.OS.Contracts.Users;

public sealed record OsUserSaveResponse
{
    public OsUserListItem User { get; init; } = new();

    public bool Created { get; init; }

    public string Message { get; init; } = string.Empty;
}
