/*
 * An immutable set of options describing how a module installation plan should be built, covering
 * the target module, server endpoint, database instance and payload, PDF reader, certificate and
 * network settings. Every property is init-only with a default, so callers set only what differs,
 * either in an object initializer or with a `with` expression. Being a record, two instances with
 * the same values compare equal. The one method derives the service endpoint from these values
 * plus a host name.
 */
using System;

namespace Minovel.OS.Contracts.Installation;

public sealed record ModuleInstallerPlanOptions
{
    public string TargetModule { get; init; } = "eVAT";

    public bool InstallModuleOnThisMachine { get; init; } = true;

    /// <summary>
    /// Defaults to an empty string rather than null, so the property is never null unless a caller
    /// sets it to null.
    /// </summary>
    public string RequiredModuleVersion { get; init; } = string.Empty;

    public string RequiredOsVersion { get; init; } = ">=1.0.0";

    /// <summary>
    /// Stays null unless a caller sets it, because no default is given.
    /// </summary>
    public DateTimeOffset? CreatedAt { get; init; }

    public string GeneratedBy { get; init; } = "Minovel.eVAT.Setup";

    public string EnvironmentId { get; init; } = "factory-basic";

    public string SetupLevel { get; init; } = "advanced";

    public string ApplyMode { get; init; } = "offer";

    public string UpdateChannel { get; init; } = string.Empty;

    public string ServerHostName { get; init; } = "localhost";

    /// <summary>
    /// An empty or whitespace value here makes EndpointOrDefault build the address from a host name
    /// and OsPort instead.
    /// </summary>
    public string Endpoint { get; init; } = string.Empty;

    public int OsPort { get; init; } = InstallationDefaults.OsServicePort;

    public string SqlMode { get; init; } = "express-local";

    public string SqlDataSource { get; init; } = string.Empty;

    public string SqlDatabaseName { get; init; } = "MinovelOS";

    public string SqlExpressPayloadMode { get; init; } = "download-on-demand";

    public string SqlExpressDownloadSource { get; init; } = "minovel-support";

    public string SqlExpressDownloadUrl { get; init; } = "https://downloads.vendor.example/support/sql/SQLEXPR2022_x64_ENU.exe";

    public string SqlExpressPayloadDescription { get; init; } = "Microsoft SQL Server 2022 Express";

    public string SqlExpressPayloadProductName { get; init; } = "Microsoft SQL Server 2022 Express";

    public string SqlExpressPayloadVersion { get; init; } = "16.0.1000.6";

    /// <summary>
    /// Nullable, so a caller can set it to null to leave the size unspecified.
    /// </summary>
    public long? SqlExpressPayloadSizeBytes { get; init; } = InstallationDefaults.SqlExpressPayloadSizeBytes;

    public string SqlExpressPayloadHashAlgorithm { get; init; } = "sha512";

    /// <summary>
    /// This digest is stored next to the algorithm name above, so changing one without the other
    /// leaves them mismatched.
    /// </summary>
    public string SqlExpressPayloadHash { get; init; } = "8B47CB0D1887F7D404B62AF86344853FEA1D91B6FE66F17389BF5830AB06980ED2039A6D415782D9C792D30DFD0A83FE2F4AE259487E167ABD25AE9AAACC9FF2";

    public string SqlExpressPayloadCertificatePublicKey { get; init; } = "6089B7AD1D38DA2D3D3B91DAD8B31FAAE30AA852";

    public string SqlExpressPayloadCertificateThumbprint { get; init; } = "97221B97098F37A135DCC212E2B41E452BCE51F2";

    public string SqlExpressCachePolicy { get; init; } = "reuse-verified";

    /// <summary>
    /// The environment-variable token is kept literally in the string; this record does not expand
    /// it.
    /// </summary>
    public string SqlExpressCacheDirectory { get; init; } = @"%ProgramData%\Minovel\OS\InstallCache\SqlExpress";

    public string SqlExpressDownloadFailureAction { get; init; } = "block-install";

    public string SqlExpressOfflinePackageMode { get; init; } = "same-bootstrapper-payload-folder";

    public string SqlExpressOfflinePayloadRelativePath { get; init; } = @"payload\sql\SQLEXPR2022_x64_ENU.exe";

    public string SqlInstanceName { get; init; } = "MINOVEL_SQL";

    public int SqlTcpPort { get; init; } = InstallationDefaults.SqlServerTcpPort;

    public string FactorySqlCredentialProfile { get; init; } = "minovel-documented-default";

    public string SqlPasswordMode { get; init; } = "use-factory-profile";

    public string RestoreAdminConnectionMode { get; init; } = "separate-admin-profile";

    public string RestoreAdminCredentialProfile { get; init; } = "minovel-factory-sa";

    public string PdfReaderMode { get; init; } = "auto";

    public string PdfReaderDownloadSource { get; init; } = "adobe-enterprise";

    public string PdfReaderDownloadUrl { get; init; } = string.Empty;

    public string PdfReaderInstallerArguments { get; init; } = "/sPB /rs /msi EULA_ACCEPT=YES";

    public string PdfReaderLanguage { get; init; } = "hu_HU";

    public string CertificateMode { get; init; } = "generated";

    public string AllowedNetwork { get; init; } = "explicit-admin-approved";

    public string VpnConnectionName { get; init; } = string.Empty;

    public string VpnExpectedNetwork { get; init; } = "vpn-subnet-admin-approved";

    internal string EndpointOrDefault(string hostName)
    {
        if (!string.IsNullOrWhiteSpace(Endpoint))
        {
            return Endpoint;
        }

        // A null, empty or whitespace hostName falls back to localhost. Here ServerHostName is not
        // used; the caller supplies the host.
        var host = string.IsNullOrWhiteSpace(hostName) ? "localhost" : hostName;
        return $"https://{host}:{OsPort}";
    }
}
