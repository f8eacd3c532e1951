/*
 * Runs the shop for two currencies. Bones are bought with banked coins locally: a pack button
 * records the type, a confirm popup opens if the coins suffice, and accepting moves both amounts.
 * Coins are bought through Unibill: a pack button starts a store purchase, and the completion
 * handler posts the Base64 receipt with a salted MD5 hash to a server. Coins are credited only if
 * the reply's state is "0" and its own salted hash matches. Init must run first to attach the
 * Unibill handlers and button callbacks; each bank change then raises the static events.
 */
using UnityEngine;
using System.Collections;
using System.Text;
using Unibill;
using System;
using System.Security.Cryptography;
using SimpleJsonOLD;
using System.Collections.Generic;

public class CurrencyShopHandler : MonoBehaviour {
	
	public UISprite CoinsTitle;
	public UISprite BonesTitle;
	public GameObject CoinsContainer;
	public GameObject BonesContainer;
	
	public GameObject AcceptBonesPopup;
	public GameObject AcceptCoinsPopup;
	
	public UILabel AcceptBonesLabel;
	public UILabel AcceptCoinsLabel;
	
	public GameObject NotEnoughMoneyPopup;
	public GameObject NoConnectionPopup;
	
	public bool UnibillIsInitialised;
	
	public UILabel[] CoinCounts;
	public UILabel[] BonesCounts;
	public UILabel[] CoinsPrices;
	public UILabel[] BonesPrices;
	
	public BuyBonesButtonScript[] BuyBonesButtons;
	public BuyCoinsButtonScript[] BuyCoinsButtons;
	
	/// <summary>
	/// These are static so the bank labels can subscribe without a shop reference; they are raised
	/// after every bank change.
	/// </summary>
	public static Action OnBankBonesChanged;
	public static Action OnBankCoinsChanged;
	
	/// <summary>
	/// Kept from the button press until the purchase is accepted or processed; cast to int, it
	/// indexes the arrays below.
	/// </summary>
	private ShopBonesType _chosenBonesType;
	private ShopCoinsType _chosenCoinsType;
	
	private int _bankId;
	
	/// <summary>
	/// Store product ids, indexed by (int)ShopCoinsType in parallel with _coinsCounts and the
	/// CoinsPrices labels.
	/// </summary>
	private string[] _shopCoinsIds = {"com.garvelix.fixiesinspace.handfulofcoins",
		"com.garvelix.fixiesinspace.bagofcoins", 
		"com.garvelix.fixiesinspace.vaultofcoins"};
	
	/// <summary>
	/// These are parallel arrays indexed by pack type, e.g. bones pack 1 gives 3000 bones for 150
	/// coins.
	/// </summary>
	private int[] _bonesCounts = {500, 3000, 10000};
	private int[] _bonesPrices = {25, 150, 500};
	private int[] _coinsCounts = {50, 300, 1000};
	private int[] _coinsPrices = {59, 283, 590};
	
	private static readonly string CheckPurchaseURL = "http://api.purchasecheck.example/common/purchase/android/v01.php";
	/// <summary>
	/// Appended before hashing, both for the outgoing request hash and for checking the server's
	/// reply.
	/// </summary>
	private static readonly string Salt = "YOUR_SALT_HERE";
	
	public void Init()
	{
		
		Unibiller.onBillerReady += onInitialized;
		Unibiller.onPurchaseComplete += onPurchaseCompleted;
		
		// The handlers are attached first so they are in place whenever Initialise reports back.
		Unibiller.Initialise(null);
		
		OnCoinsShopChosen();
		
		// Raised once so the labels show the current balances when the shop opens.
		if(OnBankBonesChanged != null)
		{
			OnBankBonesChanged();
		}
		if(OnBankCoinsChanged != null)
		{
			OnBankCoinsChanged();
		}
		
		// The handlers are added with +=, so calling Init twice makes each press run its handler
		// twice.
		for(int i = 0; i < BuyBonesButtons.Length; i++)
		{
			BuyBonesButtons[i].OnClicked += OnBonesPressed;
		}
		
		for(int i = 0; i < BuyCoinsButtons.Length; i++)
		{
			BuyCoinsButtons[i].OnClicked += OnCoinsPressed;
		}
		
		// Each loop indexes a three-entry array by label position, so a label array longer than
		// three throws. CoinsPrices are not set here; they come from store prices in
		// onInitialized.
		for(int i = 0; i < BonesPrices.Length; i++)
		{
			BonesPrices[i].text = _bonesPrices[i].ToString();	
		}
		
		for(int i = 0; i < CoinCounts.Length; i++)
		{
			CoinCounts[i].text = _coinsCounts[i].ToString();	
		}
		
		for(int i = 0; i < BonesCounts.Length; i++)
		{
			BonesCounts[i].text = _bonesCounts[i].ToString();	
		}
	}		
	
	private void OnDestroy()
	{
		
		Unibiller.onBillerReady -= onInitialized;
		Unibiller.onPurchaseComplete -= onPurchaseCompleted;
	}
	
	public void OnBonesShopChosen()
	{
		CoinsContainer.SetActive(false);
		BonesContainer.SetActive(true);
		BonesTitle.spriteName = "button_green";
		CoinsTitle.spriteName = "button_blue";
	}
	
	public void OnCoinsShopChosen()
	{
		CoinsContainer.SetActive(true);
		BonesContainer.SetActive(false);
		BonesTitle.spriteName = "button_blue";
		CoinsTitle.spriteName = "button_green";
	}
	
	public void OnBonesPressed(ShopBonesType type)
	{
		_chosenBonesType = type;
		// Opens the confirm popup only if the banked coins cover the price, e.g. 150 coins allow
		// pack 1 and 149 open the not-enough-money popup.
		if(LogHandler.instance.BankCoins >= _bonesPrices[(int)type])
		{
			if(LogHandler.instance.LanguageInternationalFlag)
			{
				AcceptBonesLabel.text = "Buy " + _bonesCounts[(int)type] + " batteries?";
			}
			else
			{
				AcceptBonesLabel.text = "Купить " + _bonesCounts[(int)type] + " батареек?";
			}
			AcceptBonesPopup.SetActive(true);
		}
		else
		{
			NotEnoughMoneyPopup.SetActive(true);
		}
	}
	
	public void OnCoinsPressed(ShopCoinsType type)
	{
		_chosenCoinsType = type;
		// Coin packs have no confirm popup; the press goes straight to the store purchase.
		OnCoinsPurchaseAccept();
	}
	
	public void OnBonesPurchaseAccept()
	{
		AcceptBonesPopup.SetActive(false);
		// Adds the pack's bones and takes its price, saving each value, e.g. pack 2 adds 10000
		// bones and takes 500 coins.
		LogHandler.instance.BankBones += _bonesCounts[(int)_chosenBonesType];
		LogHandler.instance.SaveBankBones();
		LogHandler.instance.BankCoins -= _bonesPrices[(int)_chosenBonesType];
		LogHandler.instance.SaveBankCoins();
		
		AudioManager.instance.PlaySFX(SFXClips.Buying);
		
		if(OnBankBonesChanged != null)
			OnBankBonesChanged();
		if(OnBankCoinsChanged != null)
			OnBankCoinsChanged();
	}
	
	public void OnCoinsPurchaseAccept()
	{
		Unibiller.initiatePurchase(_shopCoinsIds[(int)_chosenCoinsType], string.Empty);
	}
	
	private void OnCoinsPurchaseProcessed()
	{
		if(LogHandler.instance.LanguageInternationalFlag)
		{
			AcceptCoinsLabel.text = "You bought " + _coinsCounts[(int)_chosenCoinsType] + " coins.";
		}
		else
		{
			AcceptCoinsLabel.text = "Вы купили " + _coinsCounts[(int)_chosenCoinsType] + " монеток.";
		}
		if(AcceptCoinsPopup == null)
		{
			Debug.Log("ACCEPT COINS POPUP IS NULL!");
		}
		else
			AcceptCoinsPopup.SetActive(true);
		// The credited amount comes from _chosenCoinsType, the last pack pressed, not from the
		// completed store item; AdsOffFlag is also set and saved.
		LogHandler.instance.BankCoins += _coinsCounts[(int)_chosenCoinsType];
		LogHandler.instance.SaveBankCoins();
		LogHandler.instance.AdsOffFlag = true;
		LogHandler.instance.SaveAdsOffFlag();
		
		AudioManager.instance.PlaySFX(SFXClips.Buying);
		
		if(OnBankCoinsChanged != null)
			OnBankCoinsChanged();	
	}
	
	public void OnBonesPurchaseDecline()
	{
		AcceptBonesPopup.SetActive(false);	
	}
	
	public void OnNoConnectionPopupClose()
	{
		NoConnectionPopup.SetActive(false);	
	}
	
	public void OnNoMoneyPopupClose()
	{
		NotEnoughMoneyPopup.SetActive(false);
	}
	
	public void OnAcceptCoinsClose()
	{
		AcceptCoinsPopup.SetActive(false);
	}
	
	private void onInitialized(UnibillState result)
	{
		if(result == UnibillState.SUCCESS)
		{
			Debug.Log("Unibill Is Initialised");
			UnibillIsInitialised = true;
			string priceStr = string.Empty;
			
			for(int i = 0; i < CoinsPrices.Length; i++)
			{
				priceStr = Unibiller.GetPurchasableItemById(_shopCoinsIds[i]).localizedPriceString;
				// Cuts three characters from the first separator, e.g. "59.00" becomes "59" and
				// "283,00" becomes "283". Null, a trailing-only dot or no separator gives "N/A".
				// At least three characters must follow the separator, counting itself.
				if(priceStr != null && priceStr.Contains(".") && priceStr.IndexOf('.') != priceStr.Length - 1)
				{
					priceStr = priceStr.Remove(priceStr.IndexOf('.'), 3);
				}
				else if(priceStr != null && priceStr.Contains(","))
				{
					priceStr = priceStr.Remove(priceStr.IndexOf(','), 3);
				}
				else
				{
					priceStr = "N/A";	
				}
				
				CoinsPrices[i].text = priceStr;
			}
		}
		else
		{
			// If initialisation fails, every coin price label shows "N/A".
			Debug.Log ("INITIALIZATION_ERROR");
			for(int i = 0; i < CoinsPrices.Length; i++)
			{
				CoinsPrices[i].text = "N/A";
			}
		}
	}
	
	private void onPurchaseCompleted(PurchasableItem item)
	{
		// Nothing is credited here; the coins wait for the server's answer in SendOnServer.
		Debug.Log(item.Id + " IS BOUGHT!");
		SendReceipt(item.receipt, item);
	}
	
	private void SendReceipt(string rec, PurchasableItem item)
	{
		Dictionary<string, string> res = new Dictionary<string, string>();

		Debug.Log("RECEIPT RECEIVED");

		// The hash covers the Base64 text, not the raw receipt, followed by Salt. The request JSON
		// has keys data, platform ("1") and hash.
		rec = Base64Encode(rec);
		res.Add("data", rec);

		string data = string.Empty;

		data = "1";

		res.Add("platform", data);

		string hash = GetMD5(rec + Salt);
		res.Add("hash", hash);

		string json = SimpleJsonOLD.SimpleJson.SerializeObject(res);
		Debug.Log(CheckPurchaseURL);
		Debug.Log(item);

		StartCoroutine(SendOnServer(CheckPurchaseURL, json, item));
	}
	
	IEnumerator SendOnServer(string url, string json, PurchasableItem item) 
	{
		Debug.Log("ZZZZ1");
		// Passing a body makes WWW send a POST; the coroutine resumes once the response arrives.
		WWW www = new WWW(url, Encoding.UTF8.GetBytes(json));
		Debug.Log("ZZZZ2");
		yield return www;
		Debug.Log("ZZZZ3");
		if(www.error == null) {
			Debug.Log("BILL " + www.text);
			// The reply is read as a string dictionary; the lookups below throw if "state",
			// "code", "hash" or "first" is missing.
			Dictionary<string, string> answer = (Dictionary<string, string>)(SimpleJsonOLD.SimpleJson.DeserializeObject (www.text, typeof(Dictionary<string, string>)));
			foreach (KeyValuePair<string, string> p in answer) {
				Debug.Log("BILL " + p.Key + " : " + p.Value);
			}
			
			Debug.Log ("BILL " + answer ["state"]);
			Debug.Log ("BILL " + answer ["code"]);
			Debug.Log ("BILL " + answer ["hash"]);

			// The reply is accepted only when state is "0" and MD5(state + first + code + Salt)
			// equals the reply's hash.
			if (answer ["state"].Equals ("0")) {
				Debug.Log ("BILL state is correct");
				// составляем хеш из ответа
				string md5answer = GetMD5 (answer ["state"] + answer ["first"] + answer ["code"] + Salt);
				
				// сравниваем полученные хеши
				if (md5answer.Equals (answer ["hash"])) {
					Debug.Log ("BILL accept purchase");
					OnCoinsPurchaseProcessed();
				} else {
					Debug.LogError ("Hashes not equal");
				}
			} else {
				Debug.LogError("State not zero");
			}
		} else {
			Debug.LogError (www.error);
		}
	}
	
	private string Base64Encode(string plainText)
	{
        // The receipt is turned into UTF-8 bytes and then into a Base64 string.
        byte[] plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
        return System.Convert.ToBase64String (plainTextBytes);
	}
	
	private string GetMD5(string input)
	{
		MD5 md5Hash = MD5.Create();
		
		// Each of the 16 digest bytes becomes two lowercase hex digits, giving 32 characters, e.g.
		// byte 0x0A becomes "0a".
		byte[] data = md5Hash.ComputeHash(Encoding.Default.GetBytes(input));
		
		StringBuilder sBuilder = new StringBuilder();
		
		for (int i = 0; i < data.Length; i++)
		{
			sBuilder.Append(data[i].ToString("x2"));
		}
		
		return sBuilder.ToString();
	}
}
