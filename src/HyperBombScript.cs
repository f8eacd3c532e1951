/*
 * Pickup bonus that only records its catch for the HYPERBOMB achievement.
 */
using UnityEngine;

public class HyperBombScript : BonusScript
{
    protected override void ActivateBonus()
    {
        base.ActivateBonus();
        GameHandler.Instance.CheckBonusesAchievement(ShopItemType.HYPERBOMB);
    }
}
