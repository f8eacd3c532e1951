/*
 * UI button for a purchased bonus with a remaining count. A click, accepted only while no
 * countdown runs, decrements the count, reports it to GameHandler and starts a countdown that
 * shrinks the time background over GameHandler.BonusDuration seconds, blinks the icon near the end
 * and then destroys the button.
 */
using UnityEngine;
using System.Collections;

public class BoughtBonusScript : MonoBehaviour
{

    public UISprite BonusIcon;
    public Transform TimeBg;
    private int _count;
    private float _timer;
    private bool _isActive;
    public ShopItemType Item { get; set;}
	
	public void Init(ShopItemType name, int count)
	{
        Item = name;
	    _count = count;
        // The sprite name is the lower-cased enum name, so atlas sprites must be named to match.
        BonusIcon.spriteName = name.ToString().ToLower();
	}

	void OnClick()
	{
        if (!_isActive)
        {
            _isActive = true;
            _count--;
            GameHandler.Instance.OnBonusPressed(gameObject, Item, _count);
            StartCoroutine(ShowTime());
        }
	}

    private IEnumerator ShowTime()
    {
        bool state = false;
        float switchTime = 0.7f;
        TimeBg.gameObject.SetActive(true);
        
        _timer = 0f;
        while (_timer < 1f)
        {
            TimeBg.localScale = Vector3.Lerp(Vector3.one, Vector3.zero, _timer);
            // Dividing by BonusDuration makes _timer run from 0 to 1 over the whole duration; a
            // 10-second bonus adds 0.1 per second.
            _timer += Time.deltaTime / GameHandler.Instance.BonusDuration;
            // From 70% of the duration the icon toggles at each further 5%, at most once per
            // frame.
            if (_timer >= switchTime)
            {
                switchTime += 0.05f;
                BonusIcon.enabled = state;
                state = !state;
            }

            yield return null;
        }
        
        Destroy(gameObject);
    }
    
}
