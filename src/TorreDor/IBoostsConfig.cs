/*
 * Updateable boost configuration: a regular and a discounted climber continue price, and four
 * index-based PostGamePackage lookups in plain, discount and super variants.
 */
namespace TorreDor
{
    public interface IBoostsConfig : IUpdateable
    {
        int climberContinuePrice { get; }
        int climberDiscountContinuePrice { get; }
        PostGamePackage GetDiscountPackage(int index);
        PostGamePackage GetPackage(int index);
        PostGamePackage GetDiscountPackageSuper(int index);
        PostGamePackage GetPackageSuper(int index);
    }
}
