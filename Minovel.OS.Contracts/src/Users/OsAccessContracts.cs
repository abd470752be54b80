/*
 * Records for editing and checking a user's OS access: an edit carries grants, a profile and a
 * revision, a commit pairs it with an operation id, and the preview and admin result report
 * outcomes.
 */
namespace Minovel.OS.Contracts.Users;

public sealed record OsAccessEdit
{
    public Guid UserId { get; init; }
    public string Revision { get; init; } = string.Empty;
    public IReadOnlyList<OsCompanyGrant> Companies { get; init; } = Array.Empty<OsCompanyGrant>();
    public IReadOnlyList<OsModuleGrant> Modules { get; init; } = Array.Empty<OsModuleGrant>();
    public OsGlobalGrant GlobalGrant { get; init; }
    public OsAccessProfile? Profile { get; init; }
    public string? RestoreFactoryProfileCode { get; init; }
    public string? DeleteProfileCode { get; init; }
}

public sealed record OsAccessCommit(Guid OperationId, OsAccessEdit Edit);

public sealed record OsAccessPreview(
    IReadOnlyList<OsAccessImpact> Changes,
    IReadOnlyList<string> Problems)
{
    /// <summary>
    /// Commit is allowed only with at least one change and no problems, so 2 changes with 1 problem
    /// gives false.
    /// </summary>
    public bool CanCommit => Changes.Count > 0 && Problems.Count == 0;
}
public sealed record OsAccessAdminResult
{
    /// <summary>
    /// A result built without setting Status is not Succeeded, because Succeeded is an exact,
    /// case-sensitive match on "ok".
    /// </summary>
    public string Status { get; init; } = "unavailable";
    public string Message { get; init; } = string.Empty;
    public OsAccessAdminView? View { get; init; }
    public OsAccessPreview? Preview { get; init; }
    public bool Succeeded => Status == "ok";
    public static OsAccessAdminResult Failure(string status, string message) => new() { Status = status, Message = message };
}

public sealed record OsAccessCheckRequest(Guid CompanyId, string ModuleCode, string Function);

public sealed record OsAccessDecision(OsAccessReason Reason)
{
    /// <summary>
    /// Reason alone decides this; PermissionSource and ProfileCode do not affect it.
    /// </summary>
    public bool IsAllowed => Reason == OsAccessReason.Allowed;
    public string? PermissionSource { get; init; }
    public string? ProfileCode { get; init; }
}
