namespace Minovel.OS.Contracts.CompanySelection;

public sealed record CompanyOpeningIconPresentation(
    string Kind,
    string Label,
    bool Active,
    string Tone,
    string Status,
    string Summary,
    DateTimeOffset? UpdatedAtUtc)
{
    /// <summary>
    /// Defaults to empty, never null, so callers can enumerate without checks.
    /// </summary>
    public IReadOnlyList<CompanyOpeningIconDetail> Details { get; init; } = Array.Empty<CompanyOpeningIconDetail>();
    public IReadOnlyList<string> Messages { get; init; } = Array.Empty<string>();
    /// <summary>
    /// Inactive icons get a fixed text chosen by Kind. Active icons show the trimmed Status when it
    /// is non-blank and at most 64 characters, checked before trimming; otherwise the text comes
    /// from Tone. Unknown kinds or tones fall back to a generic default.
    /// </summary>
    public string ShortText => !Active
        ? Kind switch
        {
            "error" => "Nincs jelzett hiba",
            "warning" => "Nincs figyelmeztetés",
            "running" => "Nem fut",
            "nav-precheck" or "declaration" => "Nem futott",
            _ => "Nincs adat"
        }
        : !string.IsNullOrWhiteSpace(Status) && Status.Length <= 64
            ? Status.Trim()
            : Tone switch
            {
                "critical" => "Hiba",
                "warning" => "Figyelmet igényel",
                "success" => "Rendben",
                "info" => "Van állapot",
                _ => "Van adat"
            };
}

public sealed record CompanyOpeningIconDetail(string Label, string Value);
