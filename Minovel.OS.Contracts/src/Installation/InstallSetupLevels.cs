/*
 * Turns installer codes into display text: setup-level identifiers become labels, and dry-run
 * statuses and finding severities map to a traffic-light indicator, which has its own label. Every
 * member is a static lookup with no shared state.
 */
namespace Minovel.OS.Contracts.Installation;

public static class InstallSetupLevels
{
    public const string BasicAuto = "basic-auto";

    public const string Advanced = "advanced";

    public const string Custom = "custom";

    public static string GetDisplayName(string setupLevel)
    {
        // Input is trimmed and lowercased before matching, so " Advanced " still finds its label;
        // an unrecognised value is returned exactly as passed, untrimmed.
        return setupLevel.Trim().ToLowerInvariant() switch
        {
            BasicAuto => "Felhasználói (automatikus)",
            Advanced => "Szakértői",
            Custom => "Egyedi",
            _ => setupLevel
        };
    }
}

public static class InstallDryRunIndicators
{
    public static InstallDryRunIndicator ForStatus(InstallDryRunStatus status)
    {
        // Any status other than the three named ones falls back to the yellow triangle, never to
        // the green check.
        return status switch
        {
            InstallDryRunStatus.Ready => InstallDryRunIndicator.GreenCheck,
            InstallDryRunStatus.Warning => InstallDryRunIndicator.YellowWarningTriangle,
            InstallDryRunStatus.Blocked => InstallDryRunIndicator.RedStop,
            _ => InstallDryRunIndicator.YellowWarningTriangle
        };
    }

    public static InstallDryRunIndicator ForFindingSeverity(InstallDryRunFindingSeverity severity)
    {
        return severity switch
        {
            InstallDryRunFindingSeverity.Warning => InstallDryRunIndicator.YellowWarningTriangle,
            InstallDryRunFindingSeverity.Blocking => InstallDryRunIndicator.RedStop,
            _ => InstallDryRunIndicator.YellowWarningTriangle
        };
    }

    public static string GetDisplayName(InstallDryRunIndicator indicator)
    {
        // An indicator outside the three named values shows its enum member name.
        return indicator switch
        {
            InstallDryRunIndicator.GreenCheck => "Zöld pipa",
            InstallDryRunIndicator.YellowWarningTriangle => "Sárga háromszög felkiáltójellel",
            InstallDryRunIndicator.RedStop => "Piros stop",
            _ => indicator.ToString()
        };
    }
}
