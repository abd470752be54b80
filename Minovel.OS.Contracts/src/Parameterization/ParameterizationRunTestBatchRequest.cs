namespace Minovel.OS.Contracts.Parameterization;

/// <summary>
/// Запрос на запуск batch тестов параметризации.
/// </summary>
public sealed record ParameterizationRunTestBatchRequest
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
    /// Идентификатор принятого профессионального решения.
    /// </summary>
    public required string DecisionReceiptId { get; init; }

    /// <summary>
    /// Идентификатор принятого плана тестов.
    /// </summary>
    public required string TestPlanReceiptId { get; init; }
}
