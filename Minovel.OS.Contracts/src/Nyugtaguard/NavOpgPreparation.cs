/*
 * Defines the contracts for preparing NavOpg target rows and for reporting transfers. A
 * preparation result pairs its rows with the issues found, and a transfer result reports a state,
 * a code and row counts.
 */
namespace Minovel.OS.Contracts.Nyugtaguard;

public enum NavOpgIssueKind
{
    NotDownloaded,
    Invalid,
    UnsupportedItemShape,
    NonPositiveItemValues,
    StaleVersion,
    UnknownSource
}

public enum NavOpgTargetSource
{
    Legacy,
    EReceipt
}

public sealed record NavOpgPreparationResult(
    IReadOnlyList<NavOpgTargetRow> Rows,
    IReadOnlyList<NavOpgPreparationIssue> Issues)
{
    /// <summary>
    /// True when no issue is UnsupportedItemShape or NonPositiveItemValues, so other kinds such as
    /// StaleVersion do not count, and an empty issue list yields true.
    /// </summary>
    public bool IsComplete => Issues.All(issue => issue.Kind is not (NavOpgIssueKind.UnsupportedItemShape or NavOpgIssueKind.NonPositiveItemValues));

    /// <summary>
    /// Needs at least one row, and each blocking issue must have a RecordIndex above zero with no
    /// row left at its source entry and record. An issue at record 3, item 2 excludes only item 2,
    /// while one without an item index excludes all of record 3.
    /// </summary>
    public bool CanTransferRows => Rows.Count > 0
        && Issues.Where(issue => issue.Kind is NavOpgIssueKind.UnsupportedItemShape or NavOpgIssueKind.NonPositiveItemValues)
            .All(issue => issue.RecordIndex is > 0
                          && !Rows.Any(row => row.SourceEntry == issue.SourceEntry
                                              && row.RecordIndex == issue.RecordIndex
                                              && (!issue.ItemIndex.HasValue
                                                  || row.ItemIndex == issue.ItemIndex)));

    /// <summary>
    /// Fixed to false whatever the rows and issues are.
    /// </summary>
    public bool LegacyTransferEnabled => false;

    public bool EReceiptTransferEnabled => false;
}

public sealed record NyugtaguardPreparationReportReference(
    long FileNumber,
    string SourceFileName,
    string ReportSha256,
    string ReportRelativePath,
    int IssueCount);

public enum NavOpgTransferState
{
    NoApprovedRows,
    Prepared,
    Active,
    DestinationTableMissing,
    PersistenceUnavailable
}

public sealed record NavOpgTransferResult(
    NavOpgTransferState State,
    string Code,
    int InsertedRows = 0,
    int ExistingRows = 0)
{
    public bool EReceiptTransferEnabled => false;
}
