/*
 * Pins three scheduler contract rules. SchedulerEventConventions maps an event type to a category,
 * a severity and notification eligibility. SchedulerImmediateRunPolicy.IsPending decides from a
 * task and its latest run whether a requested immediate run is still waiting.
 * SchedulerTaskManagementPolicy has system-owned and user-managed presets.
 */
using Minovel.OS.Contracts.Scheduler;

namespace Minovel.OS.Contracts.Tests.Scheduler;

public class SchedulerConventionsAndPoliciesTests
{
    /// <summary>
    /// Of these types only RunFailed is eligible for notification. The literal
    /// "Scheduler.Run.Failed" still lands in the run lifecycle category but falls back to Info
    /// severity and is not eligible.
    /// </summary>
    [Theory]
    [InlineData(SchedulerEventTypes.RunFailed, SchedulerEventConventions.RunLifecycleCategory, SchedulerEventSeverity.Error, true)]
    [InlineData(SchedulerEventTypes.RunCancelled, SchedulerEventConventions.RunLifecycleCategory, SchedulerEventSeverity.Warning, false)]
    [InlineData(SchedulerEventTypes.RunCompleted, SchedulerEventConventions.RunLifecycleCategory, SchedulerEventSeverity.Info, false)]
    [InlineData(SchedulerEventTypes.NotificationEmitted, SchedulerEventConventions.NotificationCategory, SchedulerEventSeverity.Info, false)]
    [InlineData("Scheduler.Run.Failed", SchedulerEventConventions.RunLifecycleCategory, SchedulerEventSeverity.Info, false)]
    public void Event_type_maps_to_category_severity_and_notification_eligibility(
        string eventType, string category, SchedulerEventSeverity severity, bool eligible)
    {
        Assert.Equal(category, SchedulerEventConventions.ResolveCategory(eventType));
        Assert.Equal(severity, SchedulerEventConventions.ResolveSeverity(eventType));
        Assert.Equal(eligible, SchedulerEventConventions.IsNotificationEligible(eventType));
    }

    /// <summary>
    /// The offset is +01:00, so ToUniversalTime gives the same instant with a different offset.
    /// </summary>
    private static readonly DateTimeOffset Requested = new(2026, 3, 1, 8, 0, 0, TimeSpan.FromHours(1));

    /// <summary>
    /// Traced cases: with no request the run is never pending, and with a request but no run it is
    /// pending. A Succeeded run requested one minute before is pending, while a Succeeded run at
    /// the request time with the same trigger is not. A Running run with the same trigger is
    /// pending, and so is a Queued run one minute later. A Queued run at the request time with
    /// another trigger is not pending.
    /// </summary>
    [Theory]
    [InlineData(false, null, 0, true, false)]
    [InlineData(true, null, 0, true, true)]
    [InlineData(true, SchedulerRunState.Succeeded, -1, true, true)]
    [InlineData(true, SchedulerRunState.Succeeded, 0, true, false)]
    [InlineData(true, SchedulerRunState.Running, 0, true, true)]
    [InlineData(true, SchedulerRunState.Queued, 1, true, true)]
    [InlineData(true, SchedulerRunState.Queued, 0, false, false)]
    public void Immediate_run_is_pending_until_a_run_for_the_request_leaves_the_queue(
        bool requested, SchedulerRunState? latestState, int runRequestedOffsetMinutes, bool sameTrigger, bool pending)
    {
        var task = new SchedulerTask
        {
            TaskId = "t", CapabilityId = "c", TaskDefinitionId = "d", DisplayName = "n",
            ImmediateRunRequestedAtUtc = requested ? Requested : null,
        };
        // The same instant written with another offset is another trigger source.
        var run = latestState is { } state
            ? new SchedulerRun
            {
                RunId = "r", CapabilityId = "c", TaskId = "t", State = state,
                RequestedAtUtc = Requested.AddMinutes(runRequestedOffsetMinutes),
                TriggerSource = SchedulerImmediateRunPolicy.TriggerSource(sameTrigger ? Requested : Requested.ToUniversalTime()),
            }
            : null;

        Assert.Equal(pending, SchedulerImmediateRunPolicy.IsPending(task, run));
    }

    /// <summary>
    /// SystemOwned is monitor-only and cannot be run manually. A default-constructed policy equals
    /// UserManaged. IsMonitorOnly stays true on a SystemOwned copy with CanRunManually set, so the
    /// two flags are independent.
    /// </summary>
    [Fact]
    public void System_owned_tasks_are_monitor_only_and_user_managed_ones_are_not()
    {
        Assert.True(SchedulerTaskManagementPolicy.SystemOwned.IsMonitorOnly);
        Assert.False(SchedulerTaskManagementPolicy.SystemOwned.CanRunManually);
        Assert.False(SchedulerTaskManagementPolicy.UserManaged.IsMonitorOnly);
        Assert.Equal(SchedulerTaskManagementPolicy.UserManaged, new SchedulerTaskManagementPolicy());
        Assert.True((SchedulerTaskManagementPolicy.SystemOwned with { CanRunManually = true }).IsMonitorOnly);
    }
}
