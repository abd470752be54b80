/*
 * Describes the territorial assistant's two modes as fixed descriptors: a local-information view
 * that only informs and cannot execute work, and a workbench that performs work. It also holds the
 * Hungarian display text and cleans view titles for the local-information view.
 */
namespace Minovel.OS.Contracts.Assistant;

public static class AssistantModeDescriptors
{
    public static AssistantModeDescriptor LocalInformation { get; } = new()
    {
        ScopeKind = AssistantScopeKind.Territorial,
        ViewKind = AssistantViewKind.LocalInformation,
        InteractionMode = AssistantInteractionMode.Informational,
        CanExecuteWork = false,
    };

    public static AssistantModeDescriptor Workbench { get; } = new()
    {
        ScopeKind = AssistantScopeKind.Territorial,
        ViewKind = AssistantViewKind.Workbench,
        InteractionMode = AssistantInteractionMode.WorkPerforming,
        CanExecuteWork = true,
    };
}

public static class AssistantDisplayNames
{
    public const string LocalInformation = "Helyi információk";

    /// <summary>Leválasztja a felület névtér-prefixét az aktuális nézet címéről.</summary>
    public static string NormalizeLocalInformationContextTitle(string? title, string fallback = "Aktuális nézet")
    {
        var t = title?.Trim() ?? string.Empty;
        // Prefixes are tried in order and the loop stops at the first match, so at most one prefix
        // is removed. For example, "Segéd: Számlák" becomes "Számlák".
        foreach (var prefix in new[]
        {
            "Helyi információk –", "Helyi információk:", "Területi Asszisztens –", "Asszisztens –", "Asszisztens:", "Területi Segéd –", "Segéd –", "Segéd:",
        })
        {
            if (t.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
            {
                t = t[prefix.Length..].Trim();
                break;
            }
        }

        // A null or blank title, or one that was only a prefix such as "Asszisztens:", ends up
        // empty here and returns the fallback.
        return string.IsNullOrWhiteSpace(t) ? fallback : t;
    }
}
