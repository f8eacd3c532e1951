/*
 * Pickup bonus that, when caught, activates a fuel container via GameHandler.
 */
using UnityEngine;

public class FuelContainerScript : BonusScript
{

    protected override void ActivateBonus()
    {
        base.ActivateBonus();
        GameHandler.Instance.ActivateFuelContainer();
    }
}
