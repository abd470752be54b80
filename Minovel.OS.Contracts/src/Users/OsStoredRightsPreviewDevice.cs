/*
 * Immutable device record: identity, display name, status, allowed access channels, and an
 * optional last channel that is null when none is recorded.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using Minovel.OS.Contracts.Klienskapu;

namespace Minovel.OS.Contracts.Users;

public sealed record OsStoredRightsPreviewDevice(
    Guid DeviceId,
    string EnvironmentId,
    string DisplayName,
    KlienskapuDeviceStatus Status,
    IReadOnlyList<KlienskapuAccessChannel> AllowedChannels,
    KlienskapuAccessChannel? LastChannel);
