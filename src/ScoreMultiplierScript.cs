/*
 * Pickup bonus with a Multiplier field that only records its catch for the SCOREMULTIPLIER
 * achievement.
 */
using UnityEngine;

public class ScoreMultiplierScript : BonusScript
{
    public int Multiplier;

    protected override void ActivateBonus()
    {
        base.ActivateBonus();
        GameHandler.Instance.CheckBonusesAchievement(ShopItemType.SCOREMULTIPLIER);
    }
}
