/*
 * Turns an InstallPlan, and optionally a preflight result, into an InstallExecutionPlan with an
 * ordered list of steps. Build calls the Add* helpers in a fixed order, each appending to one
 * shared list, so Steps runs in this order: configuration check, prerequisites, SQL, OS, module,
 * validation, server export, then preflight blockers. Passed preflight checks swap some steps for
 * Satisfied variants or drop installation steps that are not needed, and failed checks add
 * Blocking steps. Without a preflight result, every conditional step stays Required. The
 * unattended flag is computed last, from the plan settings and the finished list.
 */
using System.Linq;

namespace Minovel.OS.Contracts.Installation;

public sealed class InstallExecutionPlanBuilder
{
    /// <summary>
    /// Throws ArgumentNullException for a null plan. A null preflightResult is allowed: then no
    /// check counts as passed and no blocker step is added. CanRunUnattended receives the list only
    /// after every helper has run, so the blocker steps appended last still count against
    /// unattended execution.
    /// </summary>
    public InstallExecutionPlan Build(InstallPlan plan, InstallPreflightResult? preflightResult = null)
    {
        ArgumentNullException.ThrowIfNull(plan);

        var steps = new List<InstallExecutionStep>();
        AddInfinstValidation(steps);
        AddPrerequisiteSteps(plan, preflightResult, steps);
        AddSqlSteps(plan, preflightResult, steps);
        AddOsSteps(plan, preflightResult, steps);
        AddModuleSteps(plan, steps);
        AddValidationSteps(plan, steps);
        AddServerExportSteps(plan, steps);
        // Failed preflight checks are appended after all other steps, so they always sit at the
        // end of Steps whatever their category.
        AddPreflightFindings(preflightResult, steps);

        return new InstallExecutionPlan
        {
            TargetModule = plan.Module.TargetModule,
            SetupLevel = plan.Install.SetupLevel,
            InstallMode = plan.Install.InstallMode,
            ProfileId = plan.Install.ProfileId,
            ApplyMode = plan.Install.ApplyMode,
            CanRunUnattended = CanRunUnattended(plan, steps),
            Steps = steps
        };
    }

    /// <summary>
    /// Added unconditionally as the first step, as Required with the Preflight category.
    /// </summary>
    private static void AddInfinstValidation(List<InstallExecutionStep> steps)
    {
        steps.Add(InstallExecutionStep.Required(
            "validate-infinst",
            ".infinst paraméterek ellenőrzése",
            InstallExecutionOwner.Configurator,
            InstallExecutionCategory.Preflight,
            "Séma, kötelező szakaszok, kiválasztott mód és tiltott titkos kulcsok ellenőrzése."));
    }

    /// <summary>
    /// Always adds the date-format step, then one 'ensure-pdf-reader' and one
    /// 'ensure-dotnet-desktop-runtime' step. Each of those two keeps the same id in every branch,
    /// whether it comes out Optional, Satisfied or Required.
    /// </summary>
    private static void AddPrerequisiteSteps(InstallPlan plan, InstallPreflightResult? preflightResult, List<InstallExecutionStep> steps)
    {
        var pdfReaderMode = ResolvePdfReaderMode(plan);
        steps.Add(InstallExecutionStep.Required(
            "normalize-hungarian-short-date-format",
            "Magyar rövid dátumformátum javítása",
            InstallExecutionOwner.Configurator,
            InstallExecutionCategory.Prerequisite,
            "Eltávolítja a pont utáni szóközöket a Windows rövid dátumformátumából."));

        // ResolvePdfReaderMode already trims and lower-cases, so a plan value of ' Skip ' also
        // matches here. An empty or whitespace mode resolves to 'auto' and takes the else branch.
        if (pdfReaderMode.Equals("skip", StringComparison.OrdinalIgnoreCase))
        {
            steps.Add(InstallExecutionStep.Optional(
                "ensure-pdf-reader",
                "Adobe Acrobat Reader kihagyása",
                InstallExecutionOwner.UserOrAdministrator,
                InstallExecutionCategory.Prerequisite,
                "A PDF olvasó telepítése kimarad."));
        }
        else
        {
            // Satisfied only if a PdfReader-purpose check passed with code PDF_READER_AVAILABLE.
            // Otherwise the step is Required, and its owner moves from the Configurator to the
            // Bootstrapper.
            steps.Add(HasPassedPreflightCode(preflightResult, InstallationPortPurpose.PdfReader, "PDF_READER_AVAILABLE")
                ? InstallExecutionStep.Satisfied(
                    "ensure-pdf-reader",
                    "Adobe Acrobat Reader telepítve",
                    InstallExecutionOwner.Configurator,
                    InstallExecutionCategory.Prerequisite,
                    "PDF olvasó már telepítve van.")
                : InstallExecutionStep.Required(
                    "ensure-pdf-reader",
                    "Adobe Acrobat Reader ellenőrzése és telepítése",
                    InstallExecutionOwner.Bootstrapper,
                    InstallExecutionCategory.Prerequisite,
                    "Hiány esetén magyar Reader telepítés indul az Adobe jóváhagyott forrásából."));
        }

        // Same pattern for the desktop runtime, keyed on DOTNET_DESKTOP_RUNTIME_AVAILABLE. Unlike
        // the PDF reader, there is no skip mode, so this step is always either Satisfied or
        // Required.
        steps.Add(HasPassedPreflightCode(preflightResult, InstallationPortPurpose.DotNetDesktopRuntime, "DOTNET_DESKTOP_RUNTIME_AVAILABLE")
            ? InstallExecutionStep.Satisfied(
                "ensure-dotnet-desktop-runtime",
                ".NET 8 Desktop Runtime telepítve",
                InstallExecutionOwner.Configurator,
                InstallExecutionCategory.Prerequisite,
                ".NET 8 Desktop Runtime x64 már telepítve van, ezért futtatókörnyezet telepítése nem szükséges.")
            : InstallExecutionStep.Required(
                "ensure-dotnet-desktop-runtime",
                ".NET 8 Desktop Runtime ellenőrzése és telepítése",
                InstallExecutionOwner.Bootstrapper,
                InstallExecutionCategory.Prerequisite,
                "A Burn telepítő ellenőrzi a .NET 8 Desktop Runtime x64 meglétét, és ha hiányzik, letölti és telepíti a Microsoft futtatókörnyezetet."));
    }

    /// <summary>
    /// Only 'express-local' produces installation steps. 'server-managed' adds nothing in the first
    /// block, and any other mode gets a single configure-sql-connection step. The two port blocks
    /// below also apply only to express-local.
    /// </summary>
    private static void AddSqlSteps(InstallPlan plan, InstallPreflightResult? preflightResult, List<InstallExecutionStep> steps)
    {
        // Computed once up front. It is false for every mode other than express-local, so it only
        // affects the express-local branches.
        var existingFactorySqlInstance = IsFactorySqlInstanceAlreadyInstalled(plan, preflightResult);
        if (plan.SQL.SqlMode.Equals("express-local", StringComparison.OrdinalIgnoreCase))
        {
            // A found instance replaces the whole preparation, download and install chain with a
            // single Satisfied step.
            if (existingFactorySqlInstance)
            {
                steps.Add(InstallExecutionStep.Satisfied(
                    "use-existing-sql-express",
                    "Meglévő SQL Server 2022 Express példány használata",
                    InstallExecutionOwner.Configurator,
                    InstallExecutionCategory.Sql,
                    $"Az előellenőrzés megtalálta a gyári SQL példányt ('{plan.SQL.InstanceName}'), ezért SQL Server telepítés nem szükséges."));
            }
            else
            {
                // First step of the express-local install chain, placed ahead of the download and
                // install steps.
                steps.Add(InstallExecutionStep.Required(
                    "prepare-sql-nvme-4k-sector-emulation",
                    "SQL Server NVMe 4K szektorméret előkészítése",
                    InstallExecutionOwner.Configurator,
                    InstallExecutionCategory.Sql,
                    "SQL Server Express telepítés előtt a telepítő ellenőrzi a Windows stornvme ForcedPhysicalSectorSizeInBytes registry értékét. Ha módosítani kell, a SQL telepítés előtt Windows újraindítás szükséges."));

                // The payload mode defaults to 'download-on-demand' when unset, so a plan without
                // ExpressPayloadMode gets three steps in order: offline payload check, cache
                // check, download. Any other non-empty value goes straight to install-sql-express.
                if (ResolveSqlExpressPayloadMode(plan).Equals("download-on-demand", StringComparison.OrdinalIgnoreCase))
                {
                    steps.Add(InstallExecutionStep.Required(
                        "check-sql-express-offline-payload",
                        "Offline SQL Server 2022 Express csomag ellenőrzése",
                        InstallExecutionOwner.Configurator,
                        InstallExecutionCategory.Sql,
                        $"Ha a telepítő mellett megtalálható, ellenőrzi az offline SQL csomagot: '{ResolveSqlExpressOfflinePayloadRelativePath(plan)}'."));
                    steps.Add(InstallExecutionStep.Required(
                        "check-sql-express-cache",
                        "SQL Server 2022 Express gyorsítótár ellenőrzése",
                        InstallExecutionOwner.Configurator,
                        InstallExecutionCategory.Sql,
                        $"Ellenőrzi, hogy újrahasználható-e a korábban letöltött SQL Server 2022 Express telepítő innen: '{ResolveSqlExpressCacheDirectory(plan)}'."));
                    steps.Add(InstallExecutionStep.Required(
                        "download-sql-express",
                        "SQL Server 2022 Express letöltése",
                        InstallExecutionOwner.Bootstrapper,
                        InstallExecutionCategory.Sql,
                        $"A Burn telepítő csak akkor tölti le a SQL Server 2022 Express csomagot innen: '{ResolveSqlExpressDownloadUrl(plan)}', ha az előellenőrzés szerint valóban szükséges. Letöltési vagy ellenőrzési hiba esetén a telepítés megáll."));
                }

                // Added in every express-local case without an existing instance, whatever the
                // payload mode.
                steps.Add(InstallExecutionStep.Required(
                    "install-sql-express",
                    "SQL Server 2022 Express telepítése",
                    InstallExecutionOwner.Bootstrapper,
                    InstallExecutionCategory.Sql,
                    $"A Burn telepítő telepíti vagy újrahasználja a helyi, OS által kezelt SQL Express példányt: '{plan.SQL.InstanceName}'."));
            }
        }
        else if (!plan.SQL.SqlMode.Equals("server-managed", StringComparison.OrdinalIgnoreCase))
        {
            // Reached for any mode other than express-local and server-managed. The mode text is
            // echoed into the description exactly as given in the plan.
            steps.Add(InstallExecutionStep.Required(
                "configure-sql-connection",
                "SQL kapcsolat beállítása",
                InstallExecutionOwner.Configurator,
                InstallExecutionCategory.Sql,
                $"SQL mód: '{plan.SQL.SqlMode}'."));
        }

        // All four conditions must hold: express-local, TCP enabled, a target port set, and no
        // existing instance. For example, TcpEnabled with TargetTcpPort null adds nothing here.
        if (plan.SQL.SqlMode.Equals("express-local", StringComparison.OrdinalIgnoreCase) &&
            plan.SQL.TcpEnabled &&
            plan.SQL.TargetTcpPort is not null &&
            !existingFactorySqlInstance)
        {
            steps.Add(InstallExecutionStep.Required(
                "configure-sql-tcp-port",
                "SQL TCP port beállítása",
                InstallExecutionOwner.Configurator,
                InstallExecutionCategory.Sql,
                $"Sikeres SQL telepítés után a Configure eszköz beállítja a SQL TCP portot: {plan.SQL.TargetTcpPort}."));
        }

        // Unlike the TCP step, this needs neither TcpEnabled nor a port value; a null port shows
        // as placeholder text in the description. An existing factory instance makes the step
        // Satisfied under the same id and the Preflight category.
        if (plan.SQL.SqlMode.Equals("express-local", StringComparison.OrdinalIgnoreCase) &&
            plan.SQL.RequirePortAvailabilityCheck)
        {
            steps.Add(existingFactorySqlInstance
                ? InstallExecutionStep.Satisfied(
                    "check-sql-port",
                    "SQL port a telepített SQL példányhoz tartozik",
                    InstallExecutionOwner.Configurator,
                    InstallExecutionCategory.Preflight,
                    $"A SQL TCP port ({plan.SQL.TargetTcpPort?.ToString() ?? "<hiányzik>"}) már a beállított gyári SQL példány használatában van.")
                : InstallExecutionStep.Required(
                    "check-sql-port",
                    "SQL port szabadságának ellenőrzése",
                    InstallExecutionOwner.Configurator,
                    InstallExecutionCategory.Preflight,
                    $"A telepítő módosítás előtt ellenőrzi a SQL TCP portot: {plan.SQL.TargetTcpPort?.ToString() ?? "<hiányzik>"}."));
        }
    }

    /// <summary>
    /// One flag drives the port check and the single-machine and server install steps. It is true
    /// only when an OsService-purpose check passed with code PORT_IN_USE_BY_INSTALLED_OS_SERVICE.
    /// </summary>
    private static void AddOsSteps(InstallPlan plan, InstallPreflightResult? preflightResult, List<InstallExecutionStep> steps)
    {
        var existingOsService = IsOsServiceAlreadyInstalled(preflightResult);
        // The step needs user input only when no connection name is set; whitespace counts as
        // unset. Such a step makes CanRunUnattended return false.
        if (RequiresVpn(plan))
        {
            steps.Add(InstallExecutionStep.Required(
                "select-vpn-connection",
                "Windows VPN kapcsolat kiválasztása",
                InstallExecutionOwner.Configurator,
                InstallExecutionCategory.Preflight,
                string.IsNullOrWhiteSpace(plan.Connectivity.VpnConnectionName)
                    ? "A terv meglévő Windows VPN kapcsolatot igényel; a telepítőnek ki kell választania vagy be kell olvasnia a kapcsolat nevét."
                    : $"A telepítő a megadott Windows VPN kapcsolaton ellenőrzi az OS szerver elérését: '{plan.Connectivity.VpnConnectionName}'.",
                requiresUserInput: string.IsNullOrWhiteSpace(plan.Connectivity.VpnConnectionName)));
        }

        // The flag only controls whether the step appears. A null port is shown as placeholder
        // text rather than skipping the step.
        if (plan.OS.RequirePortAvailabilityCheck)
        {
            steps.Add(existingOsService
                ? InstallExecutionStep.Satisfied(
                    "check-os-port",
                    "OS port a telepített OS szolgáltatáshoz tartozik",
                    InstallExecutionOwner.Configurator,
                    InstallExecutionCategory.Preflight,
                    $"Az OS szolgáltatásport ({plan.OS.Port?.ToString() ?? "<hiányzik>"}) már a telepített Infotéka OS szolgáltatás használatában van.")
                : InstallExecutionStep.Required(
                    "check-os-port",
                    "OS port szabadságának ellenőrzése",
                    InstallExecutionOwner.Configurator,
                    InstallExecutionCategory.Preflight,
                    $"A telepítő módosítás előtt ellenőrzi az OS szolgáltatásportot: {plan.OS.Port?.ToString() ?? "<hiányzik>"}."));
        }

        // InstallMode is trimmed and lower-cased first, so ' Server' matches "server".
        // Unrecognized or empty modes fall to the default case, which echoes the raw mode and the
        // OS placement.
        switch (Normalize(plan.Install.InstallMode))
        {
            case "single-machine":
                // In single-machine and server modes, an existing service swaps the Msi-owned
                // install step for a Satisfied step with a different id: use-existing-os-* instead
                // of install-os-*.
                steps.Add(existingOsService
                    ? InstallExecutionStep.Satisfied(
                        "use-existing-os-local",
                        "Meglévő helyi OS szolgáltatás használata",
                        InstallExecutionOwner.Configurator,
                        InstallExecutionCategory.Os,
                        "Az előellenőrzés megtalálta ezen a gépen a telepített Infotéka OS szolgáltatást, ezért OS szolgáltatás telepítése nem szükséges.")
                    : InstallExecutionStep.Required(
                        "install-os-local",
                        "Teljes helyi OS csomag telepítése",
                        InstallExecutionOwner.Msi,
                        InstallExecutionCategory.Os,
                        "A ServiceHost, a Desktop Agent és az OS helyi kezelőfelület ugyanarra a gépre kerül, mint az eVAT munkakörnyezet."));
                break;
            case "server":
                steps.Add(existingOsService
                    ? InstallExecutionStep.Satisfied(
                        "use-existing-os-server",
                        "Meglévő OS szerver szolgáltatás használata",
                        InstallExecutionOwner.Configurator,
                        InstallExecutionCategory.Os,
                        "Az előellenőrzés megtalálta a telepített Infotéka OS szolgáltatást a beállított szerverporton, ezért OS szolgáltatás telepítése nem szükséges.")
                    : InstallExecutionStep.Required(
                        "install-os-server",
                        "Teljes OS szervercsomag telepítése",
                        InstallExecutionOwner.Msi,
                        InstallExecutionCategory.Os,
                        "A ServiceHost, a Desktop Agent és az OS helyi kezelőfelület szerver módban kerül telepítésre. Ez nem csak háttérszolgáltatás-telepítés."));
                break;
            // Client mode ignores the preflight result and always adds the endpoint configuration
            // step.
            case "client":
                steps.Add(InstallExecutionStep.Required(
                    "configure-os-client",
                    "OS kliens végpont beállítása",
                    InstallExecutionOwner.Configurator,
                    InstallExecutionCategory.Os,
                    $"Kliens agent végpont beállítása: '{plan.OS.Endpoint}'."));
                break;
            default:
                steps.Add(InstallExecutionStep.Required(
                    "configure-os-placement",
                    "OS elhelyezés beállítása",
                    InstallExecutionOwner.Configurator,
                    InstallExecutionCategory.Os,
                    $"Telepítési mód: '{plan.Install.InstallMode}', OS elhelyezés: '{plan.OS.OsServerPlacement}'."));
                break;
        }

        // Added whenever TLS is required, whatever the install mode.
        if (plan.Security.RequireTls)
        {
            steps.Add(InstallExecutionStep.Required(
                "configure-os-certificate",
                "OS tanúsítvány beállítása",
                InstallExecutionOwner.Configurator,
                InstallExecutionCategory.Security,
                $"Tanúsítvány mód: '{plan.OS.CertificateMode}'."));
        }

        // Any policy other than 'none' or 'client-only', compared case-insensitively, adds the
        // step. An empty policy string also adds it.
        if (!plan.Firewall.Policy.Equals("none", StringComparison.OrdinalIgnoreCase) &&
            !plan.Firewall.Policy.Equals("client-only", StringComparison.OrdinalIgnoreCase))
        {
            steps.Add(InstallExecutionStep.Required(
                "configure-firewall",
                "Windows tűzfalszabály beállítása",
                InstallExecutionOwner.Msi,
                InstallExecutionCategory.Firewall,
                $"Tűzfalszabály alkalmazása az OS szolgáltatáshoz. Házirend: '{plan.Firewall.Policy}'."));
        }
    }

    /// <summary>
    /// When the module is not installed on this machine, a Satisfied step takes the place of the
    /// install step and the method returns early, so install-module is never added in that case.
    /// </summary>
    private static void AddModuleSteps(InstallPlan plan, List<InstallExecutionStep> steps)
    {
        if (!plan.Module.InstallOnThisMachine)
        {
            steps.Add(InstallExecutionStep.Satisfied(
                "skip-module-on-this-machine",
                $"{plan.Module.TargetModule} munkakörnyezet kihagyása ezen a gépen",
                InstallExecutionOwner.Configurator,
                InstallExecutionCategory.Module,
                $"Ez a gép teljes OS szerverként működik, de ezen a gépen nem készül {plan.Module.TargetModule} munkakörnyezet. A kliensek telepítését a szerverről exportált .infinst segíti."));
            return;
        }

        steps.Add(InstallExecutionStep.Required(
            "install-module",
            $"{plan.Module.TargetModule} modul telepítése",
            InstallExecutionOwner.Msi,
            InstallExecutionCategory.Module,
            $"A(z) '{plan.Module.TargetModule}' modul telepítése és regisztrálása az OS alá."));
    }

    private static void AddValidationSteps(InstallPlan plan, List<InstallExecutionStep> steps)
    {
        // The description depends on InstallOnThisMachine; without a local module it names the
        // server, SQL and client bootstrap checks instead of the module.
        if (plan.Validation.RunPostInstallCheck)
        {
            steps.Add(InstallExecutionStep.Required(
                "run-post-install-check",
                "Telepítés utáni ellenőrzés futtatása",
                InstallExecutionOwner.Configurator,
                InstallExecutionCategory.Validation,
                plan.Module.InstallOnThisMachine
                    ? $"A(z) '{plan.Module.TargetModule}' modul, az OS és a SQL kapcsolat közös ellenőrzése."
                    : "Az OS szerver, a SQL kapcsolat és a kliens bootstrap előkészítés ellenőrzése."));
        }

        // Added as an Optional step, independent of the post-install check flag.
        if (plan.Validation.CreateSupportPackageOnFailure)
        {
            steps.Add(InstallExecutionStep.Optional(
                "create-support-package-on-failure",
                "Support csomag készítése hiba esetén",
                InstallExecutionOwner.Configurator,
                InstallExecutionCategory.Support,
                "Telepítési vagy ellenőrzési hiba esetén helyi support csomag készül."));
        }
    }

    /// <summary>
    /// Only the server install mode adds these two Optional client bootstrap steps. The mode is
    /// normalized first, so case and surrounding spaces do not matter.
    /// </summary>
    private static void AddServerExportSteps(InstallPlan plan, List<InstallExecutionStep> steps)
    {
        if (!Normalize(plan.Install.InstallMode).Equals("server", StringComparison.OrdinalIgnoreCase))
        {
            return;
        }

        steps.Add(InstallExecutionStep.Optional(
            "generate-client-infinst",
            "Kliens .infinst fájl készítése",
            InstallExecutionOwner.Configurator,
            InstallExecutionCategory.ClientBootstrap,
            "Kliens indító .infinst fájl készítése a szerver telepítési paramétereiből."));
        steps.Add(InstallExecutionStep.Optional(
            "open-client-infinst-folder",
            "Kliens .infinst mappa megnyitása",
            InstallExecutionOwner.Configurator,
            InstallExecutionCategory.ClientBootstrap,
            "A mappa megnyitása, hogy a kliens .infinst fájl a kliens telepítő mellé másolható legyen."));
    }

    /// <summary>
    /// Each failed check becomes a Blocking step owned by the user or administrator and carries the
    /// check's own message. Checks in any other non-passed status are ignored.
    /// </summary>
    private static void AddPreflightFindings(InstallPreflightResult? preflightResult, List<InstallExecutionStep> steps)
    {
        if (preflightResult is null)
        {
            return;
        }

        foreach (var check in preflightResult.Checks.Where(check => check.Status == InstallPreflightCheckStatus.Failed))
        {
            // The id is the lower-cased purpose, so purpose SqlServer gives
            // 'preflight-blocker-sqlserver'. Several failed checks with the same purpose produce
            // steps with the same id.
            steps.Add(InstallExecutionStep.Blocking(
                $"preflight-blocker-{check.Purpose.ToString().ToLowerInvariant()}",
                "Előellenőrzési blokkoló hiba javítása",
                InstallExecutionOwner.UserOrAdministrator,
                InstallExecutionCategory.Preflight,
                check.Message));
        }
    }

    /// <summary>
    /// True only in express-local mode with a passed SqlServer-purpose check whose code is
    /// PORT_IN_USE_BY_INSTALLED_SQL_INSTANCE.
    /// </summary>
    private static bool IsFactorySqlInstanceAlreadyInstalled(InstallPlan plan, InstallPreflightResult? preflightResult)
    {
        return plan.SQL.SqlMode.Equals("express-local", StringComparison.OrdinalIgnoreCase) &&
               HasPassedPreflightCode(preflightResult, InstallationPortPurpose.SqlServer, "PORT_IN_USE_BY_INSTALLED_SQL_INSTANCE");
    }

    private static bool IsOsServiceAlreadyInstalled(InstallPreflightResult? preflightResult)
    {
        return HasPassedPreflightCode(preflightResult, InstallationPortPurpose.OsService, "PORT_IN_USE_BY_INSTALLED_OS_SERVICE");
    }

    /// <summary>
    /// Any one of three signals is enough: the VpnRequired flag, connectivity mode 'vpn-existing',
    /// or OS placement 'vpn-existing'.
    /// </summary>
    private static bool RequiresVpn(InstallPlan plan)
    {
        return plan.Connectivity.VpnRequired ||
               plan.Connectivity.Mode.Equals("vpn-existing", StringComparison.OrdinalIgnoreCase) ||
               plan.OS.OsServerPlacement.Equals("vpn-existing", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Returns false without a preflight result. Otherwise it needs a check that matches purpose,
    /// Passed status and code, with the code compared case-insensitively. A Failed check carrying
    /// the right code does not count.
    /// </summary>
    private static bool HasPassedPreflightCode(InstallPreflightResult? preflightResult, InstallationPortPurpose purpose, string code)
    {
        if (preflightResult is null)
        {
            return false;
        }

        return preflightResult.Checks.Any(check =>
            check.Purpose == purpose &&
            check.Status == InstallPreflightCheckStatus.Passed &&
            check.Code.Equals(code, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Every condition must hold: setup level 'basic-auto', apply mode 'apply' or 'silent', no
    /// public internet exposure, and no step that needs input or is Blocking. For example, a
    /// basic-auto silent plan that requires a VPN but has no connection name fails, because
    /// select-vpn-connection needs input.
    /// </summary>
    private static bool CanRunUnattended(InstallPlan plan, IReadOnlyList<InstallExecutionStep> steps)
    {
        if (!plan.Install.SetupLevel.Equals("basic-auto", StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }

        if (!plan.Install.ApplyMode.Equals("apply", StringComparison.OrdinalIgnoreCase) &&
            !plan.Install.ApplyMode.Equals("silent", StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }

        if (plan.Security.AllowPublicInternetExposure)
        {
            return false;
        }

        return steps.All(step => !step.RequiresUserInput && step.Importance != InstallExecutionStepImportance.Blocking);
    }

    /// <summary>
    /// Uses invariant-culture lower-casing, so mode comparisons do not depend on the machine's
    /// locale.
    /// </summary>
    private static string Normalize(string value)
    {
        return value.Trim().ToLowerInvariant();
    }

    /// <summary>
    /// Each Resolve* helper returns the plan value as given when it has non-whitespace text, and a
    /// built-in default otherwise. Only ResolvePdfReaderMode also trims and lower-cases.
    /// </summary>
    private static string ResolveSqlExpressPayloadMode(InstallPlan plan)
    {
        return !string.IsNullOrWhiteSpace(plan.SQL.ExpressPayloadMode)
            ? plan.SQL.ExpressPayloadMode
            : "download-on-demand";
    }

    private static string ResolveSqlExpressDownloadSource(InstallPlan plan)
    {
        return !string.IsNullOrWhiteSpace(plan.SQL.ExpressDownloadSource)
            ? plan.SQL.ExpressDownloadSource
            : "minovel-support";
    }

    private static string ResolveSqlExpressDownloadUrl(InstallPlan plan)
    {
        return !string.IsNullOrWhiteSpace(plan.SQL.ExpressDownloadUrl)
            ? plan.SQL.ExpressDownloadUrl
            : "https://downloads.example/support/sql/SQLEXPR2022_x64_ENU.exe";
    }

    /// <summary>
    /// Normalizes the value so the 'skip' comparison in AddPrerequisiteSteps sees trimmed
    /// lower-case text. Empty or whitespace resolves to 'auto'.
    /// </summary>
    private static string ResolvePdfReaderMode(InstallPlan plan)
    {
        return !string.IsNullOrWhiteSpace(plan.PdfReader.Mode)
            ? plan.PdfReader.Mode.Trim().ToLowerInvariant()
            : "auto";
    }

    private static string ResolveSqlExpressPayloadHashAlgorithm(InstallPlan plan)
    {
        return !string.IsNullOrWhiteSpace(plan.SQL.ExpressPayloadHashAlgorithm)
            ? plan.SQL.ExpressPayloadHashAlgorithm
            : "sha512";
    }

    /// <summary>
    /// The result only fills the check-sql-express-cache description. Environment variables in the
    /// default are not expanded here.
    /// </summary>
    private static string ResolveSqlExpressCacheDirectory(InstallPlan plan)
    {
        return !string.IsNullOrWhiteSpace(plan.SQL.ExpressCacheDirectory)
            ? plan.SQL.ExpressCacheDirectory
            : "%ProgramData%\\Minovel\\OS\\InstallCache\\SqlExpress";
    }

    /// <summary>
    /// Used only in the check-sql-express-offline-payload description. The path stays relative and
    /// unresolved here.
    /// </summary>
    private static string ResolveSqlExpressOfflinePayloadRelativePath(InstallPlan plan)
    {
        return !string.IsNullOrWhiteSpace(plan.SQL.ExpressOfflinePayloadRelativePath)
            ? plan.SQL.ExpressOfflinePayloadRelativePath
            : "payload\\sql\\SQLEXPR2022_x64_ENU.exe";
    }
}
