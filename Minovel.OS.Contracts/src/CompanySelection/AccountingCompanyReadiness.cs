namespace Minovel.OS.Contracts.CompanySelection;

/// <summary>
/// Request to check whether a company is ready for accounting work.
/// </summary>
public sealed record AccountingCompanyReadinessRequest(string CompanyId);

/// <summary>
/// Result of checking a company's accounting readiness.
/// </summary>
public sealed record AccountingCompanyReadinessResult(
    bool IsReady,
    string? IssueCode = null,
    string? Message = null,
    string? TechnicalDetail = null);
