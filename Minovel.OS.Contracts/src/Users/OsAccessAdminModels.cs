namespace Minovel.OS.Contracts.Users;

/// <summary>
/// Every list defaults to an empty array and every string to an empty string, so a view built with
/// only some properties set still has no null lists or strings unless a caller sets one.
/// </summary>
public sealed record OsAccessAdminView
{
    /// <summary>
    /// The default user is a placeholder with Guid.Empty, empty strings and false, so User is
    /// non-null even when no user was set.
    /// </summary>
    public OsAccessUser User { get; init; } = new OsAccessUser(Guid.Empty, "", "", false, "");
    public string Revision { get; init; } = string.Empty;
    public IReadOnlyList<OsAccessCompany> Companies { get; init; } = Array.Empty<OsAccessCompany>();
    public IReadOnlyList<OsAccessCompanyListGroup> CompanyListGroups { get; init; } = Array.Empty<OsAccessCompanyListGroup>();
    public IReadOnlyList<string> SubscribedCompanyListGroupIds { get; init; } = Array.Empty<string>();
    public string CompanyListGroupRevision { get; init; } = string.Empty;
    /// <summary>
    /// Stays empty unless set, which keeps group-list data separate from its error text.
    /// </summary>
    public string CompanyListGroupsError { get; init; } = string.Empty;
    public IReadOnlyList<string> Modules { get; init; } = Array.Empty<string>();
    public IReadOnlyList<OsAccessFunction> Functions { get; init; } = Array.Empty<OsAccessFunction>();
    public IReadOnlyList<OsAccessProfile> Profiles { get; init; } = Array.Empty<OsAccessProfile>();
    public IReadOnlyList<OsFactoryAccessProfile> FactoryProfiles { get; init; } = Array.Empty<OsFactoryAccessProfile>();
    public IReadOnlyList<OsCompanyGrant> CompanyGrants { get; init; } = Array.Empty<OsCompanyGrant>();
    public IReadOnlyList<OsModuleGrant> ModuleGrants { get; init; } = Array.Empty<OsModuleGrant>();
    public IReadOnlyList<OsGlobalGrant> GlobalGrants { get; init; } = Array.Empty<OsGlobalGrant>();
    public IReadOnlyList<CompanyModuleEntitlement> Registrations { get; init; } = Array.Empty<CompanyModuleEntitlement>();
    public IReadOnlyList<OsAccessAuditItem> Audit { get; init; } = Array.Empty<OsAccessAuditItem>();
    /// <summary>
    /// Both edit flags default to true, so a view allows editing unless a builder sets them to
    /// false, ideally with a denied reason.
    /// </summary>
    public bool CanEditAssignments { get; init; } = true;
    public string AssignmentEditDeniedReason { get; init; } = string.Empty;
    public bool CanEditProfiles { get; init; } = true;
    public string ProfileEditDeniedReason { get; init; } = string.Empty;
}

public sealed record OsAccessAdminQuery(Guid UserId);

public sealed record OsCompanyListGroupEdit(Guid UserId, string Revision, IReadOnlyList<string> GroupIds);

/// <summary>
/// Pairs an edit with its own OperationId.
/// </summary>
public sealed record OsCompanyListGroupCommit(Guid OperationId, OsCompanyListGroupEdit Edit);
