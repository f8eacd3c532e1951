/*
 * Fetches a signed time value from a remote server when the component is enabled and when the app
 * resumes from pause. CallServer appends a random nonce to the request URL, then takes the first 4
 * response bytes as a big-endian int and the next 16 as an MD5 hash. It recomputes MD5 over the
 * salt, the time as decimal text, a fixed query fragment and the nonce; on a match it raises
 * onGetTimeFromServer with the time, and on a mismatch or network error it raises
 * onFailGetTimeFromServer.
 */
using System;
using System.Collections;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class ServerTime : MonoBehaviour
{
	public static string urlTimeServer = "http://api.promo-service.example/common/ntp/v02.php?pid=YOUR_TIME_PROJECT_ID&sign=";
	public static string saltTimeServer = "YOUR_TIME_SALT";

	public delegate void ServerTimeHandler(int sTime);
	public static event ServerTimeHandler onGetTimeFromServer;

	public delegate void ServerTimeFailHandler();
	public static event ServerTimeFailHandler onFailGetTimeFromServer;

	private void OnEnable()
	{
		Debug.Log ("!!!!! " + SystemInfo.deviceUniqueIdentifier);
		StartCoroutine (CallServer ());
	}

	private void OnApplicationPause(bool pause)
	{
		// Only resuming (pause false) triggers a new request; pausing does not.
		if (!pause) 
		{
			StartCoroutine (CallServer());
		}
	}

	private static string CreateNonce()
	{
		byte[] bytes = new byte[4];
		RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
		rng.GetBytes(bytes);
		// Four random bytes reduced modulo 1000000 give the nonce as a decimal string from 0 to
		// 999999.
		return (BitConverter.ToUInt32(bytes, 0) % 1000000).ToString();
	}

	IEnumerator CallServer ()
	{
		string someRandom = CreateNonce ();
		WWW www = new WWW (urlTimeServer + someRandom);
		yield return www;
		if (www.error != null) {
			Debug.LogError ("www error " + www.error);
			if(onFailGetTimeFromServer != null)
				onFailGetTimeFromServer();
			yield break;
		}

		Debug.Log (www.text);
		Debug.Log ("Length in bytes: " + www.bytes.Length);

		byte[] timeResponse = new byte[4];
		byte[] extHash = new byte[16];
		// The loop stops at 20 bytes or the response length; a shorter response leaves zeros in
		// the unfilled slots, and extra bytes are ignored.
		for (int i = 0; i < www.bytes.Length && i < 20; i++) {
			if (i < 4) {
				timeResponse [i] = www.bytes [i];
			} else {
				extHash [i - 4] = www.bytes [i];
			}
		}
		// Both hashes are formatted by BitConverter as uppercase pairs with dashes, so the string
		// comparison matches formats.
		String servSign = BitConverter.ToString (extHash);

		Debug.Log (servSign);

		// The server sends the most significant byte first; reversing on little-endian hosts makes
		// ToInt32 read it correctly, e.g. bytes 00 00 01 00 give 256.
		if (BitConverter.IsLittleEndian) {
			Array.Reverse (timeResponse);
		}

		int realT = BitConverter.ToInt32 (timeResponse, 0);
		string realts = realT.ToString ();

		// The signed string must reproduce the server's exactly: salt, time text, query fragment,
		// then the nonce sent in the URL.
		byte[] signBytes = Md5Sum (saltTimeServer + realts + "pid=YOUR_TIME_PROJECT_ID&sign=" + someRandom);
		String sign = BitConverter.ToString (signBytes);

		Debug.Log (sign);
		Debug.Log (realT);

		if (sign == servSign) {
			Debug.Log ("ALL GOOD");
			if (onGetTimeFromServer != null) {
				onGetTimeFromServer (realT);
			}
		} else 
		{
			if(onFailGetTimeFromServer != null)
				onFailGetTimeFromServer();
		}
	}

	public byte[] Md5Sum (string strToEncrypt)
	{
		UTF8Encoding ue = new UTF8Encoding ();
		byte[] bytes = ue.GetBytes (strToEncrypt);

		MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider ();
		byte[] hashBytes = md5.ComputeHash (bytes);

		return hashBytes;
	}

	/// <summary>
	/// Whole seconds since the Unix epoch; no time zone conversion is done, so the input's clock is
	/// used as given, e.g. one day after the epoch gives 86400.
	/// </summary>
	public static int DateTimeToUnixTime(DateTime time)
	{
		return (int)time.Subtract(new System.DateTime(1970, 1, 1)).TotalSeconds;
	}
}
