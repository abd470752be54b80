namespace Minovel.OS.Contracts.CompanyRegistry;

/// <summary>
/// Carries no fields; it only requests the current policy.
/// </summary>
public sealed record ClientCompanyListPolicyQuery;

public sealed record ClientCompanyListPolicy(bool Enabled)
{
    /// <summary>
    /// Defaults to an empty map, so a policy built with only Enabled accepts no hashes.
    /// </summary>
    public IReadOnlyDictionary<string, string> AcceptedHashes { get; init; } = new Dictionary<string, string>();
}

/// <summary>
/// XmlContent holds the whole submitted list as raw XML text.
/// </summary>
public sealed record ClientCompanyListSnapshot(string SourceApp, string XmlContent);

public sealed record ClientCompanyListReceipt(bool Accepted);

public sealed record ClientCompanyListPermission(bool Enabled);

public sealed record ClientCompanyListCollectionIssue(string SourceApp, string Code);

public sealed record ClientCompanyListCollectionReport(IReadOnlyList<ClientCompanyListCollectionIssue> Issues);
