/*
 * Holds installer-wide constants and the value sets a setup flow reports with: slash-separated
 * routes for desktop maintenance and SQL connection setup, a port availability check, default
 * ports, names and download payload facts, and enums for ports, dry-run findings, execution steps,
 * preflight results and bundle packaging. None of the enums has a JSON converter attribute or
 * explicit numbers. Their members are therefore numbered from 0 in declaration order, and
 * inserting a member in the middle renumbers every member after it.
 */
namespace Minovel.OS.Contracts.Installation;

public static class DesktopMaintenanceRoutes
{
    public const string Presence = "maintenance/desktop-presence";
}

/// <summary>
/// All four paths share the installer/sql/ prefix and differ only in their last segment.
/// </summary>
public static class InstallerSqlConnectionRoutes
{
    public const string Local = "installer/sql/local";
    public const string Network = "installer/sql/network";
    public const string Probe = "installer/sql/probe";
    public const string Protect = "installer/sql/protect";
}

/// <summary>
/// Declares a single synchronous check that returns a result object rather than a plain bool.
/// </summary>
public interface IInstallationPortAvailabilityChecker
{
    InstallationPortAvailabilityResult CheckTcpPort(
        InstallationPortAvailabilityRequest request);
}

public static class InstallationDefaults
{
    /// <summary>
    /// Sets the default TCP port for the OS service host. The next two values are the standard SQL
    /// Server engine TCP port and SQL Browser UDP port.
    /// </summary>
    public const int OsServicePort = 48731;
    public const int SqlServerTcpPort = 1433;
    public const int SqlBrowserUdpPort = 1434;
    public const int SqlCompatibilityTcpPort = 1435;
    public const string SqlInstanceName = "MINOVEL_SQL";
    public const string OsServiceName = "Minovel.OS.ServiceHost";
    /// <summary>
    /// Keep DotNetDesktopRuntimeDisplayName and DotNetDesktopRuntimeDownloadUrl on the same major
    /// version as this number.
    /// </summary>
    public const int DotNetDesktopRuntimeMajorVersion = 8;
    public const string DotNetDesktopRuntimeDisplayName = ".NET 8 Desktop Runtime x64";
    public const string DotNetDesktopRuntimeDownloadUrl =
        "https://builds.dotnet.microsoft.com/dotnet/WindowsDesktop/8.0.26/windowsdesktop-runtime-8.0.26-win-x64.exe";
    public const string PdfReaderMode = "auto";
    public const string PdfReaderDisplayName = "Adobe Acrobat Reader";
    public const string PdfReaderDownloadSource = "adobe-enterprise";

    public const string PdfReaderDownloadUrl = "";

    public const string PdfReaderInstallerArguments =
        "/sPB /rs /msi EULA_ACCEPT=YES";
    public const string PdfReaderLanguage = "hu_HU";
    public const string SqlExpressPayloadMode = "download-on-demand";
    public const string SqlExpressDownloadSource = "minovel-support";
    public const string SqlExpressDownloadUrl =
        "https://support.example/sql/" +
        "SQLEXPR2022_x64_ENU.exe";
    public const string SqlExpressPayloadDescription =
        "Microsoft SQL Server 2022 Express";
    public const string SqlExpressPayloadProductName =
        "Microsoft SQL Server 2022 Express";
    public const string SqlExpressPayloadVersion = "16.0.1000.6";
    /// <summary>
    /// Gives the expected byte count of the SQL Express payload: 279,293,816 / 1,048,576 is about
    /// 266.4 MiB.
    /// </summary>
    public const long SqlExpressPayloadSizeBytes = 279_293_816;
    public const string SqlExpressPayloadHashAlgorithm = "sha512";
    /// <summary>
    /// The hash is split into two 64-character literals. Joined, they give 128 hex digits, which is
    /// the length of a 64-byte SHA-512 digest and matches SqlExpressPayloadHashAlgorithm.
    /// </summary>
    public const string SqlExpressPayloadHash =
        "8B47CB0D1887F7D404B62AF86344853FEA1D91B6FE66F17389BF5830AB06980E" +
        "D2039A6D415782D9C792D30DFD0A83FE2F4AE259487E167ABD25AE9AAACC9FF2";
    public const string SqlExpressPayloadCertificatePublicKey =
        "6089B7AD1D38DA2D3D3B91DAD8B31FAAE30AA852";
    public const string SqlExpressPayloadCertificateThumbprint =
        "97221B97098F37A135DCC212E2B41E452BCE51F2";
    public const string SqlExpressCachePolicy = "reuse-verified";
    /// <summary>
    /// The value contains the %ProgramData% environment token, so it must be expanded before it is
    /// used as a file system path. The verbatim string keeps the backslashes literal.
    /// </summary>
    public const string SqlExpressCacheDirectory =
        @"%ProgramData%\Minovel\OS\InstallCache\SqlExpress";
    public const string SqlExpressDownloadFailureAction = "block-install";
    public const string SqlExpressOfflinePackageMode = "same-bootstrapper-payload-folder";
    /// <summary>
    /// The file name here matches the one at the end of SqlExpressDownloadUrl, so the offline
    /// payload and the downloaded payload share one name.
    /// </summary>
    public const string SqlExpressOfflinePayloadRelativePath =
        @"payload\sql\SQLEXPR2022_x64_ENU.exe";
}

public enum InstallationPortPurpose
{
    OsService,
    SqlServer,
    DotNetDesktopRuntime,
    PdfReader,
    Firewall,
}

public enum InstallPortFallbackAttemptKind
{
    InitialPort,
    FallbackCandidate,
}

public enum InstallDryRunFactCategory
{
    Install,
    Module,
    Os,
    Sql,
    Firewall,
    Security,
    Support,
    ClientBootstrap,
    Prerequisite,
}

public enum InstallDryRunFindingSeverity
{
    Warning,
    Blocking,
}

public enum InstallExecutionCategory
{
    Preflight,
    Sql,
    Os,
    Security,
    Firewall,
    Module,
    Validation,
    Support,
    ClientBootstrap,
    Prerequisite,
}

public enum InstallExecutionOwner
{
    Bootstrapper,
    Msi,
    Configurator,
    UserOrAdministrator,
}

public enum InstallExecutionStepImportance
{
    Required,
    Optional,
    Blocking,
    Satisfied,
}

public enum InstallDryRunStatus
{
    Ready,
    Warning,
    Blocked,
}

public enum InstallPreflightCheckStatus
{
    Passed,
    Skipped,
    Failed,
}

/// <summary>
/// InstallDryRunStatus and this enum both have three members numbered 0 to 2 in matching order:
/// Ready with GreenCheck, Warning with YellowWarningTriangle, and Blocked with RedStop.
/// </summary>
public enum InstallDryRunIndicator
{
    GreenCheck,
    YellowWarningTriangle,
    RedStop,
}

public enum InstallerBundlePackageKind
{
    Online,
    Offline,
}

public enum InstallerBundleUiMode
{
    /// <summary>
    /// These are the UI options for the bundle: the standard bootstrapper with a separate setup
    /// UI, a custom bootstrapper application, or one fully embedded UI.
    /// </summary>
    StandardBurnWithExternalSetupUi,
    CustomBootstrapperApplication,
    FullyEmbedded,
}

public enum InfinstIssueSeverity
{
    Warning,
    Error,
}

public enum InfinstSignatureStatus
{
    Unsigned,
    Incomplete,
    Present,
    Declared,
}
