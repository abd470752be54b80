/*
 * Checks the install plan factory profiles, the client bootstrap file derived from a server plan,
 * and the conversion of a single-machine plan into a server plan. Most plans are also written and
 * reparsed to confirm they survive the file format.
 */
using Minovel.OS.Contracts.Installation;

namespace Minovel.OS.Contracts.Tests.Installation;

public sealed class InstallPlanFactoryTests
{
    /// <summary>
    /// Shared options with a public-looking host, a non-default port and a VPN name, so each test
    /// shows which profile uses which option.
    /// </summary>
    private static readonly ModuleInstallerPlanOptions Options = new()
    {
        ServerHostName = "os.example.hu",
        OsPort = 50000,
        VpnConnectionName = "Iroda VPN"
    };

    [Fact]
    public void CreateBasicAutoSingleMachine_WizardDefaults_GivesLocalOnlyPlanThatWritesAndParses()
    {
        // The custom setup level passed in becomes basic-auto, and the host name is ignored: the
        // single-machine plan binds to and points at localhost on port 50000.
        var plan = new ModuleInstallerPlanFactory().CreateBasicAutoSingleMachine(Options with { SetupLevel = "custom" });

        // Writing and reparsing checks the plan survives the file format, not just the factory.
        var reread = InstallTestData.ParseSingleMachine(new InfinstTextWriter().Write(plan));

        Assert.Equal("basic-auto", reread.Install.SetupLevel);
        Assert.Equal(("localhost", "https://localhost:50000", 50000), (reread.OS.BindAddress, reread.OS.Endpoint, reread.OS.Port));
        Assert.Equal("local-only", reread.Firewall.Policy);
        Assert.Equal(("auto", "adobe-enterprise", "hu_HU"), (reread.PdfReader.Mode, reread.PdfReader.DownloadSource, reread.PdfReader.Language));
        Assert.Equal(1433, reread.SQL.TargetTcpPort);
    }

    [Theory]
    [InlineData("lan", "server", "lan-server", "lan-server", "direct", true)]
    [InlineData("lan-os-only", "lan-server-os-only", "lan-server", "lan-server", "direct", false)]
    [InlineData("fixed-domain", "fixed-domain-server", "fixed-domain", "public-device-approval", "public-device-approval", true)]
    [InlineData("vpn", "vpn-existing-server", "vpn-existing", "public-device-approval", "vpn-existing", true)]
    public void CreateServerProfiles_SetPlacementFirewallAndConnectivity(
        string profile, string profileId, string placement, string firewall, string connectivity, bool moduleHere)
    {
        var factory = new ModuleInstallerPlanFactory();
        var plan = profile switch
        {
            "lan" => factory.CreateLanServer(Options),
            "lan-os-only" => factory.CreateLanServerOsOnly(Options),
            "fixed-domain" => factory.CreateFixedDomainServer(Options),
            _ => factory.CreateExistingVpnServer(Options)
        };

        Assert.Equal(("server", profileId, placement), (plan.Install.InstallMode, plan.Install.ProfileId, plan.OS.OsServerPlacement));
        Assert.Equal((firewall, connectivity), (plan.Firewall.Policy, plan.Connectivity.Mode));
        Assert.Equal(moduleHere, plan.Module.InstallOnThisMachine);
        Assert.Equal(("0.0.0.0", "https://os.example.hu:50000"), (plan.OS.BindAddress, plan.OS.Endpoint));
        Assert.True(new InfinstParser().Parse(new InfinstTextWriter().Write(plan)).Succeeded);
    }

    [Fact]
    public void ClientBootstrap_CreateText_FromServerPlanGivesPinnedClientFile()
    {
        var serverPlan = new ModuleInstallerPlanFactory().CreateFixedDomainServer(Options);

        // The client file pins the given thumbprint and copies the endpoint, server placement and
        // connectivity mode from the server plan.
        var text = new ClientBootstrapInfinstFactory().CreateText(serverPlan, new ClientBootstrapInfinstOptions
        {
            CertificateThumbprint = "AB12CD",
            OsServerId = "srv-1"
        });
        var result = new InfinstParser().Parse(text);

        Assert.True(result.Succeeded);
        var client = result.Plan!;
        // The client runs as an agent, skips the port availability check, leaves SQL to the server
        // and uses the client-only firewall policy.
        Assert.Equal(("client", "client-agent", false), (client.Install.InstallMode, client.OS.ServiceMode, client.OS.RequirePortAvailabilityCheck));
        Assert.Equal(("https://os.example.hu:50000", "pinned-thumbprint", "AB12CD"), (client.OS.Endpoint, client.OS.CertificateMode, client.OS.CertificateThumbprint));
        Assert.Equal(("fixed-domain", "client-only", "server-managed"), (client.OS.OsServerPlacement, client.Firewall.Policy, client.SQL.SqlMode));
        Assert.Equal(("public-device-approval", "first-connect-admin-approval"), (client.Connectivity.Mode, client.Connectivity.ClientPublicIpRegistrationMode));
        // The display name is the host taken from the server endpoint, and the profile id records
        // which server profile produced the file.
        Assert.Equal("os.example.hu", result.Sections["ClientBootstrap"]["OsServerDisplayName"]);
        Assert.Equal("fixed-domain-server", result.Sections["ClientBootstrap"]["GeneratedFromProfile"]);
    }

    /// <summary>
    /// VPN mode keeps the VPN name and network. The allowlist mode matches regardless of case,
    /// keeps the network and defaults registration to manual-server-approval. Device approval drops
    /// both and uses first-connect-admin-approval. An explicit registration such as per-device is
    /// kept. An unknown mode becomes direct with nothing carried over.
    /// </summary>
    [Theory]
    [InlineData("vpn-existing", "", "vpn-existing", "Iroda VPN", "10.1.0.0/24", "none")]
    [InlineData("PUBLIC-IP-ALLOWLIST", "", "public-ip-allowlist", "", "10.1.0.0/24", "manual-server-approval")]
    [InlineData("public-device-approval", "", "public-device-approval", "", "", "first-connect-admin-approval")]
    [InlineData("public-ip-allowlist", "per-device", "public-ip-allowlist", "", "10.1.0.0/24", "per-device")]
    [InlineData("unknown", "", "direct", "", "", "none")]
    public void ClientBootstrap_CreatePlan_MapsServerConnectivity(
        string serverMode, string registration, string mode, string vpnName, string network, string clientRegistration)
    {
        // The endpoint is not a valid URI, so the display name comes out empty. The plan has no
        // placement, which becomes lan-server.
        var serverPlan = new InstallPlan
        {
            OS = new OsInstallPlan { Endpoint = "not a uri" },
            Connectivity = new ConnectivityInstallPlan
            {
                Mode = serverMode,
                VpnConnectionName = "Iroda VPN",
                ExpectedNetwork = "10.1.0.0/24",
                ClientPublicIpRegistrationMode = registration
            }
        };

        var client = new ClientBootstrapInfinstFactory().CreatePlan(serverPlan, new ClientBootstrapInfinstOptions());

        Assert.Equal((mode, vpnName, network), (client.Connectivity.Mode, client.Connectivity.VpnConnectionName, client.Connectivity.ExpectedNetwork));
        Assert.Equal(clientRegistration, client.Connectivity.ClientPublicIpRegistrationMode);
        Assert.Equal(("lan-server", "", "MinovelInstall", 1), (client.OS.OsServerPlacement, client.Sections["ClientBootstrap"]["OsServerDisplayName"], client.File.FileFormat, client.File.SchemaVersion));
    }

    [Fact]
    public void Conversion_CreateServerPlan_TurnsSingleMachineIntoServer()
    {
        var single = InstallTestData.ParseSingleMachine();

        // Only the host name is given; the port 48731 comes from the single-machine plan.
        var server = new SingleMachineToServerConversionPlanFactory().CreateServerPlan(single, new SingleMachineToServerConversionOptions
        {
            ServerHostName = "srv01"
        });

        Assert.Equal(("server", "server", "https://srv01:48731", 48731), (server.Install.InstallMode, server.OS.ServiceMode, server.OS.Endpoint, server.OS.Port));
        Assert.Equal(("lan-server", "private-profile"), (server.Firewall.Policy, server.Firewall.AllowedNetwork));
        // Record equality shows the SQL settings carry over unchanged, and the source plan still
        // says single-machine afterwards.
        Assert.Equal(single.SQL, server.SQL);
        Assert.Equal("single-machine", server.Sections["Conversion"]["SourceInstallMode"]);
        Assert.Equal("single-machine", single.Install.InstallMode);
        Assert.True(new InfinstParser().Parse(new InfinstTextWriter().Write(server)).Succeeded);
        // Converting a plan that is already a server plan throws.
        Assert.Throws<InvalidOperationException>(() => new SingleMachineToServerConversionPlanFactory().CreateServerPlan(server, new SingleMachineToServerConversionOptions()));
    }
}
