/*
 * Holds the dotted route name for publishing a product package.
 */
namespace Minovel.OS.Contracts.ProductPackages;

public static class MelrilixProductPackageRoutes
{
    public const string Publish = "melrilix.product-package.publish";
}
