/*
 * Describes the status icons shown when a company is opened. Each presentation holds a kind,
 * label, active flag, tone, status, summary and update time, plus label/value detail pairs and
 * messages. From those values it derives a short Hungarian display text and keeps no other state.
 */
namespace Minovel.OS.Contracts.CompanySelection;

public sealed record CompanyOpeningIconPresentation
{
    /// <summary>
    /// Details and Messages start as empty arrays, so instances built only through this constructor
    /// expose empty lists, not null. An object initializer can still replace them.
    /// </summary>
    public CompanyOpeningIconPresentation(string Kind, string Label, bool Active, string Tone, string Status, string Summary, DateTimeOffset? UpdatedAtUtc)
    {
        this.Kind = Kind;
        this.Label = Label;
        this.Active = Active;
        this.Tone = Tone;
        this.Status = Status;
        this.Summary = Summary;
        this.UpdatedAtUtc = UpdatedAtUtc;
        Details = Array.Empty<CompanyOpeningIconDetail>();
        Messages = Array.Empty<string>();
    }

    public string Kind { get; init; }

    public string Label { get; init; }

    public bool Active { get; init; }

    public string Tone { get; init; }

    public string Status { get; init; }

    public string Summary { get; init; }

    public DateTimeOffset? UpdatedAtUtc { get; init; }

    public IReadOnlyList<CompanyOpeningIconDetail> Details { get; init; }

    public IReadOnlyList<string> Messages { get; init; }

    /// <summary>
    /// When active, the trimmed Status is shown unless it is blank or longer than 64 characters
    /// before trimming; in that case Tone picks a fixed text. When inactive, Kind picks the text
    /// instead. Example: active, a 70-character Status and Tone "warning" gives "Figyelmet
    /// igényel".
    /// </summary>
    public string ShortText => Active
        ? string.IsNullOrWhiteSpace(Status) || Status.Length > 64 ? Tone switch
        {
            "critical" => "Hiba",
            "warning" => "Figyelmet igényel",
            "success" => "Rendben",
            "info" => "Van állapot",
            _ => "Van adat"
        } : Status.Trim()
        : Kind switch
        {
            "error" => "Nincs jelzett hiba",
            "warning" => "Nincs figyelmeztetés",
            "running" => "Nem fut",
            "declaration" or "nav-precheck" => "Nem futott",
            _ => "Nincs adat"
        };

    /// <summary>
    /// Yields only the seven constructor values; Details and Messages are left out.
    /// </summary>
    public void Deconstruct(out string Kind, out string Label, out bool Active, out string Tone, out string Status, out string Summary, out DateTimeOffset? UpdatedAtUtc)
    {
        Kind = this.Kind;
        Label = this.Label;
        Active = this.Active;
        Tone = this.Tone;
        Status = this.Status;
        Summary = this.Summary;
        UpdatedAtUtc = this.UpdatedAtUtc;
    }
}

public sealed record CompanyOpeningIconDetail
{
    public CompanyOpeningIconDetail(string Label, string Value)
    {
        this.Label = Label;
        this.Value = Value;
    }

    public string Label { get; init; }

    public string Value { get; init; }

    public void Deconstruct(out string Label, out string Value)
    {
        Label = this.Label;
        Value = this.Value;
    }
}
