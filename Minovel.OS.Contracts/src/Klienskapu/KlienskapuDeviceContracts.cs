/*
 * Defines device status and access channel enums. Each is written to JSON as member names through
 * its generic string converter. Explicit numbers are pinned, so later members such as
 * PublicClientMaintenanceHealth can be appended without renumbering.
 */
using System.Text.Json.Serialization;

namespace Minovel.OS.Contracts.Klienskapu;

[JsonConverter(typeof(JsonStringEnumConverter<KlienskapuDeviceStatus>))]
public enum KlienskapuDeviceStatus
{
    PendingApproval = 0,
    Approved = 1,
    Blocked = 2,
    Revoked = 3,
    Verified = 4,
}

[JsonConverter(typeof(JsonStringEnumConverter<KlienskapuAccessChannel>))]
public enum KlienskapuAccessChannel
{
    Local = 0,
    OfficeLan = 1,
    Vpn = 2,
    FixedEndpoint = 3,
    CloudEndpoint = 4,
    Mediated = 5,
    Unknown = 6,
    PublicClientMaintenanceHealth = 7,
}
