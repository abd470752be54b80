namespace Minovel.OS.Contracts.Parameterization;

/// <summary>
/// Результат выполнения batch тестов параметризации.
/// </summary>
public sealed record ParameterizationTestBatchExecutionResult
{
    /// <summary>
    /// Принята ли batch выполнения.
    /// </summary>
    public required bool Accepted { get; init; }

    /// <summary>
    /// Идентификатор batch, если выполнение было выполнено.
    /// </summary>
    public string? BatchId { get; init; }

    /// <summary>
    /// Количество выполненных тестов.
    /// </summary>
    public required int ExecutedCount { get; init; }

    /// <summary>
    /// Количество пройденных тестов.
    /// </summary>
    public required int PassedCount { get; init; }

    /// <summary>
    /// Количество тестов, требующих пересмотра.
    /// </summary>
    public required int ReviewCount { get; init; }

    /// <summary>
    /// Количество проваленных тестов.
    /// </summary>
    public required int FailedCount { get; init; }

    /// <summary>
    /// Проблемы выполнения batch.
    /// </summary>
    public IReadOnlyList<ParameterizationIssue> Issues { get; init; } = Array.Empty<ParameterizationIssue>();
}
