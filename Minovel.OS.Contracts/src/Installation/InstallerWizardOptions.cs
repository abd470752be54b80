using Minovel.OS.Contracts.Common;

namespace Minovel.OS.Contracts.Installation;

/// <summary>
/// Describes how the Minovel.OS installer should prepare native PDF rendering.
/// </summary>
public sealed record PdfReaderInstallPlan
{
    /// <summary>
    /// Gets the PDF reader installation mode.
    /// </summary>
    public string Mode { get; init; } = PdfReaderInstallModes.Auto;

    /// <summary>
    /// Gets the PDF reader source location.
    /// </summary>
    public string DownloadSource { get; init; } = PdfReaderDownloadSources.AdobeEnterprise;

    /// <summary>
    /// Gets the explicit PDF reader installer URL when custom mode is selected.
    /// </summary>
    public string DownloadUrl { get; init; } = string.Empty;

    /// <summary>
    /// Gets the silent installer arguments without inline credentials.
    /// </summary>
    public string InstallerArguments { get; init; } = "/sPB /rs /msi EULA_ACCEPT=YES";

    /// <summary>
    /// Gets the Adobe Reader language code.
    /// </summary>
    public string Language { get; init; } = "hu_HU";
}

/// <summary>
/// Describes Windows firewall changes created by the installer.
/// </summary>
public sealed record FirewallInstallPlan
{
    /// <summary>
    /// Gets the install firewall policy.
    /// </summary>
    public string Policy { get; init; } = FirewallPolicies.None;

    /// <summary>
    /// Gets the explicit client IP or CIDR allowlist scoped to the OS port.
    /// Empty values are allowed only when <see cref="Policy"/> is
    /// public-device-approval, where partner devices are protected by device
    /// approval and API key authorization instead of a fixed source IP allowlist.
    /// </summary>
    public string AllowedNetwork { get; init; } = string.Empty;
}

/// <summary>
/// Describes how clients should discover or receive the server connection target.
/// Legacy VPN settings are contract-only and not exposed as an operator workflow.
/// </summary>
public sealed record ConnectivityInstallPlan
{
    /// <summary>
    /// Gets the connectivity mode. Only direct is supported now.
    /// </summary>
    public string Mode { get; init; } = ConnectivityModes.Direct;

    /// <summary>
    /// Gets whether VPN is mandatory between client and server.
    /// Legacy contract compatibility only.
    /// </summary>
    public bool VpnRequired { get; init; }

    /// <summary>
    /// Gets the expected VPN Profile or windows-vpn connection name.
    /// </summary>
    public string VpnConnectionName { get; init; } = string.Empty;

    /// <summary>
    /// Gets the expected partner/VPN network, for example 10.234.235.0/24.
    /// </summary>
    public string ExpectedNetwork { get; init; } = string.Empty;

    /// <summary>
    /// Gets whether clients should report/discover their public egress IP.
    /// </summary>
    public bool ClientPublicIpDiscoveryRequired { get; init; }

    /// <summary>
    /// Gets how the client public IP should be registered.
    /// </summary>
    public string ClientPublicIpRegistrationMode { get; init; } = PublicIpRegistrationModes.None;
}

/// <summary>
/// Describes transport and restart security decisions.
/// </summary>
public sealed record SecurityInstallPlan
{
    /// <summary>
    /// Gets whether TLS is required for public/NAT profile.
    /// </summary>
    public bool RequireTls { get; init; }

    /// <summary>
    /// Gets whether raw HTTP exposure is explicitly accepted.
    /// </summary>
    public bool AllowPublicInternetExposure { get; init; }
}

/// <summary>
/// Describes post-install validation decisions.
/// </summary>
public sealed record ValidationInstallPlan
{
    /// <summary>
    /// Gets whether the installer should run the post-install check automatically.
    /// </summary>
    public bool RunPostInstallCheck { get; init; }

    /// <summary>
    /// Gets whether a support package should be created after validation failures.
    /// </summary>
    public bool CreateSupportPackageOnFailure { get; init; }
}
