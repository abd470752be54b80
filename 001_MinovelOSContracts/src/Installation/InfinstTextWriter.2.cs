using System.Globalization;
using System.Text;

namespace Minovel.OS.Contracts.Installation;

/// <summary>
/// Turns an InstallPlan into the text of an .infinst file: bracketed [Section] headers followed by
/// key=value lines, with sections separated by one blank line.
/// </summary>
public sealed class InfinstTextWriter
{
    /// <summary>
    /// Output order for the built-in sections. Any other section is written after these, sorted by
    /// name. The same list also tells apart the sections that a plan's own Sections cannot replace.
    /// </summary>
    private static readonly string[] StandardSectionOrder =
    [
        "File",
        "Install",
        "Module",
        "OS",
        "SQL",
        "PdfReader",
        "Firewall",
        "Connectivity",
        "Security",
        "Validation",
        "Signature"
    ];

    /// <summary>
    /// Exact key names, compared case-insensitively, that are always rejected. LooksLikeSecretKey
    /// also rejects keys that end in Password, Token, Secret or PrivateKey.
    /// </summary>
    private static readonly HashSet<string> SecretKeyNames = new(StringComparer.OrdinalIgnoreCase)
    {
        "Password",
        "Pwd",
        "SAPWD",
        "Token",
        "AccessToken",
        "RefreshToken",
        "PrivateKey",
        "ClientSecret",
        "Secret"
    };

    public string Write(InstallPlan plan)
    {
        ArgumentNullException.ThrowIfNull(plan);

        Dictionary<string, IReadOnlyDictionary<string, string>> sections = CreateStandardSections(plan);
        // UpdateChannel is added only when it has a non-blank value, so a missing channel leaves
        // no empty key. The cast works because CreateStandardSections fills every standard section
        // with a mutable Dictionary.
        if (!string.IsNullOrWhiteSpace(plan.Install.UpdateChannel))
        {
            ((Dictionary<string, string>)sections["Install"])["UpdateChannel"] = plan.Install.UpdateChannel!;
        }

        // This comes before the extra-section merge. "Signature" is a standard name, so that merge
        // skips it, and this call is the only place a Signature section can come from.
        AddSignatureSection(plan, sections);

        // Sections from plan.Sections are copied only when they are not standard and not "Mobile".
        // This means a plan cannot overwrite the generated sections, and a Mobile section is never
        // written.
        foreach ((string name, IReadOnlyDictionary<string, string> values) in plan.Sections)
        {
            if (!StandardSectionOrder.Contains(name, StringComparer.OrdinalIgnoreCase) &&
                !name.Equals("Mobile", StringComparison.OrdinalIgnoreCase))
            {
                sections[name] = values;
            }
        }

        // The check runs after every section is merged, so plan-supplied sections are covered too.
        // A single match throws and no text is returned, so partial output never escapes.
        ValidateNoSecrets(sections);

        var writer = new StringBuilder();
        bool first = true;
        foreach ((string sectionName, IReadOnlyDictionary<string, string> values) in OrderSections(sections))
        {
            if (!first)
            {
                writer.AppendLine();
            }

            first = false;
            writer.Append('[').Append(sectionName).AppendLine("]");
            foreach ((string key, string value) in values)
            {
                // Keys and values are written as they are, with no escaping. A value that holds a
                // newline would therefore break the key=value layout.
                writer.Append(key).Append('=').AppendLine(value);
            }
        }

        return writer.ToString();
    }

    /// <summary>
    /// Builds every standard section except Signature. Each one is always emitted with all its
    /// keys. Null numbers and timestamps become empty values, for example Port=null gives "Port=".
    /// </summary>
    private static Dictionary<string, IReadOnlyDictionary<string, string>> CreateStandardSections(InstallPlan plan)
    {
        return new Dictionary<string, IReadOnlyDictionary<string, string>>(StringComparer.OrdinalIgnoreCase)
        {
            ["File"] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                ["FileFormat"] = plan.File.FileFormat,
                ["SchemaVersion"] = plan.File.SchemaVersion.ToString(CultureInfo.InvariantCulture),
                ["CreatedAt"] = plan.File.CreatedAt?.ToString("O", CultureInfo.InvariantCulture) ?? string.Empty,
                ["GeneratedBy"] = plan.File.GeneratedBy,
                ["EnvironmentId"] = plan.File.EnvironmentId
            },
            ["Install"] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                ["SetupLevel"] = plan.Install.SetupLevel,
                ["InstallMode"] = plan.Install.InstallMode,
                ["ProfileId"] = plan.Install.ProfileId,
                ["ApplyMode"] = plan.Install.ApplyMode,
                ["StrictMode"] = FormatBool(plan.Install.StrictMode)
            },
            ["Module"] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                ["TargetModule"] = plan.Module.TargetModule,
                ["RequiredModuleVersion"] = plan.Module.RequiredModuleVersion,
                ["RequiredOsVersion"] = plan.Module.RequiredOsVersion,
                ["InstallOnThisMachine"] = FormatBool(plan.Module.InstallOnThisMachine)
            },
            ["OS"] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                ["OsServerPlacement"] = plan.OS.OsServerPlacement,
                ["ServiceMode"] = plan.OS.ServiceMode,
                ["Endpoint"] = plan.OS.Endpoint,
                ["BindAddress"] = plan.OS.BindAddress,
                ["Port"] = FormatInt(plan.OS.Port),
                ["RequirePortAvailabilityCheck"] = FormatBool(plan.OS.RequirePortAvailabilityCheck),
                ["CertificateMode"] = plan.OS.CertificateMode,
                ["CertificateThumbprint"] = plan.OS.CertificateThumbprint
            },
            ["SQL"] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                ["SqlMode"] = plan.SQL.SqlMode,
                ["DataSource"] = plan.SQL.DataSource,
                ["DatabaseName"] = plan.SQL.DatabaseName,
                ["ExpressPayloadMode"] = plan.SQL.ExpressPayloadMode,
                ["ExpressDownloadSource"] = plan.SQL.ExpressDownloadSource,
                ["ExpressDownloadUrl"] = plan.SQL.ExpressDownloadUrl,
                ["ExpressPayloadDescription"] = plan.SQL.ExpressPayloadDescription,
                ["ExpressPayloadProductName"] = plan.SQL.ExpressPayloadProductName,
                ["ExpressPayloadVersion"] = plan.SQL.ExpressPayloadVersion,
                ["ExpressPayloadSizeBytes"] = FormatLong(plan.SQL.ExpressPayloadSizeBytes),
                ["ExpressPayloadHashAlgorithm"] = plan.SQL.ExpressPayloadHashAlgorithm,
                ["ExpressPayloadHash"] = plan.SQL.ExpressPayloadHash,
                ["ExpressPayloadCertificatePublicKey"] = plan.SQL.ExpressPayloadCertificatePublicKey,
                ["ExpressPayloadCertificateThumbprint"] = plan.SQL.ExpressPayloadCertificateThumbprint,
                ["ExpressCachePolicy"] = plan.SQL.ExpressCachePolicy,
                ["ExpressCacheDirectory"] = plan.SQL.ExpressCacheDirectory,
                ["ExpressDownloadFailureAction"] = plan.SQL.ExpressDownloadFailureAction,
                ["ExpressOfflinePackageMode"] = plan.SQL.ExpressOfflinePackageMode,
                ["ExpressOfflinePayloadRelativePath"] = plan.SQL.ExpressOfflinePayloadRelativePath,
                ["InstanceName"] = plan.SQL.InstanceName,
                ["TcpEnabled"] = FormatBool(plan.SQL.TcpEnabled),
                ["TargetTcpPort"] = FormatInt(plan.SQL.TargetTcpPort),
                ["RequirePortAvailabilityCheck"] = FormatBool(plan.SQL.RequirePortAvailabilityCheck),
                ["FactorySqlCredentialProfile"] = plan.SQL.FactorySqlCredentialProfile,
                ["SqlPasswordMode"] = plan.SQL.SqlPasswordMode,
                ["RestoreAdminConnectionMode"] = plan.SQL.RestoreAdminConnectionMode,
                ["RestoreAdminCredentialProfile"] = plan.SQL.RestoreAdminCredentialProfile
            },
            ["PdfReader"] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                ["Mode"] = plan.PdfReader.Mode,
                ["DownloadSource"] = plan.PdfReader.DownloadSource,
                ["DownloadUrl"] = plan.PdfReader.DownloadUrl,
                ["InstallerArguments"] = plan.PdfReader.InstallerArguments,
                ["Language"] = plan.PdfReader.Language
            },
            ["Firewall"] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                ["Policy"] = plan.Firewall.Policy,
                ["AllowedNetwork"] = plan.Firewall.AllowedNetwork
            },
            ["Connectivity"] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                ["Mode"] = plan.Connectivity.Mode,
                ["VpnRequired"] = FormatBool(plan.Connectivity.VpnRequired),
                ["VpnConnectionName"] = plan.Connectivity.VpnConnectionName,
                ["ExpectedNetwork"] = plan.Connectivity.ExpectedNetwork,
                ["ClientPublicIpDiscoveryRequired"] = FormatBool(plan.Connectivity.ClientPublicIpDiscoveryRequired),
                ["ClientPublicIpRegistrationMode"] = plan.Connectivity.ClientPublicIpRegistrationMode
            },
            ["Security"] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                ["RequireTls"] = FormatBool(plan.Security.RequireTls),
                ["AllowPublicInternetExposure"] = FormatBool(plan.Security.AllowPublicInternetExposure)
            },
            ["Validation"] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                ["RunPostInstallCheck"] = FormatBool(plan.Validation.RunPostInstallCheck),
                ["CreateSupportPackageOnFailure"] = FormatBool(plan.Validation.CreateSupportPackageOnFailure)
            }
        };
    }

    /// <summary>
    /// An unsigned plan writes no generated signature. In that case any Signature section already
    /// in plan.Sections is kept as it is, and otherwise the section is left out.
    /// </summary>
    private static void AddSignatureSection(InstallPlan plan, Dictionary<string, IReadOnlyDictionary<string, string>> sections)
    {
        if (plan.Signature.Status == InstallPlanSignatureStatus.Unsigned)
        {
            if (plan.Sections.TryGetValue("Signature", out IReadOnlyDictionary<string, string>? existingSignature))
            {
                sections["Signature"] = existingSignature;
            }

            return;
        }

        sections["Signature"] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["Algorithm"] = plan.Signature.Algorithm,
            ["SignedAt"] = plan.Signature.SignedAt?.ToString("O", CultureInfo.InvariantCulture) ?? string.Empty,
            ["Signer"] = plan.Signature.Signer,
            ["Digest"] = plan.Signature.Digest,
            ["SignatureValue"] = plan.Signature.SignatureValue
        };
    }

    /// <summary>
    /// First yields the standard sections that are present, in StandardSectionOrder. It then yields
    /// the rest sorted case-insensitively by name, so the output does not depend on dictionary
    /// order.
    /// </summary>
    private static IEnumerable<KeyValuePair<string, IReadOnlyDictionary<string, string>>> OrderSections(IReadOnlyDictionary<string, IReadOnlyDictionary<string, string>> sections)
    {
        foreach (string sectionName in StandardSectionOrder)
        {
            if (sections.TryGetValue(sectionName, out IReadOnlyDictionary<string, string>? values))
            {
                yield return new KeyValuePair<string, IReadOnlyDictionary<string, string>>(sectionName, values);
            }
        }

        foreach ((string sectionName, IReadOnlyDictionary<string, string> values) in sections
            .Where(section => !StandardSectionOrder.Contains(section.Key, StringComparer.OrdinalIgnoreCase))
            .OrderBy(section => section.Key, StringComparer.OrdinalIgnoreCase))
        {
            yield return new KeyValuePair<string, IReadOnlyDictionary<string, string>>(sectionName, values);
        }
    }

    private static void ValidateNoSecrets(IReadOnlyDictionary<string, IReadOnlyDictionary<string, string>> sections)
    {
        foreach ((string sectionName, IReadOnlyDictionary<string, string> values) in sections)
        {
            foreach (string key in values.Keys)
            {
                if (LooksLikeSecretKey(key))
                {
                    throw new InvalidOperationException($"Key '{key}' in section '{sectionName}' must not be written to an .infinst file.");
                }
            }
        }
    }

    /// <summary>
    /// SqlPasswordMode is exempted before the suffix checks because it names a mode, not a secret,
    /// and would otherwise match the "Password" suffix. Any other key ending in Password, such as
    /// "SqlPassword", is rejected.
    /// </summary>
    private static bool LooksLikeSecretKey(string key)
    {
        if (key.Equals("SqlPasswordMode", StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }

        return SecretKeyNames.Contains(key) ||
               key.EndsWith("Password", StringComparison.OrdinalIgnoreCase) ||
               key.EndsWith("Token", StringComparison.OrdinalIgnoreCase) ||
               key.EndsWith("Secret", StringComparison.OrdinalIgnoreCase) ||
               key.EndsWith("PrivateKey", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Writes lowercase "true"/"false" rather than bool.ToString(), which gives "True"/"False".
    /// </summary>
    private static string FormatBool(bool value) => value ? "true" : "false";

    /// <summary>
    /// Uses the invariant culture so numbers never carry culture-specific formatting, for example
    /// 1433 stays "1433".
    /// </summary>
    private static string FormatInt(int? value) => value?.ToString(CultureInfo.InvariantCulture) ?? string.Empty;

    private static string FormatLong(long? value) => value?.ToString(CultureInfo.InvariantCulture) ?? string.Empty;
}
