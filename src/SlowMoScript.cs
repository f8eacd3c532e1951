/*
 * Pickup bonus with a Speed field that only records its SLOWMO achievement catch.
 */
using UnityEngine;

public class SlowMoScript : BonusScript
{
    public float Speed;
    protected override void ActivateBonus()
    {
        base.ActivateBonus();
        GameHandler.Instance.CheckBonusesAchievement(ShopItemType.SLOWMO);
    }
}
