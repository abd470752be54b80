/*
 * Immutable row pairing one user's personal access decision for a module function with a device
 * gate and the gate that combines them.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using Minovel.OS.Contracts.Klienskapu;

namespace Minovel.OS.Contracts.Users;

public sealed record OsStoredRightsPreviewRow
{
    public Guid UserId { get; init; }
    public Guid CompanyId { get; init; }
    public string ModuleCode { get; init; } = "EVAT";
    public string FunctionCode { get; init; } = "";
    /// <summary>
    /// Unless set, the row describes an unavailable rights store, with an AccessStoreUnavailable
    /// decision and the state "unavailable".
    /// </summary>
    public OsAccessDecision PersonalDecision { get; init; } =
        new(OsAccessReason.AccessStoreUnavailable);
    public string PersonalState { get; init; } = "unavailable";
    public string PersonalOrigin { get; init; } = "stored-rights";

    /// <summary>
    /// DeviceGate and CombinedGate have no initializer, so they hold their type's default value
    /// unless set.
    /// </summary>
    public OsStoredRightsPreviewGate DeviceGate { get; init; }
    public string DeviceReason { get; init; } = "";
    public string DeviceOrigin { get; init; } = "klienskapu-stored";

    public OsStoredRightsPreviewGate CombinedGate { get; init; }
    public string CombinedReason { get; init; } = "";

    public bool NoSeparateUserDeviceRule { get; init; } = true;
}
