namespace Minovel.OS.Contracts.Parameterization;

/// <summary>
/// Неподвижный run-bound MELRILIX Codex test-plan receipt. Фиксирует полный план тестов и профессиональное решение.
/// </summary>
public sealed record ParameterizationTestPlanReceipt
{
    /// <summary>
    /// Версия контракта test-plan receipt.
    /// </summary>
    public string SchemaVersion { get; init; } = "melrilix.codex.test-plan-approval.v1";

    /// <summary>
    /// Идентификатор receipt.
    /// </summary>
    public required string ReceiptId { get; init; }

    /// <summary>
    /// Идентификатор дела.
    /// </summary>
    public required string CaseId { get; init; }

    /// <summary>
    /// Идентификатор тест-плана.
    /// </summary>
    public required string PlanId { get; init; }

    /// <summary>
    /// Fingerprint тест-плана.
    /// </summary>
    public required string PlanFingerprint { get; init; }

    /// <summary>
    /// Профессиональное решение по плану тестов.
    /// </summary>
    public required ParameterizationProfessionalDecisionKind Decision { get; init; }

    /// <summary>
    /// Обоснование решения.
    /// </summary>
    public required string Rationale { get; init; }

    /// <summary>
    /// Время принятия решения в UTC.
    /// </summary>
    public required DateTimeOffset DecidedAtUtc { get; init; }

    /// <summary>
    /// Fingerprint receipt.
    /// </summary>
    public required string ReceiptFingerprint { get; init; }
}
