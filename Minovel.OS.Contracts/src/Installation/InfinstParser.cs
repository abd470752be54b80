/*
 * Parses .infinst text into case-insensitive sections of key/value pairs and reports problems as a
 * list of issues instead of throwing; only null content throws. Parse first scans the lines, then
 * checks required sections and keys, the signature shape and the update channel. Only if no error
 * has been recorded so far does it build an InstallPlan, whose typed getters can add further
 * conversion errors to the same list. Warnings alone never block the plan, while any error leaves
 * the plan null. The result always carries a frozen copy of the sections that were read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;

namespace Minovel.OS.Contracts.Installation;

/// <summary>
/// Parser a kulso telepito binaritol fuggetlen .infinst csomaghoz.
/// Nem illeszthetoen exe-hez, SETUP.EXE-hez vagy MSI-hez; mindosszesen
/// az telepito kezdo ertekeit szolgaltatja.
/// </summary>
public sealed class InfinstParser
{
    /// <summary>
    /// Each name here that is missing from the file adds one MISSING_SECTION error; PdfReader,
    /// Connectivity and Signature are read later but are optional.
    /// </summary>
    private static readonly string[] RequiredSections =
    {
        "File",
        "Install",
        "Module",
        "OS",
        "SQL",
        "Firewall",
        "Security",
        "Validation"
    };

    /// <summary>
    /// Keys are checked only in sections that exist, so a missing section gives one MISSING_SECTION
    /// error and no MISSING_KEY errors. Only presence counts: an empty 'Endpoint=' passes here.
    /// RequirePortAvailabilityCheck is listed for both OS and SQL, and each section must hold its
    /// own copy.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, string[]> RequiredKeys =
        new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
        {
            ["File"] = new[] { "FileFormat", "SchemaVersion" },
            ["Install"] = new[] { "SetupLevel", "InstallMode", "ProfileId", "ApplyMode" },
            ["Module"] = new[] { "TargetModule" },
            ["OS"] = new[] { "OsServerPlacement", "ServiceMode", "Endpoint", "RequirePortAvailabilityCheck" },
            ["SQL"] = new[] { "SqlMode", "RequirePortAvailabilityCheck" },
            ["Firewall"] = new[] { "Policy" },
            ["Security"] = new[] { "RequireTls", "AllowPublicInternetExposure" },
            ["Validation"] = new[] { "RunPostInstallCheck", "CreateSupportPackageOnFailure" }
        };

    /// <summary>
    /// Exact names matched case-insensitively by LooksLikeSecretKey; entries such as 'Pwd' and
    /// 'SAPWD' are caught only here, because the suffix checks there miss them.
    /// </summary>
    private static readonly HashSet<string> SecretKeyNames =
        new(StringComparer.OrdinalIgnoreCase)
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
    /// Issues found while scanning carry a 1-based line number; issues from the later checks carry
    /// none.
    /// </summary>
    public InfinstParseResult Parse(string content)
    {
        ArgumentNullException.ThrowIfNull(content);

        // The scan, the validations and the plan-building getters all append to this one list, and
        // Parse reads it to decide whether to return a plan.
        var issues = new List<InfinstIssue>();
        var sections = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
        // Null until the first valid header; an empty header '[]' sets it back to null.
        string? currentSection = null;

        // CRLF is replaced before lone CR, so a Windows line ending yields one break, not an empty
        // line between CR and LF.
        var lines = content
            .Replace("\r\n", "\n", StringComparison.Ordinal)
            .Replace('\r', '\n')
            .Split('\n');

        for (var index = 0; index < lines.Length; index++)
        {
            var lineNumber = index + 1;
            var trimmed = lines[index].Trim();
            // A '#' or ';' counts as a comment only at the start of the trimmed line; one later in
            // the line stays part of the value.
            if (trimmed.Length == 0 || trimmed.StartsWith('#') || trimmed.StartsWith(';'))
            {
                continue;
            }

            if (trimmed.StartsWith('[') && trimmed.EndsWith(']'))
            {
                // The name is trimmed inside the brackets, so '[ OS ]' names section 'OS'.
                var name = trimmed[1..^1].Trim();
                if (name.Length == 0)
                {
                    issues.Add(InfinstIssue.Error(lineNumber, null, null, "EMPTY_SECTION", "A section name cannot be empty."));
                    // Later key lines then report KEY_OUTSIDE_SECTION until a valid header
                    // appears.
                    currentSection = null;
                    continue;
                }

                // Names compare case-insensitively, so '[os]' after '[OS]' is a duplicate. The
                // first dictionary is kept and currentSection still switches, so keys after the
                // repeated header go into the first dictionary, and repeats of earlier keys get
                // DUPLICATE_KEY.
                if (!sections.TryAdd(name, new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)))
                {
                    issues.Add(InfinstIssue.Error(lineNumber, name, null, "DUPLICATE_SECTION", $"Section '{name}' is defined more than once."));
                }

                currentSection = name;
                continue;
            }

            var separator = trimmed.IndexOf('=', StringComparison.Ordinal);
            if (separator < 0)
            {
                issues.Add(InfinstIssue.Error(lineNumber, currentSection, null, "INVALID_LINE", "Expected a key=value line."));
                continue;
            }

            // This check follows the '=' check, so a line without '=' outside any section reports
            // INVALID_LINE, not KEY_OUTSIDE_SECTION.
            if (string.IsNullOrWhiteSpace(currentSection))
            {
                issues.Add(InfinstIssue.Error(lineNumber, null, null, "KEY_OUTSIDE_SECTION", "A key=value line must be inside a section."));
                continue;
            }

            var key = trimmed[..separator].Trim();
            var value = trimmed[(separator + 1)..].Trim();
            // An empty value such as 'Port=' is allowed and stored; the typed getters later treat
            // it as unset.
            if (key.Length == 0)
            {
                issues.Add(InfinstIssue.Error(lineNumber, currentSection, null, "EMPTY_KEY", "A key name cannot be empty."));
                continue;
            }

            // The first value wins. A repeated key keeps the earlier value, and the secret check
            // is skipped for the repeat.
            if (!sections[currentSection].TryAdd(key, value))
            {
                issues.Add(InfinstIssue.Error(
                    lineNumber,
                    currentSection,
                    key,
                    "DUPLICATE_KEY",
                    $"Key '{key}' is defined more than once in section '{currentSection}'."));
                continue;
            }

            // The check runs after the value is stored, so a secret-looking key still appears in
            // the returned sections; its error only blocks the plan.
            if (LooksLikeSecretKey(key))
            {
                issues.Add(InfinstIssue.Error(
                    lineNumber,
                    currentSection,
                    key,
                    "SECRET_KEY_NOT_ALLOWED",
                    $"Key '{key}' must not be stored in an .infinst file."));
            }
        }

        // These checks need the whole file, so they run after the scan and add to the same list.
        ValidateRequiredShape(sections, issues);
        ValidateSignatureShape(sections, issues);
        ValidateUpdateChannel(sections, issues);
        // Conversion errors (INVALID_INTEGER, INVALID_BOOLEAN, INVALID_DATETIME) are found while
        // the plan is built, so the check runs again before a plan is returned.
        var plan = issues.Exists(issue => issue.Severity == InfinstIssueSeverity.Error)
            ? null
            : CreateInstallPlan(sections, issues);
        // Example: 'Port=abc' passes the first check, then GetInt adds INVALID_INTEGER while the
        // plan is built, and the plan is discarded here.
        if (issues.Exists(issue => issue.Severity == InfinstIssueSeverity.Error))
        {
            plan = null;
        }

        // Sections are returned even when the plan is null, so callers can show what was read
        // alongside the issues.
        return new InfinstParseResult(plan, FreezeSections(sections), issues);
    }

    /// <summary>
    /// UpdateChannel is optional: a missing or empty value passes. Otherwise only 'stable' or
    /// 'test' in any letter case passes; 'Stable' is accepted and lowercased when the plan is
    /// built.
    /// </summary>
    private static void ValidateUpdateChannel(IReadOnlyDictionary<string, Dictionary<string, string>> sections, List<InfinstIssue> issues)
    {
        var value = Get(sections, "Install", "UpdateChannel");
        if (value.Length > 0 &&
            !value.Equals("stable", StringComparison.OrdinalIgnoreCase) &&
            !value.Equals("test", StringComparison.OrdinalIgnoreCase))
        {
            issues.Add(InfinstIssue.Error(
                null,
                "Install",
                "UpdateChannel",
                "INVALID_UPDATE_CHANNEL",
                "A frissítési csatorna csak stable vagy test lehet."));
        }
    }

    /// <summary>
    /// Suffix checks ignore case, so 'AdminPassword' and 'apitoken' match. 'PasswordHint' and
    /// 'ExpressPayloadCertificatePublicKey' don't match, because only endings are tested.
    /// </summary>
    private static bool LooksLikeSecretKey(string key)
    {
        // SqlPasswordMode ends with 'Password' but is read into the SQL plan as an ordinary
        // setting, so it is exempted before the suffix tests.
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
    /// Only presence is checked here. Values aren't parsed, so type errors appear later in
    /// CreateInstallPlan.
    /// </summary>
    private static void ValidateRequiredShape(
        IReadOnlyDictionary<string, Dictionary<string, string>> sections,
        List<InfinstIssue> issues)
    {
        foreach (var section in RequiredSections)
        {
            if (!sections.ContainsKey(section))
            {
                issues.Add(InfinstIssue.Error(null, section, null, "MISSING_SECTION", $"Section '{section}' is required."));
            }
        }

        foreach (var (sectionName, keys) in RequiredKeys)
        {
            if (!sections.TryGetValue(sectionName, out var section))
            {
                continue;
            }

            foreach (var key in keys)
            {
                if (!section.ContainsKey(key))
                {
                    issues.Add(InfinstIssue.Error(null, sectionName, key, "MISSING_KEY", $"Key '{key}' is required in section '{sectionName}'."));
                }
            }
        }
    }

    /// <summary>
    /// Runs only when no error exists yet, so every required section and key is present. Missing
    /// optional keys come back as empty strings, null numbers or the getter's default. Each typed
    /// getter may add an error to issues, and Parse checks for that after this returns.
    /// </summary>
    private static InstallPlan CreateInstallPlan(
        IReadOnlyDictionary<string, Dictionary<string, string>> sections,
        List<InfinstIssue> issues)
    {
        // Empty required values raise no error here: 'SchemaVersion=' gives null and then 0
        // through '?? default', and 'RequireTls=' gives false. StrictMode and InstallOnThisMachine
        // default to true; other booleans default to false. UpdateChannel is lowercased, so 'Test'
        // becomes 'test'. PdfReader and Connectivity use GetOrDefault, so a blank Mode becomes
        // 'auto' or 'direct'. Sections is a separate frozen copy from the one Parse returns.
        return new InstallPlan
        {
            File = new InfinstFileInfo
            {
                FileFormat = Get(sections, "File", "FileFormat"),
                SchemaVersion = GetInt(sections, "File", "SchemaVersion", issues) ?? default,
                CreatedAt = GetDateTimeOffset(sections, "File", "CreatedAt", issues),
                GeneratedBy = Get(sections, "File", "GeneratedBy"),
                EnvironmentId = Get(sections, "File", "EnvironmentId")
            },
            Install = new InstallPlanSettings
            {
                SetupLevel = Get(sections, "Install", "SetupLevel"),
                InstallMode = Get(sections, "Install", "InstallMode"),
                ProfileId = Get(sections, "Install", "ProfileId"),
                ApplyMode = Get(sections, "Install", "ApplyMode"),
                UpdateChannel = Get(sections, "Install", "UpdateChannel").ToLowerInvariant(),
                StrictMode = GetBool(sections, "Install", "StrictMode", issues, defaultValue: true)
            },
            Module = new ModuleInstallPlan
            {
                TargetModule = Get(sections, "Module", "TargetModule"),
                RequiredModuleVersion = Get(sections, "Module", "RequiredModuleVersion"),
                RequiredOsVersion = Get(sections, "Module", "RequiredOsVersion"),
                InstallOnThisMachine = GetBool(sections, "Module", "InstallOnThisMachine", issues, defaultValue: true)
            },
            OS = new OsInstallPlan
            {
                OsServerPlacement = Get(sections, "OS", "OsServerPlacement"),
                ServiceMode = Get(sections, "OS", "ServiceMode"),
                Endpoint = Get(sections, "OS", "Endpoint"),
                BindAddress = Get(sections, "OS", "BindAddress"),
                Port = GetInt(sections, "OS", "Port", issues),
                RequirePortAvailabilityCheck = GetBool(sections, "OS", "RequirePortAvailabilityCheck", issues),
                CertificateMode = Get(sections, "OS", "CertificateMode"),
                CertificateThumbprint = Get(sections, "OS", "CertificateThumbprint")
            },
            SQL = new SqlInstallPlan
            {
                SqlMode = Get(sections, "SQL", "SqlMode"),
                DataSource = Get(sections, "SQL", "DataSource"),
                DatabaseName = Get(sections, "SQL", "DatabaseName"),
                ExpressPayloadMode = Get(sections, "SQL", "ExpressPayloadMode"),
                ExpressDownloadSource = Get(sections, "SQL", "ExpressDownloadSource"),
                ExpressDownloadUrl = Get(sections, "SQL", "ExpressDownloadUrl"),
                ExpressPayloadDescription = Get(sections, "SQL", "ExpressPayloadDescription"),
                ExpressPayloadProductName = Get(sections, "SQL", "ExpressPayloadProductName"),
                ExpressPayloadVersion = Get(sections, "SQL", "ExpressPayloadVersion"),
                ExpressPayloadSizeBytes = GetLong(sections, "SQL", "ExpressPayloadSizeBytes", issues),
                ExpressPayloadHashAlgorithm = Get(sections, "SQL", "ExpressPayloadHashAlgorithm"),
                ExpressPayloadHash = Get(sections, "SQL", "ExpressPayloadHash"),
                ExpressPayloadCertificatePublicKey = Get(sections, "SQL", "ExpressPayloadCertificatePublicKey"),
                ExpressPayloadCertificateThumbprint = Get(sections, "SQL", "ExpressPayloadCertificateThumbprint"),
                ExpressCachePolicy = Get(sections, "SQL", "ExpressCachePolicy"),
                ExpressCacheDirectory = Get(sections, "SQL", "ExpressCacheDirectory"),
                ExpressDownloadFailureAction = Get(sections, "SQL", "ExpressDownloadFailureAction"),
                ExpressOfflinePackageMode = Get(sections, "SQL", "ExpressOfflinePackageMode"),
                ExpressOfflinePayloadRelativePath = Get(sections, "SQL", "ExpressOfflinePayloadRelativePath"),
                InstanceName = Get(sections, "SQL", "InstanceName"),
                TcpEnabled = GetBool(sections, "SQL", "TcpEnabled", issues),
                TargetTcpPort = GetInt(sections, "SQL", "TargetTcpPort", issues),
                RequirePortAvailabilityCheck = GetBool(sections, "SQL", "RequirePortAvailabilityCheck", issues),
                FactorySqlCredentialProfile = Get(sections, "SQL", "FactorySqlCredentialProfile"),
                SqlPasswordMode = Get(sections, "SQL", "SqlPasswordMode"),
                RestoreAdminConnectionMode = Get(sections, "SQL", "RestoreAdminConnectionMode"),
                RestoreAdminCredentialProfile = Get(sections, "SQL", "RestoreAdminCredentialProfile")
            },
            PdfReader = new PdfReaderInstallPlan
            {
                Mode = GetOrDefault(sections, "PdfReader", "Mode", "auto"),
                DownloadSource = GetOrDefault(sections, "PdfReader", "DownloadSource", "adobe-enterprise"),
                DownloadUrl = GetOrDefault(sections, "PdfReader", "DownloadUrl", ""),
                InstallerArguments = GetOrDefault(sections, "PdfReader", "InstallerArguments", "/sPB /rs /msi EULA_ACCEPT=YES"),
                Language = GetOrDefault(sections, "PdfReader", "Language", "hu_HU")
            },
            Firewall = new FirewallInstallPlan
            {
                Policy = Get(sections, "Firewall", "Policy"),
                AllowedNetwork = Get(sections, "Firewall", "AllowedNetwork")
            },
            Connectivity = new ConnectivityInstallPlan
            {
                Mode = GetOrDefault(sections, "Connectivity", "Mode", "direct"),
                VpnRequired = GetBool(sections, "Connectivity", "VpnRequired", issues),
                VpnConnectionName = Get(sections, "Connectivity", "VpnConnectionName"),
                ExpectedNetwork = Get(sections, "Connectivity", "ExpectedNetwork"),
                ClientPublicIpDiscoveryRequired = GetBool(sections, "Connectivity", "ClientPublicIpDiscoveryRequired", issues),
                ClientPublicIpRegistrationMode = Get(sections, "Connectivity", "ClientPublicIpRegistrationMode")
            },
            Security = new SecurityInstallPlan
            {
                RequireTls = GetBool(sections, "Security", "RequireTls", issues),
                AllowPublicInternetExposure = GetBool(sections, "Security", "AllowPublicInternetExposure", issues)
            },
            Validation = new ValidationInstallPlan
            {
                RunPostInstallCheck = GetBool(sections, "Validation", "RunPostInstallCheck", issues),
                CreateSupportPackageOnFailure = GetBool(sections, "Validation", "CreateSupportPackageOnFailure", issues)
            },
            Signature = CreateSignatureInfo(sections, issues),
            Sections = FreezeSections(sections)
        };
    }

    /// <summary>
    /// Adds only warnings, so an unsigned or partly signed file still gets a plan. No cryptographic
    /// check happens here. A missing section gives one warning and skips the key checks.
    /// </summary>
    private static void ValidateSignatureShape(
        IReadOnlyDictionary<string, Dictionary<string, string>> sections,
        List<InfinstIssue> issues)
    {
        if (!sections.TryGetValue("Signature", out var signature))
        {
            issues.Add(InfinstIssue.Warning(null, "Signature", null, "SIGNATURE_SECTION_MISSING", "The .infinst file is unsigned; interactive installation should ask for confirmation and silent installation should block it."));
            return;
        }

        // ContainsKey treats 'Algorithm=' as present, so no warning is added; CreateSignatureInfo
        // still reports Incomplete for that empty value.
        if (!signature.ContainsKey("Algorithm"))
        {
            issues.Add(InfinstIssue.Warning(null, "Signature", "Algorithm", "SIGNATURE_ALGORITHM_MISSING", "The .infinst signature section does not specify an algorithm."));
        }

        if (!signature.ContainsKey("SignatureValue"))
        {
            issues.Add(InfinstIssue.Warning(null, "Signature", "SignatureValue", "SIGNATURE_VALUE_MISSING", "The .infinst signature section does not contain the signature value."));
        }
    }

    /// <summary>
    /// Status is Unsigned without the section, Incomplete when Algorithm or SignatureValue is blank
    /// or missing, and Declared otherwise. Declared only means both fields are filled in. An
    /// unparsable SignedAt adds INVALID_DATETIME, which makes Parse drop the plan.
    /// </summary>
    private static InfinstSignatureInfo CreateSignatureInfo(
        IReadOnlyDictionary<string, Dictionary<string, string>> sections,
        List<InfinstIssue> issues)
    {
        if (!sections.TryGetValue("Signature", out _))
        {
            return new InfinstSignatureInfo
            {
                Status = InfinstSignatureStatus.Unsigned
            };
        }

        var algorithm = Get(sections, "Signature", "Algorithm");
        var signatureValue = Get(sections, "Signature", "SignatureValue");
        var status = string.IsNullOrWhiteSpace(algorithm) || string.IsNullOrWhiteSpace(signatureValue)
            ? InfinstSignatureStatus.Incomplete
            : InfinstSignatureStatus.Declared;

        return new InfinstSignatureInfo
        {
            Status = status,
            Algorithm = algorithm,
            SignedAt = GetDateTimeOffset(sections, "Signature", "SignedAt", issues),
            Signer = Get(sections, "Signature", "Signer"),
            Digest = Get(sections, "Signature", "Digest"),
            SignatureValue = signatureValue
        };
    }

    /// <summary>
    /// Both dictionary levels use case-insensitive comparers, so 'os'/'endpoint' finds
    /// 'OS'/'Endpoint'. An absent section or key gives an empty string, so callers can't tell a
    /// missing key from 'Key='.
    /// </summary>
    private static string Get(
        IReadOnlyDictionary<string, Dictionary<string, string>> sections,
        string section,
        string key)
    {
        return sections.TryGetValue(section, out var values) && values.TryGetValue(key, out var value)
            ? value
            : string.Empty;
    }

    /// <summary>
    /// Values were trimmed during the scan, so a whitespace-only value is already empty here and
    /// takes the default just as a missing key does.
    /// </summary>
    private static string GetOrDefault(
        IReadOnlyDictionary<string, Dictionary<string, string>> sections,
        string section,
        string key,
        string defaultValue)
    {
        var value = Get(sections, section, key);
        return string.IsNullOrWhiteSpace(value) ? defaultValue : value;
    }

    /// <summary>
    /// Missing or blank gives null with no issue. Invariant-culture integers such as '+1433' or
    /// '-5' are parsed. Anything else, including '1.5', '1,433' or '3000000000' (beyond int range),
    /// gives null plus INVALID_INTEGER.
    /// </summary>
    private static int? GetInt(
        IReadOnlyDictionary<string, Dictionary<string, string>> sections,
        string section,
        string key,
        List<InfinstIssue> issues)
    {
        var value = Get(sections, section, key);
        if (string.IsNullOrWhiteSpace(value))
        {
            return null;
        }

        if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var parsed))
        {
            return parsed;
        }

        issues.Add(InfinstIssue.Error(null, section, key, "INVALID_INTEGER", $"Key '{key}' in section '{section}' must be an integer."));
        return null;
    }

    /// <summary>
    /// Same rules as GetInt with a 64-bit range and the same INVALID_INTEGER code, so '3000000000'
    /// succeeds here.
    /// </summary>
    private static long? GetLong(
        IReadOnlyDictionary<string, Dictionary<string, string>> sections,
        string section,
        string key,
        List<InfinstIssue> issues)
    {
        var value = Get(sections, section, key);
        if (string.IsNullOrWhiteSpace(value))
        {
            return null;
        }

        if (long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var parsed))
        {
            return parsed;
        }

        issues.Add(InfinstIssue.Error(null, section, key, "INVALID_INTEGER", $"Key '{key}' in section '{section}' must be an integer."));
        return null;
    }

    /// <summary>
    /// 'true' and 'false' in any letter case, plus '1' and '0', are accepted. Other text such as
    /// 'yes' adds INVALID_BOOLEAN and returns the default. A blank or missing value returns the
    /// default with no issue.
    /// </summary>
    private static bool GetBool(
        IReadOnlyDictionary<string, Dictionary<string, string>> sections,
        string section,
        string key,
        List<InfinstIssue> issues,
        bool defaultValue = false)
    {
        var value = Get(sections, section, key);
        if (string.IsNullOrWhiteSpace(value))
        {
            return defaultValue;
        }

        if (bool.TryParse(value, out var parsedBool))
        {
            return parsedBool;
        }

        if (value == "1")
        {
            return true;
        }

        if (value == "0")
        {
            return false;
        }

        issues.Add(InfinstIssue.Error(null, section, key, "INVALID_BOOLEAN", $"Key '{key}' in section '{section}' must be a boolean."));
        return defaultValue;
    }

    /// <summary>
    /// Invalid text adds INVALID_DATETIME and returns null, the same result as a missing value;
    /// only the issue list tells them apart.
    /// </summary>
    private static DateTimeOffset? GetDateTimeOffset(
        IReadOnlyDictionary<string, Dictionary<string, string>> sections,
        string section,
        string key,
        List<InfinstIssue> issues)
    {
        var value = Get(sections, section, key);
        if (string.IsNullOrWhiteSpace(value))
        {
            return null;
        }

        if (DateTimeOffset.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var parsed))
        {
            return parsed;
        }

        issues.Add(InfinstIssue.Error(null, section, key, "INVALID_DATETIME", $"Key '{key}' in section '{section}' must be a valid date/time."));
        return null;
    }

    /// <summary>
    /// Each inner dictionary is copied before it is wrapped, so later changes to the working
    /// dictionaries don't show through. Both levels keep case-insensitive lookup.
    /// </summary>
    private static IReadOnlyDictionary<string, IReadOnlyDictionary<string, string>> FreezeSections(
        IReadOnlyDictionary<string, Dictionary<string, string>> sections)
    {
        var copy = new Dictionary<string, IReadOnlyDictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
        foreach (var (section, values) in sections)
        {
            copy[section] = new ReadOnlyDictionary<string, string>(
                new Dictionary<string, string>(values, StringComparer.OrdinalIgnoreCase));
        }

        return new ReadOnlyDictionary<string, IReadOnlyDictionary<string, string>>(copy);
    }
}
