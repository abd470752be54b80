namespace Minovel.OS.Contracts.Installation;

/// <summary>
/// Plan for the local SQL Server path Minovel.OS reuses or prepares.
/// </summary>
public sealed record SqlInstallPlan
{
    /// <summary>
    /// One of SqlVariant.SqlExpress / SqlVariant.FactoryReady. Mirrors the shared
    /// Minovel.Updater.Lib SqlVariant constants without taking a project
    /// reference.
    /// </summary>
    public string SqlMode { get; init; } = string.Empty;

    /// <summary>
    /// SQL Server data source (e.g. ".\SQLEXPRESS01").
    /// </summary>
    public string DataSource { get; init; } = string.Empty;

    /// <summary>
    /// SQL database name to target (e.g. "WORK").
    /// </summary>
    public string DatabaseName { get; init; } = string.Empty;

    /// <summary>
    /// Whether supervise should attempt the SQL Express download+install
    /// when the runtime probe finds no Express instance on the target machine.
    /// One of expresspayloadmode.* constants.
    /// </summary>
    public string ExpressPayloadMode { get; init; } = string.Empty;

    /// <summary>
    /// Where the signed SQL Express payload comes from when supervise decides
    /// to install. Typically expresssource.msdownloadcenter, or expresssource.local
    /// for an operator-supplied payload path.
    /// </summary>
    public string ExpressDownloadSource { get; init; } = string.Empty;

    /// <summary>
    /// Remote SQL Express package URL used by Express runtime refresh. Official
    /// Minovel.OS supervise does not download this payload; BootStrap owns the
    /// remote refresh step.
    /// </summary>
    public string ExpressDownloadUrl { get; init; } = string.Empty;

    /// <summary>
    /// Display description stored in a future Express runtime manifest.
    /// </summary>
    public string ExpressPayloadDescription { get; init; } = string.Empty;

    /// <summary>
    /// Display product name stored in the payload manifest.
    /// </summary>
    public string ExpressPayloadProductName { get; init; } = string.Empty;

    /// <summary>
    /// Display version stored in the payload manifest.
    /// </summary>
    public string ExpressPayloadVersion { get; init; } = string.Empty;

    /// <summary>
    /// Expected payload size in bytes when known. Verification can still run
    /// cryptographic hash/signature checks independently of this size field.
    /// </summary>
    public long? ExpressPayloadSizeBytes { get; init; }

    /// <summary>
    /// Payload hash algorithm. SHA-256 is the intended algorithm.
    /// </summary>
    public string ExpressPayloadHashAlgorithm { get; init; } = string.Empty;

    /// <summary>
    /// Expected raw payload SHA-256 hash.
    /// </summary>
    public string ExpressPayloadHash { get; init; } = string.Empty;

    /// <summary>
    /// Expected public key material for the key that signed this runtime
    /// manifest/index. Supervise compares it with the signed plan identity; it
    /// does not download a key at install time.
    /// </summary>
    public string ExpressPayloadCertificatePublicKey { get; init; } = string.Empty;

    /// <summary>
    /// Expected X.509 certificate thumbprint for the signer identity when a
    /// certificate-backed key is used. Empty means raw public key material is
    /// the operative trust identity.
    /// </summary>
    public string ExpressPayloadCertificateThumbprint { get; init; } = string.Empty;

    /// <summary>
    /// Cache policy expected for a payload refresh step.
    /// </summary>
    public string ExpressCachePolicy { get; init; } = string.Empty;

    /// <summary>
    /// Local source folder used or produced by a future cache preparation step.
    /// </summary>
    public string ExpressCacheDirectory { get; init; } = string.Empty;

    /// <summary>
    /// Refresh failure action. Fail-safe installs should choose
    /// expressfailureaction.fallout.
    /// </summary>
    public string ExpressDownloadFailureAction { get; init; } = string.Empty;

    /// <summary>
    /// One of expressofflinemode.* constants. When true, supervise reports
    /// Express package verification as ready-for-offline-package-refresh without
    /// downloading or running an installer in the plan-only boundary.
    /// </summary>
    public string ExpressOfflinePackageMode { get; init; } = string.Empty;

    /// <summary>
    /// Optional relative UTF-8 JSON payload path. When empty, supervise uses
    /// the standard signed index path: updates/express/&lt;release&gt;/sql-express.json.
    /// </summary>
    public string ExpressOfflinePayloadRelativePath { get; init; } = string.Empty;

    /// <summary>
    /// SQL Express named instance to use. Empty for factory-ready or default
    /// instance installs.
    /// </summary>
    public string InstanceName { get; init; } = string.Empty;

    /// <summary>
    /// True when the target SQL Server should be reachable over TCP (Configuration
    /// Manager path). False for shared memory only.
    /// </summary>
    public bool TcpEnabled { get; init; }

    /// <summary>
    /// TCP port for the target SQL Server (typically 1475). Null when TCP is
    /// disabled.
    /// </summary>
    public int? TargetTcpPort { get; init; }

    /// <summary>
    /// True when supervise should probe for port collisions before staging or
    /// installing SQL.
    /// </summary>
    public bool RequirePortAvailabilityCheck { get; init; }

    /// <summary>
    /// Factory-ready SQL credential profile name to use when supervise stages
    /// the SQL path. Empty means factory-ready is not used.
    /// </summary>
    public string FactorySqlCredentialProfile { get; init; } = string.Empty;

    /// <summary>
    /// One of sqlpasswordmode.* constants. Manual mode preserves operator-entered
    /// passwords; staged-encrypted mode means a DPAPI blob was already prepared.
    /// </summary>
    public string SqlPasswordMode { get; init; } = string.Empty;

    /// <summary>
    /// Optional restore admin connection mode used by the Business deploy step.
    /// Empty lets Minovel.Updater pick its existing default.
    /// </summary>
    public string RestoreAdminConnectionMode { get; init; } = string.Empty;

    /// <summary>
    /// Optional restore admin credential profile used when
    /// RestoreAdminConnectionMode is
    /// restoreadminmode.officialstagedsqlcredentials.
    /// </summary>
    public string RestoreAdminCredentialProfile { get; init; } = string.Empty;
}
