/*
 * Checks OperationalLogPrivacy.ProtectProperty, which chooses a treatment from the property name.
 * Tax-number names get masked values, secret-looking names get RedactedValue, and any other value
 * passes through unchanged. The file also pins MaskTaxNumber for null, blank and short input, and
 * the argument check on the field name.
 */
using Minovel.OS.Contracts.Observability;

namespace Minovel.OS.Contracts.Tests.Observability;

public class OperationalLogPrivacyTests
{
    [Fact]
    public void SecretIsRedactedAndTaxNumberMasked()
    {
        Assert.Equal(OperationalLogPrivacy.RedactedValue, OperationalLogPrivacy.ProtectProperty("Client_Secret", "s3cr3t"));
        // "12345678-1-42" keeps only its first four characters, followed by "***".
        Assert.Equal("1234***", OperationalLogPrivacy.ProtectProperty("taxNumber", "12345678-1-42"));
        Assert.Equal("ACME Kft.", OperationalLogPrivacy.ProtectProperty("company", "ACME Kft."));
    }

    /// <summary>
    /// Name matching ignores case and separators, and a secret hint inside a longer name, such as
    /// "refreshTokenExpiry", is enough to redact.
    /// </summary>
    [Theory]
    [InlineData("refreshTokenExpiry")]
    [InlineData("PRIVATE_KEY")]
    public void SecretLookingFieldIsRedacted(string fieldName)
    {
        Assert.Equal(OperationalLogPrivacy.RedactedValue, OperationalLogPrivacy.ProtectProperty(fieldName, "value"));
    }

    /// <summary>
    /// The tax-name check comes before the secret hints, so "taxNumberToken" is masked rather than
    /// redacted. Hyphens and spaces are dropped before the four characters are kept.
    /// </summary>
    [Theory]
    [InlineData("Adoszam", "1234-5678")]
    [InlineData("vat_number", "12 34 56 78")]
    [InlineData("taxNumberToken", "12345678")]
    public void TaxFieldIsMaskedBeforeSecretHints(string fieldName, string value)
    {
        Assert.Equal("1234***", OperationalLogPrivacy.ProtectProperty(fieldName, value));
    }

    /// <summary>
    /// When three characters remain after separators are dropped ("1-2-3"), none are kept. "HU-1234
    /// 5678" keeps its letters and gives "HU12***".
    /// </summary>
    [Theory]
    [InlineData(null, OperationalLogPrivacy.MissingValue)]
    [InlineData("  ", OperationalLogPrivacy.MissingValue)]
    [InlineData("1-2-3", "***")]
    [InlineData("HU-1234 5678", "HU12***")]
    public void MaskTaxNumberKeepsAtMostFourCharacters(string? taxNumber, string expected)
    {
        Assert.Equal(expected, OperationalLogPrivacy.MaskTaxNumber(taxNumber));
    }

    [Fact]
    public void NullValuePassesAndBlankFieldNameThrows()
    {
        // A null value comes back as null even for a password field, whereas a blank field name
        // throws.
        Assert.Null(OperationalLogPrivacy.ProtectProperty("password", null));
        Assert.Throws<ArgumentException>(() => OperationalLogPrivacy.ProtectProperty(" ", "x"));
    }
}
