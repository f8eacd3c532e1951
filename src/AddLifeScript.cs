/*
 * Pickup bonus that, once caught, asks GameHandler to add a life.
 */
using UnityEngine;

public class AddLifeScript : BonusScript
{

    protected override void ActivateBonus()
    {
        base.ActivateBonus();
        GameHandler.Instance.ActivateAddLife();
    }
}
