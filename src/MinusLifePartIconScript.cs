/*
 * Sets the sprite's NGUI fill amount, a 0 to 1 fraction, from percent.
 */
using UnityEngine;

public class MinusLifePartIconScript : MonoBehaviour 
{
    public UISprite Icon;




    public void ChangeIconPart(float percent)
    {
        Icon.fillAmount = percent;
    }
}
