/*
 * Checks how work offers and assignment projections turn their permission flags and reason texts
 * into a can-start or can-run flag and the hint shown beside the action.
 */
using Minovel.OS.Contracts.Assistant;

namespace Minovel.OS.Contracts.Tests.Assistant;

public class AssistantWorkHintTests
{
    private const string Ready = "A kiválasztott munkából kész javaslatot mutatok.";

    /// <summary>
    /// Builds an offer whose only varying parts are the two flags and the unavailable reason, so
    /// each theory row isolates how they combine.
    /// </summary>
    private static AssistantWorkOffer Offer(bool create, bool assign, string? reason) => new()
    {
        OfferId = "o1",
        CapabilityId = "cap",
        TaskDefinitionId = "task",
        Title = "Figyelés",
        CanCreateFromWorkCenter = create,
        CanAssignInCurrentContext = assign,
        AssignmentUnavailableReason = reason,
    };

    /// <summary>
    /// Starting needs both flags. When it can start, the ready text wins even over a leftover
    /// reason. When only assignment is blocked, the reason is shown, or empty if it is null. When
    /// creation is off, a fixed hint appears whatever the other flag says.
    /// </summary>
    [Theory]
    [InlineData(true, true, "régi ok", true, Ready)]
    [InlineData(true, false, "Ehhez céget kell választani.", false, "Ehhez céget kell választani.")]
    [InlineData(true, false, null, false, "")]
    [InlineData(false, true, "ok", false, "Ezt a figyelést az érintett bevallási folyamatban lehet bekapcsolni.")]
    public void Offer_hint_follows_whether_the_assignment_can_start(bool create, bool assign, string? reason, bool canStart, string hint)
    {
        var offer = Offer(create, assign, reason);

        Assert.Equal(canStart, offer.CanStartAssignment);
        Assert.Equal(hint, offer.AssignmentActionHint);
    }

    /// <summary>
    /// The reason text shows only when running is not allowed; otherwise a fixed manual-run hint
    /// replaces it.
    /// </summary>
    [Theory]
    [InlineData(true, "A megbízás kézi futtatása.")]
    [InlineData(false, "Cég szükséges.")]
    public void Projection_run_hint_follows_the_run_flag(bool canRun, string hint)
    {
        var projection = new WorkAssignmentProjection
        {
            AssignmentId = "a1",
            CapabilityId = "cap",
            Title = "Figyelés",
            CanRunInCurrentContext = canRun,
            RunUnavailableReason = "Cég szükséges.",
        };

        Assert.Equal(canRun, projection.CanRunNow);
        Assert.Equal(hint, projection.RunActionHint);
    }
}
