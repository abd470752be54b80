/*
 * Checks SetupSecretRedactor, which replaces secret values in text with <redacted>, counts the
 * replacements, and tells by name whether a key is sensitive.
 */
using Minovel.eVAT.Setup.Launcher;

namespace Minovel.Setup.Tests;

public class SetupSecretRedactorTests
{
    [Fact]
    public void Json_connection_string_and_command_line_secrets_are_masked_and_counted()
    {
        // Three forms: a JSON property, a connection-string key and a --token= switch. The
        // non-secret "user" value and /q are left as they are.
        var text = SetupSecretRedactor.Redact("""{"dbPassword":"p1","user":"u"} Server=s;Pwd=p2; setup.exe --token=t3 /q""", out var count);
        Assert.Equal("""{"dbPassword":"<redacted>","user":"u"} Server=s;Pwd=<redacted>; setup.exe --token=<redacted> /q""", text);
        Assert.Equal(3, count);
    }

    /// <summary>
    /// Covers a value given as a separate argument, an assignment to an all-caps name, User ID in a
    /// connection string, spaces around a JSON colon, and text with nothing to mask.
    /// </summary>
    [Theory]
    [InlineData("setup.exe --password hunter2 -q", "setup.exe --password <redacted> -q")]
    [InlineData("MOBILE_RELAY_REGISTRATION_TOKEN=r1 next", "MOBILE_RELAY_REGISTRATION_TOKEN=<redacted> next")]
    [InlineData("Data Source=.;User ID=sa;Initial Catalog=x", "Data Source=.;User ID=<redacted>;Initial Catalog=x")]
    [InlineData("{\"ApiToken\" : \"abc\"}", "{\"ApiToken\" : \"<redacted>\"}")]
    [InlineData("plain text", "plain text")]
    public void Redact_edge_cases(string input, string expected) => Assert.Equal(expected, SetupSecretRedactor.Redact(input, out _));

    /// <summary>
    /// Pwd, Token, privateKey and ConnectionString are found inside longer names in any letter
    /// case, while UserName matches nothing.
    /// </summary>
    [Theory]
    [InlineData("DbPwdHint", true)]
    [InlineData("MOBILE_RELAY_REGISTRATION_TOKEN", true)]
    [InlineData("privateKeyPath", true)]
    [InlineData("SqlConnectionString", true)]
    [InlineData("UserName", false)]
    public void Sensitive_names_are_found_by_substring_in_any_case(string name, bool sensitive)
        => Assert.Equal(sensitive, SetupSecretRedactor.IsSensitiveName(name));
}
