/*
 * Holds the file names, directories and relative paths of an installer bundle, with eVAT defaults.
 * GetRequiredRelativePaths in InstallerBundleLayoutExtensions chooses which path lists a package
 * kind must contain.
 */
namespace Minovel.OS.Contracts.Installation;

public sealed record InstallerBundleLayout
{
    /// <summary>
    /// Both this and BundleFileName default to the same name.
    /// </summary>
    public string LauncherFileName { get; init; } = "Minovel.eVAT.Setup.exe";

    public string BundleFileName { get; init; } = "Minovel.eVAT.Setup.exe";

    public string BurnBundleRelativePath { get; init; } = "bootstrapper\\Minovel.eVAT.Bundle.exe";

    public string LauncherStateDirectory { get; init; } = "setup-state";

    public string InfinstFileName { get; init; } = "MinovelInstall.infinst";

    public InstallerBundleUiMode UiMode { get; init; } = InstallerBundleUiMode.FullyEmbedded;

    public string BootstrapperApplication { get; init; } = "WixStandardBootstrapperApplication";

    public string PackagesDirectory { get; init; } = "packages";

    public string ToolsDirectory { get; init; } = "tools";

    public string PayloadDirectory { get; init; } = "payload";

    public string EvatMsiRelativePath { get; init; } = "packages\\eVAT\\Minovel.eVAT.Setup.msi";

    public string OsMsiRelativePath { get; init; } = "packages\\os\\Minovel.OS.Setup.msi";

    public string SetupUiRelativePath { get; init; } = "tools\\setup-ui\\Minovel.OS.SetupUI.exe";

    public string ConfigureRelativePath { get; init; } = "tools\\configure\\Minovel.OS.Configure.exe";

    public string OfflineSqlPayloadRelativePath { get; init; } = "payload\\sql\\SQLEXPR2022_x64_ENU.exe";

    /// <summary>
    /// These literals repeat the defaults of InfinstFileName and the single path properties, so
    /// overriding one of those through init or with leaves this list unchanged; change both
    /// together.
    /// </summary>
    public IReadOnlyList<string> RequiredOnlineRelativePaths { get; init; } =
    [
        "MinovelInstall.infinst",
        "bootstrapper\\Minovel.eVAT.Bundle.exe",
        "packages\\eVAT\\Minovel.eVAT.Setup.msi",
        "packages\\os\\Minovel.OS.Setup.msi",
        "tools\\setup-ui\\Minovel.OS.SetupUI.exe",
        "tools\\configure\\Minovel.OS.Configure.exe",
    ];

    /// <summary>
    /// Same literal as the OfflineSqlPayloadRelativePath default, with the same caveat.
    /// </summary>
    public IReadOnlyList<string> OfflineOnlyRelativePaths { get; init; } =
    [
        "payload\\sql\\SQLEXPR2022_x64_ENU.exe",
    ];

    /// <summary>
    /// Every property keeps its default.
    /// </summary>
    public static InstallerBundleLayout DefaultEvatBundle() => new();
}
