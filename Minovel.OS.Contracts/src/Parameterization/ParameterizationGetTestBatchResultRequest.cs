namespace Minovel.OS.Contracts.Parameterization;

/// <summary>
/// Запрос на получение результата batch тестов параметризации.
/// </summary>
public sealed record ParameterizationGetTestBatchResultRequest
{
    /// <summary>
    /// Токен сессии профессионального режима.
    /// </summary>
    public required string SessionToken { get; init; }

    /// <summary>
    /// Идентификатор дела.
    /// </summary>
    public required string CaseId { get; init; }
}
