/*
 * Defines the records for querying and holding the policy on client company lists sent by other
 * applications, together with their sources, XML snapshots, receipts and permission flag.
 */
namespace Minovel.OS.Contracts.CompanyRegistry;

/// <summary>
/// Carries no fields; it only requests the current policy.
/// </summary>
public sealed record ClientCompanyListPolicyQuery;

public sealed record ClientCompanyListPolicy
{
    public ClientCompanyListPolicy(bool Enabled)
    {
        this.Enabled = Enabled;
        // AcceptedHashes starts empty here, but AllowedSources stays null unless an initializer
        // sets it.
        AcceptedHashes = new Dictionary<string, string>();
    }

    public bool Enabled { get; init; }

    /// <summary>
    /// Defaults to an empty map, so a policy built with only Enabled accepts no hashes.
    /// </summary>
    public IReadOnlyDictionary<string, string> AcceptedHashes { get; init; }

    public IReadOnlyList<ClientCompanyListSource> AllowedSources { get; init; }

    /// <summary>
    /// Deconstructs only Enabled, not the hashes or sources.
    /// </summary>
    public void Deconstruct(out bool Enabled)
    {
        Enabled = this.Enabled;
    }
}

public sealed record ClientCompanyListSource(string SourceId, string DisplayName);

/// <summary>
/// XmlContent holds the whole submitted list as raw XML text.
/// </summary>
public sealed record ClientCompanyListSnapshot(string SourceApp, string XmlContent);

public sealed record ClientCompanyListReceipt(bool Accepted);

public sealed record ClientCompanyListPermission(bool Enabled);

public sealed record ClientCompanyListCollectionIssue(string SourceApp, string Code);

public sealed record ClientCompanyListCollectionReport(IReadOnlyList<ClientCompanyListCollectionIssue> Issues);
