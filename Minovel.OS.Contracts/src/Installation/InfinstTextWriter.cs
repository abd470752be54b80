/*
 * Turns an InstallPlan into the text of an .infinst file made of "[Section]" headers followed by
 * key=value lines. Write first builds the standard sections from the plan's typed properties, adds
 * the optional update channel and the signature section, then merges the extra sections the plan
 * carries by name. Before anything is emitted, every key in every section is checked against the
 * secret-name rules, and the whole call throws on a match, so no partial text is ever returned.
 * OrderSections then emits the standard sections in a fixed order and any others alphabetically.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Minovel.OS.Contracts.Installation;

public sealed class InfinstTextWriter
{
    /// <summary>
    /// Sets the emission order for the known sections. Every name listed here is also treated as
    /// reserved, so a same-named entry in plan.Sections is never merged as an extra section.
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
    /// Exact key names refused case-insensitively, e.g. "pwd" or "sapwd". LooksLikeSecretKey adds
    /// suffix matching on top of this set.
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

    /// <summary>
    /// Returns the whole file as one string built with StringBuilder, whose AppendLine uses
    /// Environment.NewLine, so line endings follow the current platform.
    /// </summary>
    public string Write(InstallPlan plan)
    {
        ArgumentNullException.ThrowIfNull(plan);

        var sections = CreateStandardSections(plan);

        // UpdateChannel is written only when it has non-whitespace text, so a null or blank
        // channel leaves no UpdateChannel key at all.
        if (!string.IsNullOrWhiteSpace(plan.Install.UpdateChannel))
        {
            // The cast holds because CreateStandardSections always stores Install as a mutable
            // Dictionary<string, string>. Adding the key there keeps it inside the Install
            // section.
            var installSection = (Dictionary<string, string>)sections["Install"];
            installSection["UpdateChannel"] = plan.Install.UpdateChannel;
        }

        // Runs before the merge loop, and because "Signature" is a standard name, that loop never
        // overwrites what is set here.
        AddSignatureSection(plan, sections);

        // Only sections whose names are neither standard nor "Mobile" are copied, compared
        // case-insensitively. Typed properties therefore always win over same-named raw sections,
        // and a "Mobile" section is dropped. Assignment by name means a later entry replaces an
        // earlier one whose name differs only in case.
        foreach (var (sectionName, values) in plan.Sections)
        {
            if (!StandardSectionOrder.Contains(sectionName, StringComparer.OrdinalIgnoreCase)
                && !string.Equals(sectionName, "Mobile", StringComparison.OrdinalIgnoreCase))
            {
                sections[sectionName] = values;
            }
        }

        // Checked after merging, so the raw extra sections and a raw signature section are
        // screened too. Only keys are inspected, and the InvalidOperationException names the first
        // offending key and its section.
        ValidateNoSecrets(sections);

        var builder = new StringBuilder();
        var first = true;
        // A blank line separates sections, but none precedes the first or follows the last. For
        // example, two sections give "[File]", its lines, an empty line, then "[Install]".
        foreach (var (sectionName, values) in OrderSections(sections))
        {
            if (!first)
            {
                builder.AppendLine();
            }

            first = false;
            builder.Append('[').Append(sectionName).AppendLine("]");
            foreach (var (key, value) in values)
            {
                // Keys and values are appended unchanged, and an empty value still yields a line
                // such as "Port=".
                builder.Append(key).Append('=').AppendLine(value);
            }
        }

        return builder.ToString();
    }

    /// <summary>
    /// Creates every standard section except Signature, so all of them appear in the output even
    /// when their values are empty. Inner maps use case-insensitive keys, like the outer map.
    /// </summary>
    private static Dictionary<string, IReadOnlyDictionary<string, string>> CreateStandardSections(InstallPlan plan)
    {
        var fileSection = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["FileFormat"] = plan.File.FileFormat,
            ["SchemaVersion"] = plan.File.SchemaVersion.ToString(CultureInfo.InvariantCulture),
            ["CreatedAt"] = plan.File.CreatedAt?.ToString("O", CultureInfo.InvariantCulture) ?? string.Empty,
            ["GeneratedBy"] = plan.File.GeneratedBy,
            ["EnvironmentId"] = plan.File.EnvironmentId
        };

        // The outer map ignores case, so later lookups and merges by name such as "install" hit
        // the same entry as "Install".
        return new Dictionary<string, IReadOnlyDictionary<string, string>>(StringComparer.OrdinalIgnoreCase)
        {
            ["File"] = fileSection,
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
    /// Adds either a signature built from plan.Signature or, when the status is Unsigned, the plan's
    /// raw "Signature" section if it has one. If neither applies, no Signature section is written.
    /// </summary>
    private static void AddSignatureSection(
        InstallPlan plan,
        Dictionary<string, IReadOnlyDictionary<string, string>> sections)
    {
        // With an Unsigned status, the typed signature fields are not used at all.
        if (plan.Signature.Status == InfinstSignatureStatus.Unsigned)
        {
            if (plan.Sections.TryGetValue("Signature", out var values))
            {
                sections["Signature"] = values;
            }

            return;
        }

        // Any other status writes all five fields, with SignedAt in round-trip "O" form and an
        // empty string when it is null.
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
    /// Yields in two passes: first each standard name present, in StandardSectionOrder, then the
    /// rest. Lookups use the map's own comparer, which is case-insensitive for the map built in
    /// Write.
    /// </summary>
    private static IEnumerable<KeyValuePair<string, IReadOnlyDictionary<string, string>>> OrderSections(
        IReadOnlyDictionary<string, IReadOnlyDictionary<string, string>> sections)
    {
        foreach (var sectionName in StandardSectionOrder)
        {
            if (sections.TryGetValue(sectionName, out var values))
            {
                yield return new KeyValuePair<string, IReadOnlyDictionary<string, string>>(sectionName, values);
            }
        }

        // Non-standard sections are sorted case-insensitively by name, so "zeta", "Alpha" and
        // "beta" come out as Alpha, beta, zeta, after all standard sections.
        foreach (var section in sections.Where(section => !StandardSectionOrder.Contains(section.Key, StringComparer.OrdinalIgnoreCase))
                     .OrderBy(section => section.Key, StringComparer.OrdinalIgnoreCase))
        {
            yield return section;
        }
    }

    /// <summary>
    /// Walks every section and key, and stops at the first match by throwing. When it returns, no
    /// key in the map looks like a secret.
    /// </summary>
    private static void ValidateNoSecrets(IReadOnlyDictionary<string, IReadOnlyDictionary<string, string>> sections)
    {
        foreach (var (sectionName, values) in sections)
        {
            foreach (var key in values.Keys)
            {
                if (LooksLikeSecretKey(key))
                {
                    throw new InvalidOperationException($"Key '{key}' in section '{sectionName}' must not be written to an .infinst file.");
                }
            }
        }
    }

    /// <summary>
    /// Decides by key name only, case-insensitively: an exact match in SecretKeyNames, or a name
    /// ending in Password, Token, Secret or PrivateKey. For example, "AdminPassword" and "apiToken"
    /// match, while "TokenLifetime" and "PasswordPolicy" do not, because only suffixes are tested.
    /// </summary>
    private static bool LooksLikeSecretKey(string key)
    {
        // SqlPasswordMode is always written by CreateStandardSections, so it is accepted
        // explicitly before any other rule is tried.
        if (key.Equals("SqlPasswordMode", StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }

        if (SecretKeyNames.Contains(key))
        {
            return true;
        }

        // The suffix rules catch composed names such as "SqlSecret" or "SigningPrivateKey" that
        // the exact set would miss.
        return key.EndsWith("Password", StringComparison.OrdinalIgnoreCase)
            || key.EndsWith("Token", StringComparison.OrdinalIgnoreCase)
            || key.EndsWith("Secret", StringComparison.OrdinalIgnoreCase)
            || key.EndsWith("PrivateKey", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Gives lowercase "true" or "false" regardless of the current culture.
    /// </summary>
    private static string FormatBool(bool value)
        => value ? bool.TrueString.ToLowerInvariant() : bool.FalseString.ToLowerInvariant();

    /// <summary>
    /// Null becomes an empty string, so the key is still written. Numbers use invariant culture,
    /// e.g. 1433 becomes "1433".
    /// </summary>
    private static string FormatInt(int? value)
        => value?.ToString(CultureInfo.InvariantCulture) ?? string.Empty;

    /// <summary>
    /// Applies the same null and culture rule to 64-bit values such as payload sizes.
    /// </summary>
    private static string FormatLong(long? value)
        => value?.ToString(CultureInfo.InvariantCulture) ?? string.Empty;
}
