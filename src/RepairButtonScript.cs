/*
 * Repair marker on the level map with three states. Activate shows the model and a clickable
 * button and stores the segment id for OnClick. ActivateFixed shows only the model, with clicks
 * off, and Deactivate hides both. OnClick asks MenuHandler to open the repair popup for the stored
 * id.
 */
using UnityEngine;

public class RepairButtonScript : MonoBehaviour
{
    public GameObject Model;
    public GameObject Button;

    private int _id;



    public void Activate(int id)
    {
        _id = id;

        Model.SetActive(true);
        Button.SetActive(true);

        GetComponent<BoxCollider>().enabled = true;
    }

    public void ActivateFixed()
    {
        Model.SetActive(true);
        Button.SetActive(false);

        GetComponent<BoxCollider>().enabled = false;
    }

    public void Deactivate()
    {
        Model.SetActive(false);
        Button.SetActive(false);

        GetComponent<BoxCollider>().enabled = false;
    }

    public void OnClick()
    {
        MenuHandler.instance.OpenRepairPopup(_id);
    }
}
