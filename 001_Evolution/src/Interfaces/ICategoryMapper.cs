/*
 * Maps an IAP identifier to numeric category ids or to one category name.
 */
using Evolution.IAP;

namespace Evolution.Interfaces
{
    public interface ICategoryMapper
    {
        int[] GetCategoriesFromIdentifer(IAPIdentifier identifier);
        string GetCategoryFromIdentifier(IAPIdentifier identifier);
    }
}
