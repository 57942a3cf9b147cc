/*
 * Two shop item kinds; Upgrade is the default.
 */
namespace _Project.Scripts.Shops
{
    public enum ItemType
    {
        Upgrade,
        Consumable
    }
}
