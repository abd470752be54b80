using System;
using System.Collections.Generic;

namespace Minovel.OS.Contracts.Users;

/// <summary>
/// Request DTO for listing personal/user-assigned portfolio companies.
/// </summary>
public sealed record OsPersonalCompanyQuery(string? SourceApp = null);

/// <summary>
/// Response DTO containing a list of personal portfolio companies.
/// </summary>
public sealed record OsPersonalCompanyList
{
    /// <summary>
    /// Defaults to an empty list so Count and callers never meet null when no companies are
    /// returned.
    /// </summary>
    public IReadOnlyList<OsPersonalCompany> Items { get; init; } = [];

    /// <summary>
    /// Convenience: number of items for UI callers.
    /// </summary>
    public int Count => Items.Count;
}

/// <summary>
/// Single personal portfolio company entry with legacy compatibility fields.
///
/// CompanyId (Guid) = canonical company identity (Company.Id).
/// CanonicalCompanyId (string) = same as CompanyId.ToString() for Desktop legacy paths.
/// CompanyDatabaseKey = stable per-company database key for Desktop DatabaseName.
/// </summary>
public sealed record OsPersonalCompany
{
    /// <summary>Canonical company identity. Desktop maps to CompanySummary.Id.</summary>
    public Guid CompanyId { get; init; }

    /// <summary>Same as CompanyId.ToString(). Desktop maps to CompanySummary.CanonicalCompanyId.</summary>
    public string CanonicalCompanyId { get; init; } = string.Empty;

    /// <summary>
    /// Stable per-company database key for Desktop DatabaseName.
    /// Desktop MUST use this as DatabaseName in CompanySummary.
    /// </summary>
    public string CompanyDatabaseKey { get; init; } = string.Empty;

    /// <summary>
    /// Identifies the source SQL Server that produced this entry.
    /// Known values:
    ///   "company_service_db"  — canonical Company Service DB (has CompanyDatabaseKey and CompanyId)
    ///   "MinovelOs"          — legacy MinovelOs DB — no CompanyDatabaseKey guarantee
    ///   "integrationos"       — app-level source key
    /// </summary>
    public string SourceApp { get; init; } = string.Empty;

    /// <summary>
    /// These connection fields are optional; null Server or Database means the entry carries no
    /// connection details.
    /// </summary>
    public string CompanyNo { get; init; } = string.Empty;
    public string Name { get; init; } = string.Empty;
    public string? Server { get; init; }
    public string? Database { get; init; }
    public string? KozosDatabase { get; init; }
    public int Ins { get; init; }
    public string? Username { get; init; }
    /// <summary>
    /// Holds the password only in encoded form, so callers must decode it before connecting.
    /// </summary>
    public string? EncodedPassword { get; init; }
    /// <summary>
    /// Defaults to true, so an entry built without setting this flag counts as in use.
    /// </summary>
    public bool IsUsed { get; init; } = true;

    /// <summary>
    /// Prints only CompanyId, so logging this record never writes the connection details or the
    /// encoded password.
    /// </summary>
    public override string ToString() => $"OsPersonalCompany {{ CompanyId = {CompanyId} }}";
}
