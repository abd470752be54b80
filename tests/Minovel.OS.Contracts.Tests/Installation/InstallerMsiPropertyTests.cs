/*
 * Tests that the MSI property builder turns a parsed plan into named properties and an msiexec
 * command line. Ports, modes and the firewall policy come from the plan. Derived values include
 * the SQL data source and the neighbouring browser and compatibility ports. The public endpoint
 * and firewall values are normalized rather than copied as written.
 */
using Minovel.OS.Contracts.Installation;

namespace Minovel.OS.Contracts.Tests.Installation;

public sealed class InstallerMsiPropertyTests
{
    [Fact]
    public void BuildOsMsiProperties_SingleMachinePlan_GivesPortsModesAndQuotedCommandLine()
    {
        var properties = new InstallerMsiPropertyBuilder().BuildOsMsiProperties(InstallTestData.ParseSingleMachine());

        var values = properties.AsDictionary();
        Assert.Equal(("48731", "localhost", "https://localhost:48731"), (values["OS_SERVICE_PORT"], values["OS_BIND_ADDRESS"], values["OS_PUBLIC_ENDPOINT"]));
        Assert.Equal(("1433", "1434", "1435"), (values["SQL_TCP_PORT"], values["SQL_BROWSER_UDP_PORT"], values["SQL_COMPAT_TCP_PORT"]));
        Assert.Equal(("1", "1", "single-machine"), (values["INSTALL_SQL_EXPRESS"], values["INSTALL_OS_SERVICEHOST"], values["OS_DEPLOYMENT_PROFILE"]));
        Assert.Equal(("local-only", "127.0.0.1,1433", "MinovelOS"), (values["OS_FIREWALL_POLICY"], values["SQL_DATA_SOURCE"], values["OS_DB_NAME"]));
        var commandLine = properties.ToCommandLineArguments();
        // Properties appear in the builder's order. Values without spaces stay bare, while a value
        // with spaces, such as the installer arguments, is wrapped in quotes.
        Assert.StartsWith("OS_SERVICE_PORT=48731 OS_BIND_ADDRESS=localhost OS_PUBLIC_ENDPOINT=https://localhost:48731 ", commandLine);
        Assert.Contains(@" MINOVEL_SHARED_DATA_ROOT=C:\Infotéka\Adatmentés ", commandLine);
        Assert.Contains(" ADOBE_READER_INSTALL_ARGUMENTS=\"/sPB /rs /msi EULA_ACCEPT=YES\" ", commandLine);
    }

    [Fact]
    public void ToCommandLineArguments_QuotesTheWayMsiexecReads()
    {
        var set = new InstallerMsiPropertySet
        {
            Properties = [new("DIR", @"C:\Program Files\Infotéka\"), new("NOTE", "say \"hi\" now"), new("TAG", "a\"b")]
        };

        // Quotes surround any value with spaces or quotes, and each inner quote is doubled: a"b
        // becomes "a""b". A trailing backslash before the closing quote is written unchanged.
        Assert.Equal(@"DIR=""C:\Program Files\Infotéka\"" NOTE=""say """"hi"""" now"" TAG=""a""""b""", set.ToCommandLineArguments());
    }

    [Theory]
    [InlineData("single-machine", "https://localhost:48731", "https://localhost:48731")]
    [InlineData("single-machine", "https://os.example.hu:9000/api?x=1", "https://os.example.hu:48731")]
    [InlineData("server", "https://localhost:48731", "")]
    [InlineData("server", "https://127.0.0.1:48731", "")]
    [InlineData("server", "https://[::1]:48731", "")]
    [InlineData("client", "https://os.example.hu:48731", "")]
    public void BuildOsMsiProperties_PublicEndpoint_DropsLoopbackForClientServer(string installMode, string endpoint, string expected)
    {
        var plan = InstallTestData.ParseSingleMachine();
        plan = plan with
        {
            Install = plan.Install with { InstallMode = installMode, ProfileId = installMode },
            OS = plan.OS with { Endpoint = endpoint }
        };

        var values = new InstallerMsiPropertyBuilder().BuildOsMsiProperties(plan).AsDictionary();

        Assert.Equal(expected, values["OS_PUBLIC_ENDPOINT"]);
    }

    /// <summary>
    /// An explicit server policy keeps its address list only when the list is valid. A blank policy
    /// becomes "none" and "Everyone" becomes "local-subnet". Remote addresses stay empty except for
    /// a valid explicit list.
    /// </summary>
    [Theory]
    [InlineData("server-explicit", "10.0.0.0/24", "server-explicit", "10.0.0.0/24")]
    [InlineData("server-explicit", "any host", "server-explicit", "")]
    [InlineData("", "10.0.0.0/24", "none", "")]
    [InlineData("Everyone", "", "local-subnet", "")]
    [InlineData("client-only", "", "client-only", "")]
    public void BuildOsMsiProperties_FirewallPolicy(string policy, string network, string expectedPolicy, string expectedAddresses)
    {
        var plan = InstallTestData.ParseSingleMachine();

        var values = new InstallerMsiPropertyBuilder()
            .BuildOsMsiProperties(plan with { Firewall = new FirewallInstallPlan { Policy = policy, AllowedNetwork = network } })
            .AsDictionary();

        Assert.Equal((expectedPolicy, expectedAddresses), (values["OS_FIREWALL_POLICY"], values["OS_FIREWALL_REMOTE_ADDRESSES"]));
    }
}
