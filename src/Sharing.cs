/*
 * Sends text and an optional image path to Android's native share intent through EtceteraAndroid
 * with the chooser title "Share with"; IsIPad reports false.
 */
using UnityEngine;
using UnityEngine.UI;
using Prime31;

public static class Sharing 
{

	public static void NativeShare(string text, string pathToImage, Vector2 pos)
	{
		EtceteraAndroid.shareWithNativeShareIntent(text, string.Empty, "Share with", pathToImage);
	}

	public static void NativeShare(string text, Vector2 pos)
	{
		EtceteraAndroid.shareWithNativeShareIntent(text, string.Empty, "Share with", null);
	}

	public static bool IsIPad ()
	{
		return false;
	}
	
}
