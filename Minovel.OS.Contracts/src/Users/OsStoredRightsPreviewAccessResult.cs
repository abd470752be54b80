/*
 * Immutable result of a stored-rights preview access check, keyed by request id, with status text.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using Minovel.OS.Contracts.Klienskapu;

namespace Minovel.OS.Contracts.Users;

public sealed record OsStoredRightsPreviewAccessResult(
    Guid RequestId,
    bool IsAllowed,
    string Status,
    string Message);
