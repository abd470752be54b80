/*
 * Checks the Hungarian display text that the assistant contracts give for view titles and work
 * stages. Also checks how work enums are written to and read from JSON with System.Text.Json.
 */
using System.Text.Json;
using Minovel.OS.Contracts.Assistant;

namespace Minovel.OS.Contracts.Tests.Assistant;

public class AssistantTextTests
{
    [Fact]
    public void Title_and_stage_label_come_out_for_display()
    {
        Assert.Equal("Főkönyv", AssistantDisplayNames.NormalizeLocalInformationContextTitle("Területi Asszisztens – Főkönyv"));
        Assert.Equal("Ezen dolgozom", WorkConversationStageLabels.Format(WorkConversationStage.Working));
        // The local information mode's descriptor reports that it cannot run work.
        Assert.False(AssistantModeDescriptors.LocalInformation.CanExecuteWork);
    }

    /// <summary>
    /// Only one leading prefix is removed, so a second dash-separated part stays. Surrounding
    /// spaces are trimmed. A title left empty after removal, such as Segéd:, gets the fallback
    /// Aktuális nézet, and so does null.
    /// </summary>
    [Theory]
    [InlineData("helyi információk: Cégek", "Cégek")]
    [InlineData("Asszisztens – Segéd – Napló", "Segéd – Napló")]
    [InlineData("  Főkönyv  ", "Főkönyv")]
    [InlineData("Segéd:", "Aktuális nézet")]
    [InlineData(null, "Aktuális nézet")]
    public void Title_loses_one_prefix_and_falls_back_when_empty(string? title, string expected) =>
        Assert.Equal(expected, AssistantDisplayNames.NormalizeLocalInformationContextTitle(title));

    /// <summary>
    /// Unknown has no label of its own and gets the same text as DelegateThis.
    /// </summary>
    [Theory]
    [InlineData(WorkConversationStage.DelegateThis, "Ezt bízd rám")]
    [InlineData(WorkConversationStage.Recommendation, "Javaslatom")]
    [InlineData(WorkConversationStage.Unknown, "Ezt bízd rám")]
    public void Stage_label_falls_back_to_delegate_this(WorkConversationStage stage, string expected) =>
        Assert.Equal(expected, WorkConversationStageLabels.Format(stage));

    [Fact]
    public void Work_enums_write_names_and_still_read_stored_numbers()
    {
        Assert.Equal("\"Working\"", JsonSerializer.Serialize(WorkConversationStage.Working));
        // Stages serialize by name, yet a bare number such as 20 still reads back. Recurrence
        // kinds below likewise read both a number and a name, so older stored numeric values stay
        // readable.
        Assert.Equal(WorkConversationStage.OfferGenerated, JsonSerializer.Deserialize<WorkConversationStage>("20"));
        Assert.Equal(WorkRecurrenceKind.Daily, JsonSerializer.Deserialize<WorkRecurrence>("{\"Kind\":1}")!.Kind);
        Assert.Equal(WorkRecurrenceKind.EveryHours, JsonSerializer.Deserialize<WorkRecurrence>("{\"Kind\":\"EveryHours\"}")!.Kind);
        Assert.Contains("\"ViewKind\":\"Workbench\"", JsonSerializer.Serialize(AssistantModeDescriptors.Workbench));
    }
}
