using Minovel.OS.Contracts.ReferenceData;

namespace Minovel.OS.Contracts.Nav;

/// <summary>
/// Persisted NAV/TAO message localization row from the H1NM02 workbook (columns A–N).
/// </summary>
/// <remarks>
/// Immutable domain shape only.
/// </remarks>
public sealed record NavMessageLocalizationEntry
{
    /// <summary>Stable internal id for this localization row.</summary>
    public required string EntryId { get; init; }

    /// <summary>Source contour identifier (for example <c>NAV</c> or <c>TAO</c>).</summary>
    public required string SourceSystem { get; init; }

    /// <summary>Catalog severity: <c>Error</c>, <c>Warning</c>, or <c>Info</c>.</summary>
    public required ReferenceCatalogEntrySeverity Severity { get; init; }

    /// <summary>Canonical uppercased message code used as the primary business key.</summary>
    public required string Code { get; init; }

    /// <summary>Numeric or structured identifier column (column B).</summary>
    public required string Identifier { get; init; }

    /// <summary>Optional grouping or module label (column C).</summary>
    public string? GroupCode { get; init; }

    /// <summary>Localized short title in Hungarian (column E).</summary>
    public required string TitleHu { get; init; }

    /// <summary>Localized main message text in Hungarian (column F).</summary>
    public required string MessageHu { get; init; }

    /// <summary>Optional localized technical detail (column G).</summary>
    public string? DetailHu { get; init; }

    /// <summary>Optional NAV data-tree path or node hint (column H).</summary>
    public string? NodePath { get; init; }

    /// <summary>Optional localized condition/context (column I).</summary>
    public string? ConditionHu { get; init; }

    /// <summary>Optional localized notes or orchestrator guidance (column J).</summary>
    public string? NotesHu { get; init; }

    /// <summary>Reference source document label from the workbook sheet name.</summary>
    public required string SourceDocument { get; init; }

    /// <summary>Trace marker such as <c>XLSX_SHEET_SECTION</c> for this row.</summary>
    public required string SourceSection { get; init; }
}
