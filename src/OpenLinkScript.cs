/*
 * Opens the configured URL through Application.OpenURL when NGUI sends OnClick.
 */
using UnityEngine;

public class OpenLinkScript : MonoBehaviour
{
    public string URL;




    private void OnClick()
    {
        Application.OpenURL(URL);
    }
}
