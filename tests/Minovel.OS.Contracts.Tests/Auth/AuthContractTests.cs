/*
 * Checks how capability, claim and module id values normalise before comparison, the new-password
 * rules, which identity routes count as client routes, and when identity results count as success.
 */
using Minovel.OS.Contracts.Auth;
using Minovel.OS.Contracts.Modules;

namespace Minovel.OS.Contracts.Tests.Auth;

public class AuthContractTests
{
    [Fact]
    public void Capability_claim_and_module_id_compare_after_normalising()
    {
        // Spaces around a capability name are ignored, claim types match regardless of case and
        // spacing, and the module id cast trims.
        Assert.Equal(Capability.EvatUse, new Capability(" EVAT.Use "));
        Assert.Equal(new Claim("role", " Admin "), new Claim(" ROLE ", " Admin "));
        Assert.Equal("Minovel.eVAT", (string)(ModuleId)"  Minovel.eVAT ");
    }

    /// <summary>
    /// A null name becomes empty instead of throwing, and a default Capability reports empty too.
    /// </summary>
    [Theory]
    [InlineData(null)]
    public void Blank_names_normalise_to_empty(string? value)
    {
        Assert.True(new Capability(value!).IsEmpty);
        Assert.Equal(string.Empty, new Claim(value!).Type);
        Assert.Equal(string.Empty, ((ModuleId)value!).Value);
        Assert.True(default(Capability).IsEmpty);
    }

    [Fact]
    public void Password_policy_accepts_a_mixed_password() =>
        Assert.True(OsPasswordPolicy.IsValidNewPassword("Jelszo2024"));

    /// <summary>
    /// A new password needs at least 8 characters with an upper-case letter, a lower-case letter
    /// and a digit. Accented letters such as Á count.
    /// </summary>
    [Theory]
    [InlineData(null, false)]
    [InlineData("Abcdef1", false)]
    [InlineData("Abcdefg1", true)]
    [InlineData("abcdefg1", false)]
    [InlineData("ABCDEFG1", false)]
    [InlineData("Abcdefgh", false)]
    [InlineData("Árvíztű1", true)]
    public void Password_policy_edges(string? password, bool expected) =>
        Assert.Equal(expected, OsPasswordPolicy.IsValidNewPassword(password));

    /// <summary>
    /// Each password is Aa1 plus filler up to the given length: 128 passes, 129 fails.
    /// </summary>
    [Theory]
    [InlineData(128, true)]
    [InlineData(129, false)]
    public void Password_policy_length_limit(int length, bool expected) =>
        Assert.Equal(expected, OsPasswordPolicy.IsValidNewPassword("Aa1" + new string('x', length - 3)));

    /// <summary>
    /// Route matching is case-sensitive, and the set-password route is not a client route.
    /// </summary>
    [Theory]
    [InlineData(OsIdentityRoutes.Login, true)]
    [InlineData(OsIdentityRoutes.SetPassword, false)]
    [InlineData("IDENTITY/LOGIN", false)]
    public void Client_routes_leave_out_the_admin_password_route(string route, bool expected) =>
        Assert.Equal(expected, OsIdentityRoutes.IsClientRoute(route));

    /// <summary>
    /// Only the exact lower-case status counts. A default result, a failure and OK in capitals all
    /// fail.
    /// </summary>
    [Fact]
    public void Identity_results_succeed_only_on_exact_ok()
    {
        Assert.False(new OsIdentityResult().Succeeded);
        Assert.False(OsIdentityResult.Failure("locked").Succeeded);
        Assert.True(new OsIdentityResult { Status = "ok" }.Succeeded);
        Assert.False(new OsSensitiveOperationVerificationResult().Succeeded);
        Assert.False(new OsSensitiveOperationVerificationResult { Status = "OK" }.Succeeded);
        Assert.True(new OsSensitiveOperationVerificationResult { Status = "not-required" }.IsNotRequired);
    }
}
