/*
 * Defines the string routes for parameterization operations, one constant per operation, and
 * collects them in a set that IsParameterizationRoute checks against. A route is accepted only if
 * it exactly matches one of these constants, and a null route is rejected. The constants are
 * compile-time values, so the set initializer can use them even though it is declared after the
 * method.
 */
namespace Minovel.OS.Contracts.Parameterization;

public static class ParameterizationRoutes
{
    public const string SessionStart = "melrilix.parameterization.session.start";
    public const string Capabilities = "melrilix.parameterization.capabilities";
    public const string PrepareCase = "melrilix.parameterization.case.prepare";
    public const string GetDecisionCard = "melrilix.parameterization.decision-card.read";
    public const string RecordDecision = "melrilix.parameterization.decision.record";
    public const string CreateTestPlan = "melrilix.parameterization.test-plan.create";
    public const string UpdateTestPlan = "melrilix.parameterization.test-plan.update";
    public const string ReviewTestPlan = "melrilix.parameterization.test-plan.review";
    public const string RunTestBatch = "melrilix.parameterization.test-batch.execute";
    public const string GetTestBatchResult = "melrilix.parameterization.test-batch.read";
    public const string RunTrial = "melrilix.parameterization.trial.execute";
    public const string GetMeasurement = "melrilix.parameterization.measurement.read";
    public const string CleanupTrial = "melrilix.parameterization.trial.cleanup";

    public static bool IsParameterizationRoute(string route)
    {
        // The null check returns false before the set lookup is reached.
        return route is not null && All.Contains(route);
    }

    /// <summary>
    /// The ordinal comparer makes matching exact and case-sensitive. For example,
    /// "melrilix.parameterization.trial.execute" matches, but
    /// "Melrilix.Parameterization.Trial.Execute" does not. A new route constant must also be added
    /// here, or IsParameterizationRoute will reject it.
    /// </summary>
    public static IReadOnlySet<string> All { get; } = new HashSet<string>(StringComparer.Ordinal)
    {
        SessionStart,
        Capabilities,
        PrepareCase,
        GetDecisionCard,
        RecordDecision,
        CreateTestPlan,
        UpdateTestPlan,
        ReviewTestPlan,
        RunTestBatch,
        GetTestBatchResult,
        RunTrial,
        GetMeasurement,
        CleanupTrial
    };
}
