/*
 * Checks the .infinst installer file: parsing it into an install plan with coded issues, signature
 * handling, and writing a plan back to text that parses again.
 */
using Minovel.OS.Contracts.Installation;

namespace Minovel.OS.Contracts.Tests.Installation;

public sealed class InfinstFileTests
{
    /// <summary>
    /// Normalised to \n so the replacements below, which contain \n, find their lines however the
    /// sample text was stored.
    /// </summary>
    private static readonly string Valid = InstallTestData.SingleMachineInfinst.ReplaceLineEndings("\n");

    [Fact]
    public void Parse_ValidUnsignedFile_GivesPlanAndOnlyTheSignatureWarning()
    {
        // Switching back to \r\n checks that the parser accepts Windows line endings.
        var result = new InfinstParser().Parse(Valid.Replace("\n", "\r\n"));

        Assert.True(result.Succeeded);
        Assert.Equal("single-machine", result.Plan!.Install.InstallMode);
        Assert.Equal(48731, result.Plan.OS.Port);
        Assert.Equal(1433, result.Plan.SQL.TargetTcpPort);
        Assert.Equal("auto", result.Plan.PdfReader.Mode);
        Assert.Equal(InfinstSignatureStatus.Unsigned, result.Plan.Signature.Status);
        var warning = Assert.Single(result.Issues);
        Assert.Equal(("SIGNATURE_SECTION_MISSING", InfinstIssueSeverity.Warning), (warning.Code, warning.Severity));
        // Section and key lookups work with lower-case names, although the file writes [Module]
        // and TargetModule.
        Assert.Equal("eVAT", result.Sections["module"]["targetmodule"]);
    }

    /// <summary>
    /// Each row replaces one line of the sample with broken text. Structural errors carry the
    /// 1-based line of the inserted text, and value errors carry no line number.
    /// </summary>
    [Theory]
    [InlineData("[Module]", "[]\n[Module]", "EMPTY_SECTION", 9)]
    [InlineData("[Module]", "[File]\n[Module]", "DUPLICATE_SECTION", 9)]
    [InlineData("TargetModule=eVAT", "TargetModule=eVAT\nnot a pair", "INVALID_LINE", 11)]
    [InlineData("[File]", "Orphan=1\n[File]", "KEY_OUTSIDE_SECTION", 1)]
    [InlineData("TargetModule=eVAT", "TargetModule=eVAT\n=x", "EMPTY_KEY", 11)]
    [InlineData("TargetModule=eVAT", "TargetModule=eVAT\nTargetModule=OS", "DUPLICATE_KEY", 11)]
    [InlineData("TargetModule=eVAT", "TargetModule=eVAT\nAdminPassword=x", "SECRET_KEY_NOT_ALLOWED", 11)]
    [InlineData("[Firewall]\nPolicy=local-only", "", "MISSING_SECTION", null)]
    [InlineData("TargetModule=eVAT", "", "MISSING_KEY", null)]
    [InlineData("ApplyMode=apply", "ApplyMode=apply\nUpdateChannel=beta", "INVALID_UPDATE_CHANNEL", null)]
    [InlineData("Port=48731", "Port=48 731", "INVALID_INTEGER", null)]
    [InlineData("RequireTls=true", "RequireTls=yes", "INVALID_BOOLEAN", null)]
    [InlineData("SchemaVersion=1", "SchemaVersion=1\nCreatedAt=yesterday", "INVALID_DATETIME", null)]
    public void Parse_BrokenFile_ReportsTheErrorAndFails(string line, string replacement, string code, int? lineNumber)
    {
        var result = new InfinstParser().Parse(Valid.Replace(line, replacement));

        Assert.False(result.Succeeded);
        Assert.Null(result.Plan);
        // Filtering to errors leaves room for the unsigned-file warning, which stays in the issue
        // list.
        var issue = Assert.Single(result.Issues, issue => issue.Severity == InfinstIssueSeverity.Error);
        Assert.Equal((code, lineNumber), (issue.Code, issue.LineNumber));
    }

    /// <summary>
    /// A signature section never makes parsing fail. Both keys give Declared with no issue, and a
    /// missing key gives Incomplete with one warning.
    /// </summary>
    [Theory]
    [InlineData("Algorithm=SHA256-RSA\nSignatureValue=AAEC", InfinstSignatureStatus.Declared, null)]
    [InlineData("Algorithm=SHA256-RSA", InfinstSignatureStatus.Incomplete, "SIGNATURE_VALUE_MISSING")]
    [InlineData("SignatureValue=AAEC", InfinstSignatureStatus.Incomplete, "SIGNATURE_ALGORITHM_MISSING")]
    public void Parse_SignatureSection_SetsStatusWithoutBlocking(string lines, InfinstSignatureStatus status, string? warning)
    {
        var result = new InfinstParser().Parse(Valid + "\n[Signature]\n" + lines);

        Assert.True(result.Succeeded);
        Assert.Equal(status, result.Plan!.Signature.Status);
        Assert.Equal(warning, result.Issues.SingleOrDefault()?.Code);
    }

    [Fact]
    public void Write_ParsedPlan_ReadsBackToTheSamePlan()
    {
        // Adds a creation time with a +01:00 offset, a full signature, an unknown [Zeta] section
        // and a [Mobile] section.
        var plan = InstallTestData.ParseSingleMachine(Valid.Replace("SchemaVersion=1", "SchemaVersion=1\nCreatedAt=2026-12-18T10:00:00+01:00") + "\n[Signature]\nAlgorithm=SHA256-RSA\nSignatureValue=AAEC\n[Zeta]\nA=1\n[Mobile]\nB=2");

        var text = new InfinstTextWriter().Write(plan);
        var reread = new InfinstParser().Parse(text);

        Assert.True(reread.Succeeded);
        Assert.Empty(reread.Issues);
        // DateTimeOffset equality compares instants, so 10:00+01:00 equals 09:00 UTC here.
        Assert.Equal(new DateTimeOffset(2026, 12, 18, 9, 0, 0, TimeSpan.Zero), reread.Plan!.File.CreatedAt);
        Assert.Equal(plan.OS, reread.Plan.OS);
        Assert.Equal(plan.SQL, reread.Plan.SQL);
        Assert.Equal(InfinstSignatureStatus.Declared, reread.Plan.Signature.Status);
        // Unknown sections are written after [Signature], and [Mobile] is left out of the text.
        Assert.True(text.IndexOf("[Signature]", StringComparison.Ordinal) < text.IndexOf("[Zeta]", StringComparison.Ordinal));
        Assert.DoesNotContain("[Mobile]", text);
    }

    [Fact]
    public void Write_UnsignedPlan_WritesNoSignatureSection()
    {
        // A LAN server plan from default options is unsigned. The writer emits no signature
        // section, and rereading gives only the missing-signature warning.
        var plan = new ModuleInstallerPlanFactory().CreateLanServer(new ModuleInstallerPlanOptions());

        var text = new InfinstTextWriter().Write(plan);

        Assert.DoesNotContain("[Signature]", text);
        Assert.Contains("SqlPasswordMode=use-factory-profile", text);
        Assert.Equal("SIGNATURE_SECTION_MISSING", Assert.Single(new InfinstParser().Parse(text).Issues).Code);
    }

    /// <summary>
    /// ApiToken, pwd, SigningPrivateKey and AdminPassword are refused. TokenLifetime,
    /// SqlPasswordMode and CertificatePublicKey, which share words with them, are written.
    /// </summary>
    [Theory]
    [InlineData("ApiToken", true)]
    [InlineData("pwd", true)]
    [InlineData("SigningPrivateKey", true)]
    [InlineData("AdminPassword", true)]
    [InlineData("SqlPasswordMode", false)]
    [InlineData("TokenLifetime", false)]
    [InlineData("CertificatePublicKey", false)]
    public void Write_SecretLookingKey_IsRefused(string key, bool refused)
    {
        var plan = new InstallPlan
        {
            Sections = new Dictionary<string, IReadOnlyDictionary<string, string>>
            {
                ["Extra"] = new Dictionary<string, string> { [key] = "x" }
            }
        };

        var error = Record.Exception(() => new InfinstTextWriter().Write(plan));

        // Together the two checks require exactly an InvalidOperationException when refused and no
        // exception otherwise.
        Assert.Equal(refused, error is InvalidOperationException);
        Assert.Equal(refused, error is not null);
    }
}
