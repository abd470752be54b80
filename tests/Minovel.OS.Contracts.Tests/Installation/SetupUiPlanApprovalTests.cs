/*
 * Tests the approval record handed from the setup UI to the installer. Create parses the plan
 * bytes and records hashes and lengths of the plan and options bytes, plus paths beside the result
 * file. Validate re-checks the same bytes and returns the parsed plan. Any change in content,
 * folder, role or protected SQL input raises InvalidDataException.
 */
using System.Text;
using Minovel.OS.Contracts.Installation;

namespace Minovel.OS.Contracts.Tests.Installation;

public sealed class SetupUiPlanApprovalTests
{
    private static readonly string ResultPath = Path.Combine(Path.GetTempPath(), "setup-ui", "approval.json");
    /// <summary>
    /// The plan bytes start with a byte-order mark. It must not stop parsing, and the recorded hash
    /// covers the bytes including it.
    /// </summary>
    private static readonly byte[] PlanBytes = Encoding.UTF8.GetBytes("\uFEFF" + InstallTestData.SingleMachineInfinst);
    private static readonly byte[] OptionsBytes = "{\"level\":\"basic-auto\"}"u8.ToArray();

    [Fact]
    public void Create_ThenValidate_ReturnsTheApprovedPlan()
    {
        var approval = SetupUiPlanApproval.Create(ResultPath, PlanBytes, OptionsBytes, null);

        var plan = approval.Validate(ResultPath, PlanBytes, OptionsBytes, null);

        // The approved plan sits beside the result file, and the SQL input path lies under a
        // setup-state folder.
        Assert.Equal(Path.Combine(Path.GetDirectoryName(ResultPath)!, "approved.infinst"), approval.PlanPath);
        Assert.Equal(("single-machine", "single-machine"), (approval.InstallMode, approval.ProfileId));
        Assert.Equal(SetupUiPlanApproval.Hash(PlanBytes), approval.PlanSha256);
        Assert.Equal(48731, plan.OS.Port);
        Assert.EndsWith(Path.Combine("setup-state", "sql-protected-input.bin"), SetupUiPlanApproval.SqlFor(ResultPath));
    }

    [Theory]
    [InlineData("plan-changed")]
    [InlineData("options-not-object")]
    [InlineData("stray-sql-input")]
    [InlineData("other-folder")]
    [InlineData("role-changed")]
    public void Validate_ChangedHandOver_IsRefused(string change)
    {
        var approval = SetupUiPlanApproval.Create(ResultPath, PlanBytes, OptionsBytes, null);
        var plan = PlanBytes;
        var options = OptionsBytes;
        byte[]? sql = null;
        switch (change)
        {
            case "plan-changed": plan = Encoding.UTF8.GetBytes(InstallTestData.SingleMachineInfinst.Replace("48731", "48732")); break;
            // The length and hash are updated to match "[]", so only the rule that options must be
            // a JSON object is left to fail.
            case "options-not-object": options = "[]"u8.ToArray(); approval = approval with { OptionsLength = 2, OptionsSha256 = SetupUiPlanApproval.Hash(options) }; break;
            // SQL input supplied for a local-SQL plan counts as a change and is refused.
            case "stray-sql-input": sql = [1, 2, 3]; break;
            case "other-folder": approval = approval with { PlanPath = Path.Combine(Path.GetTempPath(), "approved.infinst") }; break;
            default: approval = approval with { ProfileId = "server" }; break;
        }

        Assert.Throws<InvalidDataException>(() => approval.Validate(ResultPath, plan, options, sql));
    }

    [Fact]
    public void Create_RemoteSqlPlan_NeedsTheProtectedSqlInput()
    {
        var remote = Encoding.UTF8.GetBytes(InstallTestData.SingleMachineInfinst.Replace("SqlMode=express-local", "SqlMode=remote-server"));
        byte[] sql = [9, 8, 7];

        // A remote-SQL plan needs protected SQL input, and its length is recorded. A relative
        // result path throws ArgumentException, and a plan holding only [File] fails parsing.
        Assert.Throws<InvalidDataException>(() => SetupUiPlanApproval.Create(ResultPath, remote, OptionsBytes, null));
        Assert.Equal(3, SetupUiPlanApproval.Create(ResultPath, remote, OptionsBytes, sql).ProtectedSqlInputLength);
        Assert.Throws<ArgumentException>(() => SetupUiPlanApproval.Create("approval.json", PlanBytes, OptionsBytes, null));
        Assert.Throws<InvalidDataException>(() => SetupUiPlanApproval.Create(ResultPath, "[File]"u8.ToArray(), OptionsBytes, null));
    }
}
