/// <summary>
/// On Start, hooks an empty ready handler, then initialises Unibiller with null.
/// </summary>
public class TestUnibillScene : UnityEngine.MonoBehaviour
{
	// Use this for initialization
	void Start ()
    {
	    Unibiller.onBillerReady += onUnibillReady;
		Unibiller.Initialise (null);
	}

    void onUnibillReady (UnibillState state)
    {
    }
}
