/*
 * Stores string values in Unity PlayerPrefs with both the entry name and its contents encrypted,
 * and shuffles integer arrays. SaveData, LoadData, hasKey and deleteData encrypt the caller's name
 * with one fixed IV and key, so a given name always maps to the same prefs entry. Saved contents
 * are the encrypted name-plus-value, and LoadData checks that prefix after decrypting.
 */
using UnityEngine;
using System;
using System.Text;
using System.Security.Cryptography;

public class Functions
{
	private static int keySize = 256;
	/// <summary>
	/// Base64 of UTF-8 text in the form GenerateKey builds: a base64 IV, a comma, then a base64
	/// key; Encrypt and Decrypt split it on the comma.
	/// </summary>
	private static string completeEncodedKey = "T0IzS2I4dWpoWjRQTkEwa1VrL3RUdz09LC91b2JvTHlkblNqSHphak5HekZsdHhQTWdTRXpWaTlGN09uNG1CZTl5OTg9";


	
	/// <summary>
	/// Shuffles in place by swapping each slot with one picked from itself to the end, and returns
	/// the same array it was given.
	/// </summary>
	public static int[] RandomizeArray (int[] arr)
	{
		for (int t = 0; t < arr.Length; t++) {
			int tmp = arr [t];
			// Unity's integer Random.Range excludes the upper bound, so r runs from t to
			// arr.Length - 1; for a 3-element array, t = 0 picks from 0..2.
			int r = UnityEngine.Random.Range (t, arr.Length);
			arr [t] = arr [r];
			arr [r] = tmp;
		}
		return arr;
	}

	public static void SaveData (string key, string data)
	{
		string newKey = Encrypt (key, completeEncodedKey, keySize);
		// The name is prepended so LoadData can confirm the entry belongs to it; saving "5" under
		// "Step" stores the encryption of "Step5".
		string newData = Encrypt (key + data, completeEncodedKey, keySize);
		PlayerPrefs.SetString (newKey, newData);
		PlayerPrefs.Save ();
	}

	public static string LoadData (string key)
	{
		string newKey = Encrypt (key, completeEncodedKey, keySize);
		string encryptedData = PlayerPrefs.GetString (newKey);
		string decoded = Decrypt (encryptedData, completeEncodedKey, keySize);
		// Math.Min keeps Substring from throwing when the decrypted text is shorter than the name.
		string origKey = decoded.Substring (0, Math.Min (key.Length, decoded.Length));
		// A mismatched prefix yields "0", which numeric callers read as zero; a match on "Step5"
		// strips "Step" and returns "5".
		if (origKey != key) {
			return "0";
		}
		return decoded.Remove (0, key.Length);
	}

	public static bool hasKey (string key)
	{
		string newKey = Encrypt (key, completeEncodedKey, keySize);
		if (PlayerPrefs.HasKey (newKey))
			return true;
		return false;
	}

	public static void deleteData (string key)
	{
		string newKey = Encrypt (key, completeEncodedKey, keySize);
		PlayerPrefs.DeleteKey (newKey);
	}

	#region PrivateMethods

	private static string GenerateKey (int keySize)
	{
		//generate a secure private key based on the algorthm (Rijndael) with keysize
		System.Security.Cryptography.RijndaelManaged rjmg = new System.Security.Cryptography.RijndaelManaged ();
		rjmg.KeySize = keySize;
		rjmg.BlockSize = 128;
		rjmg.Mode = System.Security.Cryptography.CipherMode.CBC;
		rjmg.Padding = System.Security.Cryptography.PaddingMode.ISO10126;
        
		rjmg.GenerateIV ();
		string tk1 = Convert.ToBase64String (rjmg.IV);

		rjmg.GenerateKey ();
		string tk2 = Convert.ToBase64String (rjmg.Key);

		string encodedKey = tk1 + "," + tk2;
		return Convert.ToBase64String (System.Text.Encoding.UTF8.GetBytes (encodedKey));//used to create the final encrypted key
	}

	private static string Encrypt (string plainStr, string completeEncodedKey, int keySize)
	{
		//Encrypt the params
		System.Security.Cryptography.RijndaelManaged rjmg = new System.Security.Cryptography.RijndaelManaged ();
		rjmg.KeySize = keySize;
		rjmg.BlockSize = 128;
		rjmg.Mode = System.Security.Cryptography.CipherMode.CBC;
		rjmg.Padding = System.Security.Cryptography.PaddingMode.PKCS7; // ISO10126 pads at random, and a key must encrypt the same each time
        
		// A fixed IV and key make encryption deterministic, which the prefs-name lookups depend
		// on.
		rjmg.IV = Convert.FromBase64String (System.Text.Encoding.UTF8.GetString (Convert.FromBase64String (completeEncodedKey)).Split (new char[]{','})[0]);
		rjmg.Key = Convert.FromBase64String (System.Text.Encoding.UTF8.GetString (Convert.FromBase64String (completeEncodedKey)).Split (new char[]{','})[1]);
    
		byte[] plainText = System.Text.Encoding.UTF8.GetBytes (plainStr);
		System.Security.Cryptography.ICryptoTransform ct = rjmg.CreateEncryptor ();
		byte[] cipherBytes = ct.TransformFinalBlock (plainText, 0, plainText.Length);
		return Convert.ToBase64String (cipherBytes);

	}

	private static string Decrypt (string encryptedText, string completeEncodedKey, int keySize)
	{
		//decrypt the params
		System.Security.Cryptography.RijndaelManaged rjmg = new System.Security.Cryptography.RijndaelManaged ();
		rjmg.KeySize = keySize;
		rjmg.BlockSize = 128;
		rjmg.Mode = System.Security.Cryptography.CipherMode.CBC;
		rjmg.Padding = System.Security.Cryptography.PaddingMode.ISO10126;
		rjmg.IV = Convert.FromBase64String (System.Text.Encoding.UTF8.GetString (Convert.FromBase64String (completeEncodedKey)).Split (new char[]{','})[0]);
		rjmg.Key = Convert.FromBase64String (System.Text.Encoding.UTF8.GetString (Convert.FromBase64String (completeEncodedKey)).Split (new char[]{','})[1]);

		System.Security.Cryptography.ICryptoTransform ct = rjmg.CreateDecryptor ();
		byte[] plainBytes = Convert.FromBase64CharArray (encryptedText.ToCharArray (), 0, encryptedText.Length);
		return System.Text.Encoding.UTF8.GetString (ct.TransformFinalBlock (plainBytes, 0, plainBytes.Length));
	}
	#endregion

	/// <summary>
	/// Null input returns null instead of reaching the private Decrypt.
	/// </summary>
	public static string Decrypt (string encryptedText)
	{
		if (encryptedText == null)
			return null;
		return Decrypt (encryptedText, completeEncodedKey, keySize);
	}

	public static string Encrypt (string str)
	{
		return Encrypt (str, completeEncodedKey, keySize);
	}
}
