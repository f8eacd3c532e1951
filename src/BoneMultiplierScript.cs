/*
 * Pickup bonus with a Count field; activation runs only the base hook.
 */
using UnityEngine;

public class BoneMultiplierScript : BonusScript
{
    public int Count;
    protected override void ActivateBonus()
    {
        base.ActivateBonus();
    }
}
