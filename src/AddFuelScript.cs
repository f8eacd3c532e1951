/*
 * Pickup bonus that, once caught, asks GameHandler to activate added fuel.
 */
using UnityEngine;

public class AddFuelScript : BonusScript
{

    protected override void ActivateBonus()
    {
        base.ActivateBonus();
        GameHandler.Instance.ActivateAddFuel();
    }
}
