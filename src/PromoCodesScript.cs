/*
 * Sends a promo code to a remote server and reports a verified reply through static events.
 * SendCodeToServer starts CallServer, which creates a nonce, signs udid, code and project id with
 * MD5 over sorted key=value pairs between two salts, and posts the fields with the nonce appended
 * to the URL. A reply must contain value and sign; the value is re-signed with the same salts and
 * nonce, and only on a match is it Base64-decoded and passed to onGetPromoFromServer. Network
 * errors are only logged, while a reply missing either key raises onPromoError.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

using SimpleJSON;

public class PromoCodesScript : MonoBehaviour 
{
	public static string ProjectName = "YOUR_PROJECT_ID";
	public static string SaltPromoServer = "YOUR_PROMO_SALT";
	public static string PromoServerURL = "http://api.promo-service.example/common/promo/v01.php?";

	/// <summary>
	/// Holds the nonce of the latest request, used both in the URL and as the trailing salt; a
	/// second call before the first reply replaces it for both.
	/// </summary>
	private string _externalSalt;

	public delegate void ServerPromoHandler(string value);
	public static event ServerPromoHandler onGetPromoFromServer;

	public delegate void ServerPromoError();
	public static event ServerPromoError onPromoError;

	public void SendCodeToServer(string code)
	{
		StartCoroutine (CallServer(code)); 
	}

	private string CreateSign(Dictionary<string, string> par)
	{
		// Sorting fixes the field order: udid, code, pid sort to code, pid, udid, and the pairs
		// are joined with no separators, e.g. salt + "code=…pid=…udid=…" + nonce.
		List<string> strings = par.Keys.ToList();
		strings.Sort();
		
		string signedString = SaltPromoServer;
		foreach (var s in strings)
			signedString += string.Format("{0}={1}", s, par[s]);
		
		signedString += _externalSalt;
		
		byte[] md5 = Md5Sum(signedString);
		// BitConverter yields uppercase hex pairs joined by dashes; the conversion lowercases them
		// and strips the dashes, leaving 32 hex characters.
		String sign = System.BitConverter.ToString(md5);
		sign = ConvertMD5FormatToPhp (sign);
		
		return ConvertMD5FormatToPhp(sign);
	}

	private string ConvertMD5FormatToPhp(string md5s)
	{
		string outString = string.Empty;
		
		outString = md5s.ToLower ();
		outString = outString.Replace ("-", string.Empty);
		
		return outString;
	}

	private static string CreateNonce()
	{
		byte[] bytes = new byte[4];
		RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
		rng.GetBytes(bytes);
		// Four random bytes read as an unsigned int, reduced modulo 1000000, give a decimal string
		// from 0 to 999999 without leading zeros.
		return (BitConverter.ToUInt32(bytes, 0) % 1000000).ToString();
	}

	IEnumerator CallServer(string code)
	{
		_externalSalt  = CreateNonce();

		Dictionary <string, string> sendDict = new Dictionary<string, string>() { };
		sendDict.Add ("udid", SystemInfo.deviceUniqueIdentifier);
		sendDict.Add ("code", code);
		sendDict.Add ("pid", ProjectName);
		
		string sign = CreateSign(sendDict);

		// The signature is added only after signing, so it is not part of its own hash.
		sendDict ["sign"] = sign;
		WWWForm form = new WWWForm ();
		foreach (KeyValuePair<string,string> s in sendDict) 
		{
			form.AddField(s.Key, s.Value);
		}
		
		WWW www = new WWW(PromoServerURL + _externalSalt, form);
		yield return www;
		if( www.error != null )
		{
			Debug.LogError("www error " + www.error);
			yield break;
		}
		
		Debug.Log("___WE GET DATA___");
		Debug.Log (www.text);
		
		var N = JSON.Parse(www.text);
		if ( !N.Keys.Contains ("value") || !N.Keys.Contains ("sign")) 
		{
			Debug.Log ("parse error " + www.error);
			// The null check avoids invoking an event with no subscribers.
			if(onPromoError!=null)
				onPromoError ();
			
			yield break;
		}
		
		String val = N["value"].Value;
		String sign_out = N["sign"].Value;
		
		Debug.Log (val);
		Debug.Log (sign_out);
		
		// The reply is checked by signing a dictionary holding only value, with the same salts and
		// nonce as the request.
		sendDict = new Dictionary<string, string>() { };
		sendDict.Add ("value", val);
		
		string real_sign = CreateSign (sendDict);
		
		if (real_sign == sign_out) 
		{
			// Convert.FromBase64String throws FormatException on invalid input, which would end
			// the coroutine before the event is raised.
			string encodedValues = Base64Decode (val);

			if(onGetPromoFromServer!=null)
				onGetPromoFromServer (encodedValues);
		}
	}
	
	
	public static string Base64Encode(string plainText)
	{
		var plainTextBytes = System.Text.Encoding.UTF8.GetBytes (plainText);
		return System.Convert.ToBase64String (plainTextBytes);
	}
	
	public static string Base64Decode(string base64EncodedData)
	{
		var base64EncodedBytes = System.Convert.FromBase64String (base64EncodedData);
		return System.Text.Encoding.UTF8.GetString (base64EncodedBytes);
	}
	
	public byte[] Md5Sum(string strToEncrypt)
	{
		UTF8Encoding ue = new UTF8Encoding();
		byte[] bytes = ue.GetBytes(strToEncrypt);
		
		MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
		byte[] hashBytes = md5.ComputeHash(bytes);
		
		return hashBytes;
	}
}
