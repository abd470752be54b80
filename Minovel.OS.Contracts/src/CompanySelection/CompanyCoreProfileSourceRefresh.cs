using System.Text.Json;

namespace Minovel.OS.Contracts.CompanySelection;

/// <summary>
/// Request to refresh a company profile from its current source.
/// </summary>
public sealed record CompanyCoreProfileCurrentSourceRefreshRequest(string CompanyId);

/// <summary>
/// Result of refreshing a company profile from its current source.
/// </summary>
public sealed record CompanyCoreProfileCurrentSourceRefreshReply(
    bool Success,
    JsonElement? Result = null,
    string? IssueCode = null,
    string? Message = null);
