/*
 * Checks the physical database name built from a company key of the form db::server::database, and
 * the short status text on company opening icons.
 */
using Minovel.OS.Contracts.CompanyRegistry;
using Minovel.OS.Contracts.CompanySelection;

namespace Minovel.OS.Contracts.Tests.Company;

public class CompanyContractTests
{
    /// <summary>
    /// The database part is lower-cased with its dash turned into an underscore, followed by a
    /// 24-character hash and the _op suffix.
    /// </summary>
    [Fact]
    public void Operational_database_name_is_readable_prefix_and_hash() =>
        Assert.Equal("infoevat_sales_a_42aa391166ddc1f2445d4eb6_op",
            CompanyDatabasePhysicalName.BuildOperationalDatabaseName("db::SRV1::Sales-A"));

    [Fact]
    public void Operational_database_name_ignores_casing_and_server_spaces_and_stays_short()
    {
        Assert.Equal(
            CompanyDatabasePhysicalName.BuildOperationalDatabaseName("db::SRV1::Sales-A"),
            CompanyDatabasePhysicalName.BuildOperationalDatabaseName("DB:: srv1 ::SALES-a"));
        // 77 = 9 for infoevat_ + 40 readable + 1 separator + 24 hash + 3 for _op, so a
        // 128-character database name keeps 40 readable characters.
        Assert.Equal(77, CompanyDatabasePhysicalName.BuildOperationalDatabaseName("db::s::" + new string('x', 128)).Length);
    }

    /// <summary>
    /// Rejected keys: null, a key without the db:: prefix, a key with two parts, and a blank server
    /// or database part.
    /// </summary>
    [Theory]
    [InlineData(null)]
    [InlineData("srv1::Sales")]
    [InlineData("db::srv1")]
    [InlineData("db:: ::Sales")]
    [InlineData("db::srv1::")]
    public void Operational_database_name_refuses_bad_identities(string? key) =>
        Assert.ThrowsAny<ArgumentException>(() => CompanyDatabasePhysicalName.BuildOperationalDatabaseName(key!));

    /// <summary>
    /// A 51-character server part or a 129-character database part is rejected, while 128 database
    /// characters still pass.
    /// </summary>
    [Theory]
    [InlineData(51, 1)]
    [InlineData(1, 129)]
    public void Operational_database_name_refuses_long_parts(int serverLength, int databaseLength) =>
        Assert.Throws<ArgumentException>(() => CompanyDatabasePhysicalName.BuildOperationalDatabaseName(
            "db::" + new string('s', serverLength) + "::" + new string('d', databaseLength)));

    [Fact]
    public void Opening_icon_shows_short_status_when_active() =>
        Assert.Equal("3 hiba", new CompanyOpeningIconPresentation("error", "Hibák", true, "critical", " 3 hiba ", "", null).ShortText);

    /// <summary>
    /// An inactive icon ignores its status and shows a per-kind text. An active icon with a blank
    /// or null status shows a per-tone text.
    /// </summary>
    [Theory]
    [InlineData("error", false, "critical", "x", "Nincs jelzett hiba")]
    [InlineData("declaration", false, "info", "x", "Nem futott")]
    [InlineData("other", false, "info", "x", "Nincs adat")]
    [InlineData("error", true, "warning", "  ", "Figyelmet igényel")]
    [InlineData("error", true, "success", null, "Rendben")]
    [InlineData("error", true, "other", "", "Van adat")]
    public void Opening_icon_falls_back_by_kind_or_tone(string kind, bool active, string tone, string? status, string expected) =>
        Assert.Equal(expected, new CompanyOpeningIconPresentation(kind, "Címke", active, tone, status!, "", null).ShortText);

    /// <summary>
    /// A status over 64 characters is replaced by the tone text, here Hiba for critical.
    /// </summary>
    [Fact]
    public void Opening_icon_status_over_64_characters_gives_the_tone_text() =>
        Assert.Equal("Hiba", new CompanyOpeningIconPresentation("error", "Hibák", true, "critical", new string('x', 65), "", null).ShortText);
}
