/*
 * Checks the access contract helpers. OsAccessFunctionKey composes, parses and normalizes
 * SOURCE/function keys. The file also covers function descriptions, package display names, the
 * flags IsAllowed, Succeeded and CanCommit, profile display names, and how OsUserSaveDiagnostics
 * normalizes save references.
 */
using Minovel.OS.Contracts.Users;

namespace Minovel.OS.Contracts.Tests.Users;

public class AccessContractTests
{
    [Fact]
    public void Function_key_round_trips_and_is_described()
    {
        // Compose trims both parts and uppercases only the source, so " evat " and " data.read "
        // give "EVAT/data.read".
        var key = OsAccessFunctionKey.Compose(" evat ", " data.read ");

        Assert.Equal("EVAT/data.read", key);
        Assert.True(OsAccessFunctionKey.TryParse(key, out var source, out var function));
        Assert.Equal(("EVAT", "data.read"), (source, function));
        Assert.StartsWith("Céges eVAT-adatok", new OsAccessFunction("evat", "data.read", "Olvasás").Description);
        Assert.Equal("Frissítés", OsOperatorAccessPackages.DisplayName(OsOperatorAccessPackages.Updates));
    }

    /// <summary>
    /// TryParse needs exactly one slash with a non-blank part on each side. On failure both out
    /// values are empty strings, not null.
    /// </summary>
    [Theory]
    [InlineData("")]
    [InlineData("/x")]
    [InlineData("x/")]
    [InlineData(" /x")]
    [InlineData("a/b/c")]
    public void Malformed_keys_do_not_parse(string value)
    {
        Assert.False(OsAccessFunctionKey.TryParse(value, out var source, out var function));
        Assert.Equal((string.Empty, string.Empty), (source, function));
    }

    /// <summary>
    /// Normalize gives a bare function, or one with an empty or blank source, the EVAT source. It
    /// uppercases a given source, and with several slashes it keeps only the last segment under
    /// EVAT.
    /// </summary>
    [Theory]
    [InlineData("data.read", "EVAT/data.read")]
    [InlineData("os/OS_SETTINGS", "OS/OS_SETTINGS")]
    [InlineData("/data.read", "EVAT/data.read")]
    [InlineData(" /data.read", "EVAT/data.read")]
    [InlineData("a/b/data.read", "EVAT/data.read")]
    public void Normalized_keys_parse_back(string value, string expected)
    {
        var key = OsAccessFunctionKey.Normalize(value);

        Assert.Equal(expected, key);
        Assert.True(OsAccessFunctionKey.TryParse(key, out _, out _));
    }

    /// <summary>
    /// " os " still matches the OS descriptions. "Data.Read" does not get the text that "data.read"
    /// gets, since the function is matched exactly.
    /// </summary>
    [Theory]
    [InlineData("EVAT", "Data.Read", "A funkcióhoz tartozó menük")]
    [InlineData(" os ", "OS_SUPPORT", "Teljes naplók")]
    public void Description_matches_source_loosely_and_function_exactly(string source, string function, string start) =>
        Assert.StartsWith(start, OsAccessFunctionDescriptions.Describe(source, function));

    [Fact]
    public void Unknown_package_code_is_its_own_display_name() =>
        Assert.Equal("os_settings", OsOperatorAccessPackages.DisplayName("os_settings"));

    [Fact]
    public void Access_results_read_as_callers_expect()
    {
        // Of the reasons shown, only Allowed gives IsAllowed. A default admin result and a Failure
        // result do not succeed, while Status "ok" does.
        Assert.True(new OsAccessDecision(OsAccessReason.Allowed).IsAllowed);
        Assert.False(new OsAccessDecision(OsAccessReason.ModuleNotAssigned).IsAllowed);
        Assert.False(new OsAccessAdminResult().Succeeded);
        Assert.False(OsAccessAdminResult.Failure("conflict", "Módosult").Succeeded);
        Assert.True(new OsAccessAdminResult { Status = "ok" }.Succeeded);
    }

    /// <summary>
    /// CanCommit needs at least one impact and no problems.
    /// </summary>
    [Theory]
    [InlineData(1, 0, true)]
    [InlineData(0, 0, false)]
    [InlineData(1, 1, false)]
    public void Preview_commits_only_changes_without_problems(int changes, int problems, bool expected)
    {
        var preview = new OsAccessPreview(
            Enumerable.Repeat(new OsAccessImpact("Cég", "nincs", "van"), changes).ToArray(),
            Enumerable.Repeat("Hiba", problems).ToArray());

        Assert.Equal(expected, preview.CanCommit);
    }

    /// <summary>
    /// The suffix is added only when a profile is both a factory profile and modified.
    /// </summary>
    [Theory]
    [InlineData(true, true, "Könyvelő (módosított)")]
    [InlineData(false, true, "Könyvelő")]
    [InlineData(true, false, "Könyvelő")]
    public void Profile_display_name_marks_modified_factory_profiles(bool factory, bool modified, string expected) =>
        Assert.Equal(expected, new OsAccessProfile { Name = "Könyvelő", IsFactory = factory, IsModified = modified }.DisplayName);

    /// <summary>
    /// Only plain 32-digit and hyphenated GUIDs are accepted, and they are returned as lower-case
    /// 32-digit text. The braced form, Guid.Empty, text that is not a GUID, and null all give null.
    /// </summary>
    [Theory]
    [InlineData("0F8FAD5BD9CB469FA16570867728950E", "0f9ea6a6c3133e594c286efe3b064325")]
    [InlineData("0f8fad5b-d9cb-469f-a165-70867728950e", "0f9ea6a6c3133e594c286efe3b064325")]
    [InlineData("{0f8fad5b-d9cb-469f-a165-70867728950e}", null)]
    [InlineData("00000000000000000000000000000000", null)]
    [InlineData("nem-guid", null)]
    [InlineData(null, null)]
    public void Save_reference_is_a_compact_non_empty_guid(string? value, string? expected) =>
        Assert.Equal(expected, OsUserSaveDiagnostics.NormalizeReference(value));
}
