using System;

namespace Minovel.OS.Contracts.Users;

/// <summary>
/// Request body asking whether a request log ID is still eligible for
/// StoredRights preview snapshot recovery.
/// </summary>
public sealed record OsStoredRightsPreviewAccessRequest(Guid RequestId);
