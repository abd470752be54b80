namespace Minovel.OS.Contracts.Parameterization;

/// <summary>
/// Запрос на профессиональное решение по тестовому плану.
/// </summary>
public sealed record ParameterizationReviewTestPlanRequest
{
    /// <summary>
    /// Токен сессии профессионального режима.
    /// </summary>
    public required string SessionToken { get; init; }

    /// <summary>
    /// Идентификатор дела.
    /// </summary>
    public required string CaseId { get; init; }

    /// <summary>
    /// Идентификатор плана тестов.
    /// </summary>
    public required string PlanId { get; init; }

    /// <summary>
    /// Fingerprint плана тестов.
    /// </summary>
    public required string PlanFingerprint { get; init; }

    /// <summary>
    /// Профессиональное решение.
    /// </summary>
    public required ParameterizationProfessionalDecisionKind Decision { get; init; }

    /// <summary>
    /// Обоснование.
    /// </summary>
    public required string Rationale { get; init; }
}
