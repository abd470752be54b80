namespace Minovel.OS.Contracts.Common;

/// <summary>
/// PDF reader install mode keys. These exact strings are stored and compared.
/// </summary>
public static class PdfReaderInstallModes
{
    public const string Auto = "auto";
}

/// <summary>
/// PDF reader download source keys.
/// </summary>
public static class PdfReaderDownloadSources
{
    public const string AdobeEnterprise = "adobe-enterprise";
}

/// <summary>
/// Firewall policy keys.
/// </summary>
public static class FirewallPolicies
{
    public const string None = "none";
}

/// <summary>
/// Client public IP registration mode keys.
/// </summary>
public static class PublicIpRegistrationModes
{
    public const string None = "none";
}
