/*
 * Tests the module install health check: parsing command-line arguments into a request, folding
 * item statuses into one result, and writing that result as text and as JSON. Each bad input
 * yields exactly one issue and leaves the request at its defaults. The overall status is the worst
 * status among the items, ignoring NotUsed, and both writers render the same result object.
 */
using System.Text.Json;
using Minovel.OS.Contracts.Installation;

namespace Minovel.OS.Contracts.Tests.Installation;

public sealed class ModuleInstallHealthCheckTests
{
    [Fact]
    public void Parse_FullCommandLine_FillsTheRequest()
    {
        // The verb comes first and "-M" is accepted as the module option. "--output json" sets
        // OutputJson, and the bare "--support-on-failure" flag turns on the support package. The
        // request is compared by value.
        var result = new ModuleInstallHealthCheckCommandLineParser().Parse(
            ["test-install", "-M", "OS", "--infinst", @"C:\setup\client.infinst", "--output", "json", "--support-on-failure"]);

        Assert.True(result.Succeeded);
        Assert.Equal(new ModuleInstallHealthCheckRequest
        {
            ModuleId = "OS",
            InfinstPath = @"C:\setup\client.infinst",
            OutputJson = true,
            CreateSupportPackageOnFailure = true
        }, result.Request);
    }

    [Theory]
    [InlineData("--bogus", "Unknown argument '--bogus'.")]
    [InlineData("--infinst", "Option '--infinst' requires a value.")]
    [InlineData("-m|--json", "Option '-m' requires a value.")]
    [InlineData("--output|xml", "The --output value must be 'text' or 'json'.")]
    [InlineData("--module| ", "The module id cannot be empty.")]
    public void Parse_BadArguments_AreReported(string args, string issue)
    {
        var result = new ModuleInstallHealthCheckCommandLineParser().Parse(args.Split('|'));

        Assert.False(result.Succeeded);
        Assert.Equal(issue, Assert.Single(result.Issues));
        Assert.False(result.Request.OutputJson);
    }

    [Fact]
    public void Result_WithFailedItem_IsWrittenAsStopInTextAndByNameInJson()
    {
        var result = ModuleInstallHealthCheckResult.Create("eVAT",
        [
            ModuleInstallHealthCheckItem.Passed(ModuleInstallHealthCheckArea.OsService, "OS_RUNNING", "fut"),
            ModuleInstallHealthCheckItem.Warning(ModuleInstallHealthCheckArea.Certificate, "CERT_SOON", "lejár"),
            ModuleInstallHealthCheckItem.Failed(ModuleInstallHealthCheckArea.SqlInstance, "SQL_DOWN", "nem elérhető")
        ], @"C:\Support\pkg.zip");

        // Text labels map Passed to OK, Warning to WARNING and Failed to STOP, in the form "-
        // [label] Area Code - Message". JSON writes enum names as strings under a fixed schema id.
        var text = new ModuleInstallHealthCheckTextWriter().Write(result);
        using var json = JsonDocument.Parse(new ModuleInstallHealthCheckJsonWriter().Write(result));

        Assert.Equal((ModuleInstallHealthStatus.Failed, false), (result.OverallStatus, result.Succeeded));
        Assert.Contains("OverallStatus: Failed", text);
        Assert.Contains(@"SupportPackagePath: C:\Support\pkg.zip", text);
        Assert.Contains("- [OK] OsService OS_RUNNING - fut", text);
        Assert.Contains("- [WARNING] Certificate CERT_SOON - lejár", text);
        Assert.Contains("- [STOP] SqlInstance SQL_DOWN - nem elérhető", text);
        var root = json.RootElement;
        Assert.Equal("minovel-module-install-health-v1", root.GetProperty("Schema").GetString());
        Assert.Equal("Failed", root.GetProperty("OverallStatus").GetString());
        Assert.False(root.GetProperty("Succeeded").GetBoolean());
        Assert.Equal("SqlInstance", root.GetProperty("Items")[2].GetProperty("Area").GetString());
    }

    [Theory]
    [InlineData("", ModuleInstallHealthStatus.NotUsed, true)]
    [InlineData("NotUsed,NotUsed", ModuleInstallHealthStatus.NotUsed, true)]
    [InlineData("NotUsed,Passed", ModuleInstallHealthStatus.Passed, true)]
    [InlineData("Passed,Warning,NotUsed", ModuleInstallHealthStatus.Warning, false)]
    [InlineData("Warning,Failed", ModuleInstallHealthStatus.Failed, false)]
    public void Result_OverallStatus_FollowsTheWorstUsedItem(string statuses, ModuleInstallHealthStatus overall, bool succeeded)
    {
        var items = statuses.Split(',', StringSplitOptions.RemoveEmptyEntries)
            .Select(status => new ModuleInstallHealthCheckItem
            {
                Area = ModuleInstallHealthCheckArea.Module,
                Status = Enum.Parse<ModuleInstallHealthStatus>(status),
                Code = "C",
                Message = "m"
            })
            .ToArray();

        var result = ModuleInstallHealthCheckResult.Create("eVAT", items);

        Assert.Equal((overall, succeeded), (result.OverallStatus, result.Succeeded));
        Assert.Equal(items.Length == 0, new ModuleInstallHealthCheckTextWriter().Write(result).Contains("- [NOT_USED] No health check items were produced."));
    }
}
