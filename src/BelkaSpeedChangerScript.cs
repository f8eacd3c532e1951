/*
 * Pickup bonus that passes SpeedMultiplier to GameHandler; only multipliers above 1 count toward
 * the SPEEDBOOSTER achievement.
 */
using UnityEngine;

public class BelkaSpeedChangerScript : BonusScript
{
    public float SpeedMultiplier;
    protected override void ActivateBonus()
    {
        base.ActivateBonus();
        if (SpeedMultiplier > 1f)
            GameHandler.Instance.CheckBonusesAchievement(ShopItemType.SPEEDBOOSTER);
        GameHandler.Instance.ActivateBelkaSpeedChanger(SpeedMultiplier);
    }
}
