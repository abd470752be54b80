/*
 * Pins how NavOpgPreparationResult derives IsComplete and CanTransferRows from its rows and
 * issues. The rows are always record 1, items 1 and 2, of a.xml. An issue's kind, source entry,
 * record index and item index decide whether it only makes the result incomplete or also stops the
 * transfer.
 */
using Minovel.OS.Contracts.Nyugtaguard;

namespace Minovel.OS.Contracts.Tests.Nyugtaguard;

public class NavOpgPreparationResultTests
{
    /// <summary>
    /// Every row shares the same source files and hashes. Only the record and item indexes, and
    /// optionally the entry, differ.
    /// </summary>
    private static NavOpgTargetRow Row(int recordIndex, int? itemIndex = null, string entry = "a.xml") => new()
    {
        Tipus = "NY",
        Apn = "A12345678",
        SourceFileName = "a.zip",
        SourceEntry = entry,
        SourceXmlSha256 = "x",
        SourcePackageSha256 = "p",
        RecordIndex = recordIndex,
        ItemIndex = itemIndex,
    };

    [Fact]
    public void BlockingIssueOnRecordWithoutRowsLeavesOtherRowsTransferable()
    {
        // The issue names record 2, which has no rows. The result is therefore incomplete, but the
        // rows of record 1 can still be transferred.
        var result = new NavOpgPreparationResult(
            [Row(1, 1), Row(1, 2)],
            [new NavOpgPreparationIssue("ITEM_SHAPE", NavOpgIssueKind.UnsupportedItemShape, "a.xml", 2)]);

        Assert.False(result.IsComplete);
        Assert.True(result.CanTransferRows);
    }

    /// <summary>
    /// Traced cases for NonPositiveItemValues: record 1 with no item blocks the transfer, item 2
    /// matches a row and blocks, and item 3 matches no row and does not block. For
    /// UnsupportedItemShape: b.xml does not block, while a.xml with no record index or with record
    /// 0 blocks. Invalid leaves the result complete and transferable.
    /// </summary>
    [Theory]
    [InlineData(NavOpgIssueKind.NonPositiveItemValues, "a.xml", 1, null, false, false)]
    [InlineData(NavOpgIssueKind.NonPositiveItemValues, "a.xml", 1, 2, false, false)]
    [InlineData(NavOpgIssueKind.NonPositiveItemValues, "a.xml", 1, 3, false, true)]
    [InlineData(NavOpgIssueKind.UnsupportedItemShape, "b.xml", 1, null, false, true)]
    [InlineData(NavOpgIssueKind.UnsupportedItemShape, "a.xml", null, null, false, false)]
    [InlineData(NavOpgIssueKind.UnsupportedItemShape, "a.xml", 0, null, false, false)]
    [InlineData(NavOpgIssueKind.Invalid, "a.xml", 1, null, true, true)]
    public void IssuesDecideCompletenessAndTransfer(
        NavOpgIssueKind kind, string entry, int? recordIndex, int? itemIndex, bool complete, bool canTransfer)
    {
        var result = new NavOpgPreparationResult(
            [Row(1, 1), Row(1, 2)],
            [new NavOpgPreparationIssue("CODE", kind, entry, recordIndex, itemIndex)]);

        Assert.Equal(complete, result.IsComplete);
        Assert.Equal(canTransfer, result.CanTransferRows);
    }

    [Fact]
    public void NoRowsCannotBeTransferred()
    {
        // With no rows and no issues the result counts as complete, yet there is nothing to
        // transfer.
        var result = new NavOpgPreparationResult([], []);

        Assert.True(result.IsComplete);
        Assert.False(result.CanTransferRows);
    }
}
