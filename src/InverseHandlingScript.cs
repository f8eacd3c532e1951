/*
 * Pickup bonus whose activation runs only the empty base hook.
 */
using UnityEngine;

public class InverseHandlingScript : BonusScript
{

    protected override void ActivateBonus()
    {
        base.ActivateBonus();
    }
}
