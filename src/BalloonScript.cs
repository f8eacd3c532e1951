/*
 * Pickup bonus that records its catch for the BALLOONS achievement, then activates balloons
 * through GameHandler.
 */
using UnityEngine;

public class BalloonScript : BonusScript
{

    protected override void ActivateBonus()
    {
        base.ActivateBonus();
        GameHandler.Instance.CheckBonusesAchievement(ShopItemType.BALLOONS);
        GameHandler.Instance.ActivateBalloons();
    }
}
