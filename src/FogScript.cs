/*
 * Pickup bonus whose activation runs only the empty base hook.
 */
using UnityEngine;

public class FogScript : BonusScript
{

    protected override void ActivateBonus()
    {
        base.ActivateBonus();
    }
}
