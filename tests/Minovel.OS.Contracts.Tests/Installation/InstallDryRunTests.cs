/*
 * Checks how an install plan becomes an ordered execution plan and how preflight findings change
 * its steps. Also checks how the dry run turns plan and preflight findings into a status, an
 * indicator and start flags.
 */
using Minovel.OS.Contracts.Installation;

namespace Minovel.OS.Contracts.Tests.Installation;

public sealed class InstallDryRunTests
{
    [Fact]
    public void ExecutionPlan_SingleMachine_OrdersStepsAndRunsUnattended()
    {
        var plan = new InstallExecutionPlanBuilder().Build(InstallTestData.ParseSingleMachine());

        // Checks and prerequisites come first. SQL Express is sought offline, then in cache, then
        // downloaded, before its install and port setup. The OS service is installed before its
        // certificate and firewall, the module after those, and the support package step comes
        // last.
        Assert.Equal(
            [
                "validate-infinst", "normalize-hungarian-short-date-format", "ensure-pdf-reader", "ensure-dotnet-desktop-runtime",
                "prepare-sql-nvme-4k-sector-emulation", "check-sql-express-offline-payload", "check-sql-express-cache", "download-sql-express",
                "install-sql-express", "configure-sql-tcp-port", "check-sql-port", "check-os-port", "install-os-local",
                "configure-os-certificate", "configure-firewall", "install-module", "run-post-install-check", "create-support-package-on-failure"
            ],
            plan.Steps.Select(step => step.Id));
        Assert.True(plan.CanRunUnattended);
        Assert.False(plan.HasBlockingSteps);
    }

    [Fact]
    public void ExecutionPlan_PreflightFindings_MarkInstalledPartsSatisfiedAndFailuresBlocking()
    {
        // An SQL port held by an installed SQL instance and an available PDF reader both count as
        // passed, while the OS port check fails.
        var preflight = new InstallPreflightResult(
        [
            InstallPreflightCheck.Passed(InstallationPortPurpose.SqlServer, 1433, "PORT_IN_USE_BY_INSTALLED_SQL_INSTANCE", "sql"),
            InstallPreflightCheck.Passed(InstallationPortPurpose.PdfReader, null, "PDF_READER_AVAILABLE", "pdf"),
            InstallPreflightCheck.Failed(InstallationPortPurpose.OsService, 48731, "PORT_IN_USE", "os busy")
        ]);

        var plan = new InstallExecutionPlanBuilder().Build(InstallTestData.ParseSingleMachine(), preflight);

        var steps = plan.Steps.ToDictionary(step => step.Id, step => step.Importance);
        // The installed SQL instance replaces the install step with a satisfied use-existing step.
        Assert.Equal(InstallExecutionStepImportance.Satisfied, steps["use-existing-sql-express"]);
        Assert.Equal(InstallExecutionStepImportance.Satisfied, steps["ensure-pdf-reader"]);
        Assert.False(steps.ContainsKey("install-sql-express"));
        // A failed check appends a blocking step named after its port purpose in lower case, which
        // also stops unattended running.
        Assert.Equal(("preflight-blocker-osservice", InstallExecutionStepImportance.Blocking), (plan.Steps[^1].Id, plan.Steps[^1].Importance));
        Assert.False(plan.CanRunUnattended);
    }

    [Fact]
    public void DryRun_ParsedFileWithTakenOsPort_IsBlockedWithStepFinding()
    {
        var plan = InstallTestData.ParseSingleMachine();
        // The OS port 48731 is handed to the fake checker, and the finding below names that port.
        var preflight = new InstallPlanPreflightValidator(new FakePortChecker(48731)).Validate(plan);

        var dryRun = new InstallDryRunBuilder().Build(plan, preflight);

        Assert.Equal((InstallDryRunStatus.Blocked, InstallDryRunIndicator.RedStop), (dryRun.Status, dryRun.Indicator));
        Assert.False(dryRun.CanStartInstall);
        Assert.False(dryRun.CanRunUnattended);
        var finding = Assert.Single(dryRun.Findings);
        // The blocking step surfaces as the single finding, linked to it and recommending the
        // basic-auto setup level.
        Assert.Equal(("BLOCKING_EXECUTION_STEP", "preflight-blocker-osservice", "basic-auto"), (finding.Code, finding.RelatedStepId, finding.RecommendedSetupLevel));
        Assert.Contains("48731", finding.Message);
        Assert.NotEmpty(finding.RecommendedAction);
        Assert.Equal("48731", dryRun.Facts.Single(fact => fact.Id == "os-port").Value);
        Assert.Equal("Felhasználói (automatikus)", dryRun.SetupLevelDisplayName);
    }

    /// <summary>
    /// The unchanged plan is Ready with no findings. An existing local SQL without a data source
    /// blocks with two codes. A custom SQL password, public exposure or a VPN only warns. Silent
    /// apply with the advanced level blocks.
    /// </summary>
    [Theory]
    [InlineData("", InstallDryRunStatus.Ready, null)]
    [InlineData("SqlMode=existing-local", InstallDryRunStatus.Blocked, "SQL_DATA_SOURCE_REQUIRED,EXTERNAL_SQL_ADMIN_RIGHTS_REQUIRED")]
    [InlineData("SqlPasswordMode=custom", InstallDryRunStatus.Warning, "EXTERNAL_SQL_ADMIN_RIGHTS_REQUIRED")]
    [InlineData("AllowPublicInternetExposure=true", InstallDryRunStatus.Warning, "PUBLIC_INTERNET_EXPOSURE")]
    [InlineData("VpnRequired=true", InstallDryRunStatus.Warning, "VPN_CONNECTION_SELECTION_REQUIRED")]
    [InlineData("ApplyMode=silent;SetupLevel=advanced", InstallDryRunStatus.Blocked, "SILENT_INSTALL_REQUIRES_UNATTENDED_PLAN")]
    public void DryRun_PlanFindings_SetStatus(string change, InstallDryRunStatus status, string? codes)
    {
        var plan = InstallTestData.ParseSingleMachine();
        foreach (var pair in change.Split(';', StringSplitOptions.RemoveEmptyEntries).Select(item => item.Split('=')))
        {
            // Each change is Key=value pairs split on ; then =. The exposure and VPN keys ignore
            // their value and set true, and any other key sets SetupLevel.
            plan = pair[0] switch
            {
                "SqlMode" => plan with { SQL = plan.SQL with { SqlMode = pair[1] } },
                "SqlPasswordMode" => plan with { SQL = plan.SQL with { SqlPasswordMode = pair[1] } },
                "AllowPublicInternetExposure" => plan with { Security = plan.Security with { AllowPublicInternetExposure = true } },
                "VpnRequired" => plan with { Connectivity = plan.Connectivity with { VpnRequired = true } },
                "ApplyMode" => plan with { Install = plan.Install with { ApplyMode = pair[1] } },
                _ => plan with { Install = plan.Install with { SetupLevel = pair[1] } }
            };
        }

        var dryRun = new InstallDryRunBuilder().Build(plan);

        Assert.Equal(status, dryRun.Status);
        Assert.Equal(codes, dryRun.Findings.Count == 0 ? null : string.Join(",", dryRun.Findings.Select(finding => finding.Code)));
        // Only Ready allows unattended running, and anything short of Blocked can start, so a
        // Warning plan can start but not unattended.
        Assert.Equal(status == InstallDryRunStatus.Ready, dryRun.CanRunUnattended);
        Assert.Equal(status != InstallDryRunStatus.Blocked, dryRun.CanStartInstall);
    }
}
