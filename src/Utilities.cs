/*
 * Static helpers with no shared state: instantiating a child under a parent, a rough device
 * quality tier from hardware and screen checks, a seconds-since-1970 timestamp, an MD5 hex digest,
 * and fixed values for the control mode and an identifier string.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Text;

public class Utilities
{
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = MonoBehaviour.Instantiate(prefab);

		// If parent is null, the clone is returned without being parented or reset.
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.SetParent(parent.transform);
			t.localScale = Vector3.one;
			t.localPosition = Vector3.zero;
			go.layer = parent.layer;
		}
		return go;
	}

	public static int calculateDeviceQualityLevel()
	{
		// Each of the seven checks adds one point, so score runs from 0 to 7. For example, 4 cores,
		// shader level 30, 512 MB graphics memory, a 1280-wide screen and 2048 MB of RAM score 6,
		// which gives tier 2; a score of 3 to 5 gives tier 1.
		int score = 0;

		if (SystemInfo.processorCount >= 4) score++;
		if (SystemInfo.graphicsShaderLevel >= 30) score++;
		if (SystemInfo.graphicsMemorySize > 256) score++;
		if (Screen.width >= 1280) score++;
		if (Screen.width >= 1920) score++;
		if (SystemInfo.systemMemorySize > 512) score++;
		if (SystemInfo.systemMemorySize > 1024) score++;

		if (score > 5) return 2;
		if (score > 2) return 1;

		return 0;
	}

	public static int currentTimestamp
	{
		// Counts from DateTime.UtcNow, and the int cast drops the fractional seconds.
		get { return (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds; }
	}

	public static string md5(string strToEncrypt)
	{
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(strToEncrypt);
		// hash bytes
		byte[] hashBytes = (new MD5CryptoServiceProvider()).ComputeHash(bytes);

		// Convert the hashed bytes to a string (base 16)
		string hashString = "";

		for (int i = 0; i < hashBytes.Length; i++)
		{
			// Each byte becomes two lowercase hex digits, so the 16 MD5 bytes give 32 characters.
			hashString += System.Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
		}

		return hashString.PadLeft(32, '0');
	}

	public static ControlMode defaultControlMode
	{
		get { return ControlMode.GYRO; }
	}

	public static string UUID
	{
		get { return "com.bribero.racing"; }

	}
}
