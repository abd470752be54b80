/*
 * Defines four connectivity mode identifiers as lowercase hyphenated strings: direct, public IP
 * allowlist, public device approval and existing VPN.
 */
namespace Minovel.OS.Contracts.Installation;

public static class ConnectivityModes
{
    public const string Direct = "direct";
    public const string PublicIpAllowlist = "public-ip-allowlist";
    public const string PublicDeviceApproval = "public-device-approval";
    public const string VpnExisting = "vpn-existing";
}
