/*
 * Holds string vocabularies for product package envelopes. SourceChannels and CreationModes keep
 * the same two values, parameter-test and custom, in separate classes. The publication statuses
 * are those two values with a -ready suffix.
 */
namespace Minovel.OS.Contracts.ProductPackages;

public static class MelrilixProductPackageContractSchemas
{
    public const string EnvelopeV1 = "melrilix.product-package.v1";
}

public static class MelrilixProductPackageContractSourceChannels
{
    public const string ParameterTest = "parameter-test";
    public const string Custom = "custom";
}

public static class MelrilixProductPackageContractPublicationStatuses
{
    public const string ParameterTestReady = "parameter-test-ready";
    public const string CustomReady = "custom-ready";
}

public static class MelrilixProductPackageContractCreationModes
{
    public const string ParameterTest = "parameter-test";
    public const string Custom = "custom";
}
