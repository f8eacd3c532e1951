/*
 * Pickup bonus that records its catch for the SHIELD achievement, then activates the shield.
 */
using UnityEngine;

public class ShieldScript : BonusScript
{

    protected override void ActivateBonus()
    {
        base.ActivateBonus();
        GameHandler.Instance.CheckBonusesAchievement(ShopItemType.SHIELD);
        GameHandler.Instance.ActivateShield();
    }
}
