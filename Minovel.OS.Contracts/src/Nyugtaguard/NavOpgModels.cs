/*
 * Defines two immutable records: a flattened target row holding field values plus provenance
 * (source file, entry, XML and package SHA-256 hashes, record and item indexes), and a preparation
 * issue tied to a source entry with optional record, item and XML line positions. Neither has
 * behavior beyond init-only properties and fixed computed values.
 */
using System.Collections.Generic;

namespace Minovel.OS.Contracts.Nyugtaguard;

public sealed record NavOpgTargetRow
{
    public required string Tipus { get; init; }
    public required string Apn { get; init; }
    public int Fajlsorszam { get; init; }
    public System.DateTime Datumido { get; init; }
    public string Ssz { get; init; } = "";
    public string SztornoVisszaru { get; init; } = "";
    public string Oka { get; init; } = "";
    public string Bizonylatszam { get; init; } = "";
    public string Jelleg { get; init; } = "";
    public string Reszosszeg { get; init; } = "";
    public string Regiszter { get; init; } = "";
    public string Fizmod { get; init; } = "";
    public string Vevoadat { get; init; } = "";
    public short Error { get; init; }
    public short Kerekit { get; init; }
    public string Epnev { get; init; } = "";
    public string Epkod { get; init; } = "";
    public string Ekszama { get; init; } = "";
    public short Verzio { get; init; }
    public System.DateTime Letoltdatum { get; init; }
    /// <summary>
    /// Bizonylatid and Konyveles are computed rather than stored, so every row reports 0 and null
    /// and no initializer can set them.
    /// </summary>
    public int Bizonylatid => 0;
    public string? Konyveles => null;
    public required string SourceFileName { get; init; }
    public required string SourceEntry { get; init; }
    public required string SourceXmlSha256 { get; init; }
    public required string SourcePackageSha256 { get; init; }
    public int RecordIndex { get; init; }
    public int? ItemIndex { get; init; }
    public string OriginalTimestamp { get; init; } = "";
    /// <summary>
    /// Defaults to a shared empty array, so an unset list is empty rather than null.
    /// </summary>
    public IReadOnlyList<string> DefaultedFields { get; init; } = System.Array.Empty<string>();
    public bool EReceiptTransferEnabled => false;
}

public sealed record NavOpgPreparationIssue(string Code, NavOpgIssueKind Kind, string SourceEntry, int? RecordIndex = null, int? ItemIndex = null)
{
    public string? ElementName { get; init; }
    public int? LineNumber { get; init; }
    public int? LinePosition { get; init; }
    public bool EReceiptTransferEnabled => false;
}
