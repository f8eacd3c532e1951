/*
 * Pickup bonus that records its catch for the MAGNET achievement, then activates the magnet.
 */
using UnityEngine;

public class MagnetScript : BonusScript
{

    protected override void ActivateBonus()
    {
        base.ActivateBonus();
        GameHandler.Instance.CheckBonusesAchievement(ShopItemType.MAGNET);
        GameHandler.Instance.ActivateMagnet();
    }
}
