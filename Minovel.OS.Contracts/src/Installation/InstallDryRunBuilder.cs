/*
 * Builds a dry-run report for an install plan and an optional preflight result, without installing
 * anything. Build first derives an execution plan from the same inputs. It then collects findings
 * in two passes: first the blocking steps of that execution plan, then checks on the plan's own
 * SQL, security, VPN and apply settings. The most severe finding sets the status, and the status
 * drives the indicator, the summary sentence and the two start flags. The result also carries a
 * fixed list of display facts, where known setting codes are translated to Hungarian labels and
 * blank SQL Express settings fall back to built-in defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Minovel.OS.Contracts.Installation;

/// <summary>
/// Has no fields and every helper is static, so one instance can serve any number of Build calls.
/// </summary>
public sealed class InstallDryRunBuilder
{
    public InstallDryRunResult Build(
        InstallPlan plan,
        InstallPreflightResult? preflightResult = null)
    {
        // Only the plan is required; a null preflight result is passed on unchanged to the
        // execution plan builder.
        ArgumentNullException.ThrowIfNull(plan);

        // A new execution plan is built on every call. Its steps feed the findings, the unattended
        // flag and the client export fact, and the same object is returned in the result.
        var executionPlan = new InstallExecutionPlanBuilder().Build(plan, preflightResult);
        var findings = new List<InstallDryRunFinding>();

        // Execution-step findings are added before plan-setting findings, and the list keeps that
        // order in the result.
        AddExecutionFindings(executionPlan, findings);
        AddPlanFindings(plan, executionPlan, findings);

        // The status is derived only after both passes, so a blocker from either pass wins over
        // any warning.
        var status = DetermineStatus(findings);
        // CanStartInstall is false only for Blocked, so a Warning status still lets the install
        // start. CanRunUnattended needs both an unattended-capable execution plan and a Ready
        // status. This means any warning turns it off even when every step could run unattended.
        return new InstallDryRunResult
        {
            TargetModule = plan.Module.TargetModule,
            SetupLevel = plan.Install.SetupLevel,
            SetupLevelDisplayName = InstallSetupLevels.GetDisplayName(plan.Install.SetupLevel),
            InstallMode = plan.Install.InstallMode,
            ProfileId = plan.Install.ProfileId,
            ApplyMode = plan.Install.ApplyMode,
            Status = status,
            Indicator = InstallDryRunIndicators.ForStatus(status),
            CanStartInstall = status != InstallDryRunStatus.Blocked,
            CanRunUnattended = executionPlan.CanRunUnattended && status == InstallDryRunStatus.Ready,
            Summary = CreateSummary(plan, status),
            ExecutionPlan = executionPlan,
            Facts = CreateFacts(plan, executionPlan),
            Findings = findings
        };
    }

    private static void AddExecutionFindings(
        InstallExecutionPlan executionPlan,
        List<InstallDryRunFinding> findings)
    {
        // Only steps of Blocking importance become findings. Each one uses the step's Details as
        // its message and its Id as the related step.
        foreach (var blockingStep in executionPlan.Steps.Where(step => step.Importance == InstallExecutionStepImportance.Blocking))
        {
            findings.Add(InstallDryRunFinding.Blocking(
                "BLOCKING_EXECUTION_STEP",
                blockingStep.Details,
                relatedStepId: blockingStep.Id,
                recommendedSetupLevel: GetRecommendedSetupLevel(blockingStep),
                recommendedAction: GetRecommendedAction(blockingStep)));
        }
    }

    /// <summary>
    /// Only the two preflight port blockers get a recommended level of "basic-auto"; every other
    /// blocking step gets an empty string rather than null.
    /// </summary>
    private static string GetRecommendedSetupLevel(InstallExecutionStep blockingStep)
    {
        return blockingStep.Id is "preflight-blocker-osservice" or "preflight-blocker-sqlserver"
            ? "basic-auto"
            : string.Empty;
    }

    private static string GetRecommendedAction(InstallExecutionStep blockingStep)
    {
        // The two texts advise trying the following ports one at a time, for at most ten attempts,
        // and switching to expert mode if none is free. Any other step id gets an empty action.
        return blockingStep.Id switch
        {
            "preflight-blocker-osservice" => "Próbálja automatikusan a következő OS szolgáltatásportokat egyesével, legfeljebb 10 lépésig; ha nincs szabad port, lépjen Szakértői módra.",
            "preflight-blocker-sqlserver" => "Próbálja automatikusan a következő SQL TCP portokat egyesével, legfeljebb 10 lépésig; ha nincs szabad port vagy meglévő SQL-t kell választani, lépjen Szakértői módra.",
            _ => string.Empty
        };
    }

    private static void AddPlanFindings(
        InstallPlan plan,
        InstallExecutionPlan executionPlan,
        List<InstallDryRunFinding> findings)
    {
        // The mode comparison ignores case, and a whitespace-only DataSource counts as missing.
        // For example, "Remote-Server" with a DataSource of "  " produces this blocking finding.
        if ((plan.SQL.SqlMode.Equals("existing-local", StringComparison.OrdinalIgnoreCase) ||
            plan.SQL.SqlMode.Equals("remote-server", StringComparison.OrdinalIgnoreCase)) &&
            string.IsNullOrWhiteSpace(plan.SQL.DataSource))
        {
            findings.Add(InstallDryRunFinding.Blocking(
                "SQL_DATA_SOURCE_REQUIRED",
                "Meglévő SQL használatához a pontos SQL-végpont megadása kötelező.",
                "configure-sql-connection",
                "advanced",
                "Adja meg a kiszolgálót gép\\példány vagy gép,port formában."));
        }

        // Public exposure only raises a warning; the install can still start, but the message asks
        // for separate approval.
        if (plan.Security.AllowPublicInternetExposure)
        {
            findings.Add(InstallDryRunFinding.Warning(
                "PUBLIC_INTERNET_EXPOSURE",
                "A telepítési terv nyilvános internetes kitettséget enged. Ezt külön jóvá kell hagyni.",
                "configure-firewall",
                "custom",
                "Ellenőrizze Egyedi módban a kitettséget, a tűzfalszabályt és a tanúsítványt."));
        }

        // Raised as a warning, so a non-factory SQL connection never blocks the dry run by itself.
        if (UsesNonFactorySqlConnection(plan))
        {
            findings.Add(InstallDryRunFinding.Warning(
                "EXTERNAL_SQL_ADMIN_RIGHTS_REQUIRED",
                "Idegen vagy nem gyári Infotéka SQL kapcsolat van beállítva. A normál működéshez az OS/eVAT által használt SQL felhasználónak el kell érnie a szükséges adatbázisokat; visszatöltéshez külön restore-admin SQL kapcsolat vagy szerver szintű jogosultság kell.",
                "configure-sql-connection",
                "advanced",
                "Rendszergazdai ellenőrzés: adjon meg külön restore-admin kapcsolatot Szakértői/Egyedi módban, vagy SSMS > Security > Logins > restore-admin login > Server Roles. Visszatöltéshez adható dbcreator, teljes admin esetben sysadmin jogosultság. T-SQL minta: ALTER SERVER ROLE [dbcreator] ADD MEMBER [login]; meglévő adatbázis felülírásához a login legyen db_owner az érintett adatbázison vagy sysadmin."));
        }

        // A missing VPN name is only a warning, so the plan stays startable. FormatVpnConnection
        // uses the same RequiresVpn test, so the fact shown and this warning always agree.
        if (RequiresVpn(plan) &&
            string.IsNullOrWhiteSpace(plan.Connectivity.VpnConnectionName))
        {
            findings.Add(InstallDryRunFinding.Warning(
                "VPN_CONNECTION_SELECTION_REQUIRED",
                "A terv meglévő Windows VPN kapcsolatot igényel, de nincs VPN kapcsolatnév megadva.",
                "select-vpn-connection",
                "advanced",
                "Válassza ki az aktív Windows VPN kapcsolatot, vagy adja meg a Connectivity/VpnConnectionName értékét az .infinst fájlban."));
        }

        // Blocks only when silent apply was requested and the execution plan cannot run
        // unattended. A silent plan that merely has warnings is not blocked here, but its result
        // still reports CanRunUnattended as false.
        if (plan.Install.ApplyMode.Equals("silent", StringComparison.OrdinalIgnoreCase) &&
            !executionPlan.CanRunUnattended)
        {
            findings.Add(InstallDryRunFinding.Blocking(
                "SILENT_INSTALL_REQUIRES_UNATTENDED_PLAN",
                "Csendes telepítés lett kérve, de a terv tartalmaz felügyelet nélkül nem futtatható lépést.",
                null,
                "advanced",
                "Futtassa interaktívan vagy módosítsa a tervet úgy, hogy felügyelet nélkül végrehajtható legyen."));
        }
    }

    /// <summary>
    /// Returns true as soon as any one of four checks fails: mode or instance location, instance
    /// name, password mode, or credential profile. The checks after it are then skipped.
    /// </summary>
    private static bool UsesNonFactorySqlConnection(InstallPlan plan)
    {
        // A plan counts as non-factory only when both checks fail. An "existing-local" plan whose
        // data source ends in "\MINOVEL_SQL" still passes this first test, even though its mode
        // is not a managed one.
        if (!IsFactoryManagedSqlMode(plan.SQL.SqlMode) && !IsFactoryLocalSqlInstance(plan))
        {
            return true;
        }

        // A blank instance name is accepted. Only an explicit, different name counts: "SQLEXPRESS"
        // returns true, while "minovel_sql" passes because the comparison ignores case.
        if (!string.IsNullOrWhiteSpace(plan.SQL.InstanceName) &&
            !plan.SQL.InstanceName.Equals("MINOVEL_SQL", StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }

        // A blank password mode is treated as factory, like the two named modes.
        if (!IsFactorySqlPasswordMode(plan.SQL.SqlPasswordMode))
        {
            return true;
        }

        // A blank credential profile is accepted. Only a profile name other than the documented
        // default, ignoring case, makes the connection non-factory.
        if (!string.IsNullOrWhiteSpace(plan.SQL.FactorySqlCredentialProfile) &&
            !plan.SQL.FactorySqlCredentialProfile.Equals("minovel-documented-default", StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// The suffix match runs on the trimmed data source. "HOST\MINOVEL_SQL" and "
    /// host\minovel_sql " both match, but "HOST,1433" does not.
    /// </summary>
    private static bool IsFactoryLocalSqlInstance(InstallPlan plan)
    {
        // Only the existing-local mode can qualify here, so a remote-server plan whose data source
        // has the same suffix does not.
        return plan.SQL.SqlMode.Equals("existing-local", StringComparison.OrdinalIgnoreCase) &&
            !string.IsNullOrWhiteSpace(plan.SQL.DataSource) &&
            plan.SQL.DataSource.Trim().EndsWith("\\MINOVEL_SQL", StringComparison.OrdinalIgnoreCase);
    }

    private static bool IsFactoryManagedSqlMode(string value)
    {
        // A blank or whitespace mode counts as factory-managed, together with "express-local" and
        // "server-managed" in any letter case.
        return string.IsNullOrWhiteSpace(value) ||
            value.Equals("express-local", StringComparison.OrdinalIgnoreCase) ||
            value.Equals("server-managed", StringComparison.OrdinalIgnoreCase);
    }

    private static bool IsFactorySqlPasswordMode(string value)
    {
        // The matching is the same as for the SQL mode: blank, or one of two names compared
        // without regard to case.
        return string.IsNullOrWhiteSpace(value) ||
            value.Equals("use-factory-profile", StringComparison.OrdinalIgnoreCase) ||
            value.Equals("not-needed-on-client", StringComparison.OrdinalIgnoreCase);
    }

    private static bool RequiresVpn(InstallPlan plan)
    {
        // Any one of the three signals is enough: the explicit flag, the connectivity mode, or the
        // OS server placement set to "vpn-existing".
        return plan.Connectivity.VpnRequired ||
            plan.Connectivity.Mode.Equals("vpn-existing", StringComparison.OrdinalIgnoreCase) ||
            plan.OS.OsServerPlacement.Equals("vpn-existing", StringComparison.OrdinalIgnoreCase);
    }

    private static InstallDryRunStatus DetermineStatus(IReadOnlyList<InstallDryRunFinding> findings)
    {
        // A blocking finding takes precedence over any number of warnings. An empty list yields
        // Ready.
        if (findings.Any(finding => finding.Severity == InstallDryRunFindingSeverity.Blocking))
        {
            return InstallDryRunStatus.Blocked;
        }

        if (findings.Any(finding => finding.Severity == InstallDryRunFindingSeverity.Warning))
        {
            return InstallDryRunStatus.Warning;
        }

        return InstallDryRunStatus.Ready;
    }

    private static string CreateSummary(InstallPlan plan, InstallDryRunStatus status)
    {
        // Each sentence names the target module. The last arm is reached only by status values
        // other than the three named ones.
        return status switch
        {
            InstallDryRunStatus.Ready => $"A telepítési előellenőrzés rendben a(z) '{plan.Module.TargetModule}' modulhoz.",
            InstallDryRunStatus.Warning => $"A telepítési előellenőrzés figyelmeztetést talált a(z) '{plan.Module.TargetModule}' modulhoz.",
            InstallDryRunStatus.Blocked => $"A telepítési előellenőrzés blokkoló hibát talált a(z) '{plan.Module.TargetModule}' modulhoz.",
            _ => $"A telepítési előellenőrzés lefutott a(z) '{plan.Module.TargetModule}' modulhoz."
        };
    }

    private static IReadOnlyList<InstallDryRunFact> CreateFacts(
        InstallPlan plan,
        InstallExecutionPlan executionPlan)
    {
        // The list order is the display order. The setup level uses the same display-name helper
        // as the result's SetupLevelDisplayName, so both show the same text.
        return
        [
            InstallDryRunFact.Create("module", "Modul", plan.Module.TargetModule, InstallDryRunFactCategory.Module),
            InstallDryRunFact.Create("module-on-this-machine", "eVAT ezen a gépen", FormatBool(plan.Module.InstallOnThisMachine), InstallDryRunFactCategory.Module),
            InstallDryRunFact.Create("setup-level", "Beállítási szint", InstallSetupLevels.GetDisplayName(plan.Install.SetupLevel), InstallDryRunFactCategory.Install),
            InstallDryRunFact.Create("install-mode", "Telepítési mód", FormatInstallMode(plan.Install.InstallMode), InstallDryRunFactCategory.Install),
            InstallDryRunFact.Create("apply-mode", "Alkalmazási mód", FormatApplyMode(plan.Install.ApplyMode), InstallDryRunFactCategory.Install),
            InstallDryRunFact.Create("os-placement", "OS elhelyezés", plan.OS.OsServerPlacement, InstallDryRunFactCategory.Os),
            InstallDryRunFact.Create("os-endpoint", "OS végpont", plan.OS.Endpoint, InstallDryRunFactCategory.Os),
            InstallDryRunFact.Create("os-port", "OS port", plan.OS.Port?.ToString() ?? string.Empty, InstallDryRunFactCategory.Os),
            InstallDryRunFact.Create("sql-mode", "SQL mód", plan.SQL.SqlMode, InstallDryRunFactCategory.Sql),
            InstallDryRunFact.Create("sql-express-payload", "SQL Express csomag", FormatSqlPayload(plan), InstallDryRunFactCategory.Sql),
            InstallDryRunFact.Create("sql-express-download", "SQL Express letöltés", FormatSqlDownload(plan), InstallDryRunFactCategory.Sql),
            InstallDryRunFact.Create("sql-express-verification", "SQL Express ellenőrzés", FormatSqlVerification(plan), InstallDryRunFactCategory.Sql),
            InstallDryRunFact.Create("sql-express-cache", "SQL Express gyorsítótár", FormatSqlCache(plan), InstallDryRunFactCategory.Sql),
            InstallDryRunFact.Create("sql-express-download-failure", "SQL Express letöltési hiba kezelése", FormatSqlDownloadFailure(plan), InstallDryRunFactCategory.Sql),
            InstallDryRunFact.Create("sql-express-offline-package", "SQL Express offline csomag", FormatSqlOfflinePackage(plan), InstallDryRunFactCategory.Sql),
            InstallDryRunFact.Create("sql-express-offline-payload", "SQL Express offline fájl", FormatSqlOfflinePayload(plan), InstallDryRunFactCategory.Sql),
            InstallDryRunFact.Create("sql-instance", "SQL példány", plan.SQL.InstanceName, InstallDryRunFactCategory.Sql),
            InstallDryRunFact.Create("sql-tcp-port", "SQL TCP port", plan.SQL.TargetTcpPort?.ToString() ?? string.Empty, InstallDryRunFactCategory.Sql),
            InstallDryRunFact.Create("sql-restore-admin-mode", "SQL restore-admin mód", FormatSqlRestoreAdminMode(plan.SQL.RestoreAdminConnectionMode), InstallDryRunFactCategory.Sql),
            InstallDryRunFact.Create("sql-restore-admin-profile", "SQL restore-admin profil", FormatSqlRestoreAdminProfile(plan.SQL.RestoreAdminCredentialProfile), InstallDryRunFactCategory.Sql),
            InstallDryRunFact.Create("pdf-reader", "PDF olvasó", FormatPdfReader(plan), InstallDryRunFactCategory.Prerequisite),
            InstallDryRunFact.Create("firewall-policy", "Tűzfal házirend", plan.Firewall.Policy, InstallDryRunFactCategory.Firewall),
            InstallDryRunFact.Create("connectivity-mode", "Kapcsolati mód", FormatConnectivityMode(plan.Connectivity.Mode), InstallDryRunFactCategory.Os),
            InstallDryRunFact.Create("vpn-connection", "VPN kapcsolat", FormatVpnConnection(plan), InstallDryRunFactCategory.Os),
            InstallDryRunFact.Create("expected-network", "Elvárt hálózat", plan.Connectivity.ExpectedNetwork, InstallDryRunFactCategory.Os),
            InstallDryRunFact.Create("certificate-mode", "Tanúsítvány mód", plan.OS.CertificateMode, InstallDryRunFactCategory.Security),
            InstallDryRunFact.Create("support-package-on-failure", "Support csomag hiba esetén", FormatBool(plan.Validation.CreateSupportPackageOnFailure), InstallDryRunFactCategory.Support),
            InstallDryRunFact.Create("client-infinst-export", "Kliens .infinst export", FormatBool(executionPlan.Steps.Any(step => step.Id == "generate-client-infinst")), InstallDryRunFactCategory.ClientBootstrap)
        ];
    }

    /// <summary>
    /// Booleans are shown as Hungarian yes or no.
    /// </summary>
    private static string FormatBool(bool value)
    {
        return value ? "igen" : "nem";
    }

    private static string FormatInstallMode(string value)
    {
        // A switch on a string is an exact, case-sensitive match, unlike the OrdinalIgnoreCase
        // checks elsewhere. For example, "Client" is not translated and is shown as is, as is any
        // unknown value.
        return value switch
        {
            "single-machine" => "egygépes",
            "server" => "szerver",
            "client" => "kliens",
            _ => value
        };
    }

    private static string FormatApplyMode(string value)
    {
        return value switch
        {
            "offer" => "felajánlás",
            "apply" => "végrehajtás",
            _ => value
        };
    }

    private static string FormatConnectivityMode(string value)
    {
        return value switch
        {
            "direct" => "közvetlen",
            "vpn-existing" => "meglévő VPN",
            "public-ip-allowlist" => "publikus IP jóváhagyás",
            "public-device-approval" => "gépazonosítós jóváhagyás",
            _ => value
        };
    }

    /// <summary>
    /// If VPN is not required, the fact says it is not needed. Otherwise it shows either a "not
    /// selected" label or the configured connection name.
    /// </summary>
    private static string FormatVpnConnection(InstallPlan plan)
    {
        if (!RequiresVpn(plan))
        {
            return "nem szükséges";
        }

        return string.IsNullOrWhiteSpace(plan.Connectivity.VpnConnectionName)
            ? "nincs kiválasztva"
            : plan.Connectivity.VpnConnectionName;
    }

    private static string FormatSqlRestoreAdminMode(string value)
    {
        return value switch
        {
            "separate-admin-profile" => "külön admin profil",
            "runtime-connection" => "napi működési kapcsolat",
            _ => value
        };
    }

    private static string FormatSqlRestoreAdminProfile(string value)
    {
        return value switch
        {
            "minovel-factory-sa" => "gyári Infotéka sa profil",
            _ => value
        };
    }

    private static string FormatSqlPayload(InstallPlan plan)
    {
        // Each SQL Express formatter returns the "not needed" label unless the mode is
        // "express-local", ignoring case. Their built-in defaults therefore appear only for that
        // mode.
        if (!plan.SQL.SqlMode.Equals("express-local", StringComparison.OrdinalIgnoreCase))
        {
            return "nem szükséges";
        }

        // Mode and source fall back independently, so a plan that sets only the source still shows
        // the default mode.
        var payloadMode = string.IsNullOrWhiteSpace(plan.SQL.ExpressPayloadMode)
            ? "download-on-demand"
            : plan.SQL.ExpressPayloadMode;
        var payloadSource = string.IsNullOrWhiteSpace(plan.SQL.ExpressDownloadSource)
            ? "minovel-support"
            : plan.SQL.ExpressDownloadSource;
        // For example, blank mode and source display as "download-on-demand (minovel-support)".
        return $"{payloadMode} ({payloadSource})";
    }

    private static string FormatSqlDownload(InstallPlan plan)
    {
        if (!plan.SQL.SqlMode.Equals("express-local", StringComparison.OrdinalIgnoreCase))
        {
            return "nem szükséges";
        }

        // A blank URL is replaced by the built-in download location, so the fact is never empty
        // for express-local.
        var url = string.IsNullOrWhiteSpace(plan.SQL.ExpressDownloadUrl)
            ? "https://downloads.example/support/sql/SQLEXPR2022_x64_ENU.exe"
            : plan.SQL.ExpressDownloadUrl;
        // The size is printed as a raw byte count; 123 gives "123 bytes", and null gives the
        // unknown-size label.
        var size = plan.SQL.ExpressPayloadSizeBytes is not null
            ? $"{plan.SQL.ExpressPayloadSizeBytes.Value} bytes"
            : "ismeretlen méret";
        return $"{url} ({size})";
    }

    private static string FormatSqlVerification(InstallPlan plan)
    {
        if (!plan.SQL.SqlMode.Equals("express-local", StringComparison.OrdinalIgnoreCase))
        {
            return "nem szükséges";
        }

        // Algorithm, hash and certificate thumbprint each fall back on their own. A plan that
        // supplies only an algorithm still shows the built-in hash and thumbprint, and the three
        // are joined into one line.
        var algorithm = string.IsNullOrWhiteSpace(plan.SQL.ExpressPayloadHashAlgorithm)
            ? "sha512"
            : plan.SQL.ExpressPayloadHashAlgorithm;
        var hash = string.IsNullOrWhiteSpace(plan.SQL.ExpressPayloadHash)
            ? "8B47CB0D1887F7D404B62AF86344853FEA1D91B6FE66F17389BF5830AB06980ED2039A6D415782D9C792D30DFD0A83FE2F4AE259487E167ABD25AE9AAACC9FF2"
            : plan.SQL.ExpressPayloadHash;
        var certificate = string.IsNullOrWhiteSpace(plan.SQL.ExpressPayloadCertificateThumbprint)
            ? "97221B97098F37A135DCC212E2B41E452BCE51F2"
            : plan.SQL.ExpressPayloadCertificateThumbprint;
        return $"{algorithm}:{hash}; tanúsítvány-ujjlenyomat:{certificate}";
    }

    private static string FormatSqlCache(InstallPlan plan)
    {
        if (!plan.SQL.SqlMode.Equals("express-local", StringComparison.OrdinalIgnoreCase))
        {
            return "nem szükséges";
        }

        // Blank policy and blank directory are replaced separately. The directory default is shown
        // unexpanded, with its environment-variable token left in place.
        var policy = string.IsNullOrWhiteSpace(plan.SQL.ExpressCachePolicy)
            ? "reuse-verified"
            : plan.SQL.ExpressCachePolicy;
        var directory = string.IsNullOrWhiteSpace(plan.SQL.ExpressCacheDirectory)
            ? @"%ProgramData%\Minovel\OS\InstallCache\SqlExpress"
            : plan.SQL.ExpressCacheDirectory;
        return $"{policy}; {directory}";
    }

    private static string FormatSqlDownloadFailure(InstallPlan plan)
    {
        if (!plan.SQL.SqlMode.Equals("express-local", StringComparison.OrdinalIgnoreCase))
        {
            return "nem szükséges";
        }

        // With no action configured, the shown failure handling is "block-install".
        return string.IsNullOrWhiteSpace(plan.SQL.ExpressDownloadFailureAction)
            ? "block-install"
            : plan.SQL.ExpressDownloadFailureAction;
    }

    private static string FormatSqlOfflinePackage(InstallPlan plan)
    {
        if (!plan.SQL.SqlMode.Equals("express-local", StringComparison.OrdinalIgnoreCase))
        {
            return "nem szükséges";
        }

        // A blank offline package mode displays as the default that keeps the payload in the same
        // folder as the bootstrapper.
        return string.IsNullOrWhiteSpace(plan.SQL.ExpressOfflinePackageMode)
            ? "same-bootstrapper-payload-folder"
            : plan.SQL.ExpressOfflinePackageMode;
    }

    private static string FormatSqlOfflinePayload(InstallPlan plan)
    {
        if (!plan.SQL.SqlMode.Equals("express-local", StringComparison.OrdinalIgnoreCase))
        {
            return "nem szükséges";
        }

        // The default offline payload path is relative, not absolute.
        return string.IsNullOrWhiteSpace(plan.SQL.ExpressOfflinePayloadRelativePath)
            ? @"payload\sql\SQLEXPR2022_x64_ENU.exe"
            : plan.SQL.ExpressOfflinePayloadRelativePath;
    }

    private static string FormatPdfReader(InstallPlan plan)
    {
        // Mode, source and language are each translated when known or passed through as is, then
        // joined with "; " and a Hungarian label before each part.
        return $"{FormatPdfReaderMode(plan.PdfReader.Mode)}; forrás: {FormatPdfReaderSource(plan.PdfReader.DownloadSource)}; nyelv: {FormatPdfReaderLanguage(plan.PdfReader.Language)}";
    }

    private static string FormatPdfReaderMode(string value)
    {
        // Only the three listed codes are translated, matched exactly. Any other code, including a
        // different letter case, is shown unchanged.
        return value switch
        {
            "auto" => "automatikus, ha hiányzik",
            "install" => "telepítés kérése",
            "skip" => "kihagyás",
            _ => value
        };
    }

    private static string FormatPdfReaderSource(string value)
    {
        // A single known source code is translated; every other value is shown as given.
        return value switch
        {
            "adobe-enterprise" => "Adobe enterprise forrás",
            _ => value
        };
    }

    private static string FormatPdfReaderLanguage(string value)
    {
        // Only the exact "hu_HU" code becomes a language name; other locale codes pass through
        // unchanged.
        return value switch
        {
            "hu_HU" => "magyar",
            _ => value
        };
    }
}
