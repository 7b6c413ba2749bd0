/*
 * Shows one cookie sprite at a time. It points CookieMaker's bounds, the SpriteRenderer material
 * and the eraser at the selected cookie, and shows StartCookie at Start.
 */
using UnityEngine;

public class CookieSelector : MonoBehaviour
{
	public SpriteRenderer [] Cookies;
	public Texture2D [] CookiesTextures;
	public Texture2D [] CookiesMasks;
	public int StartCookie;
	public CookieMaker CookieMaker;
	public EraserTextureSetter Eraser;
	private Material _material;
	private int _lastCookie = -1;

	void Start () {
		_material = GetComponent<SpriteRenderer>().material;
		SwithCookieOn (StartCookie);
	}

	/// <summary>
	/// CookiesTextures and CookiesMasks must have an entry at every index valid for Cookies.
	/// _lastCookie starts at -1, so the first call hides nothing.
	/// </summary>
	public void SwithCookieOn (int number) {
		if (number < 0 || number >= Cookies.Length) {
			Debug.LogError ("Invalid cookie number");
			return;
		}
		
		if(_lastCookie >= 0) {
			Cookies [_lastCookie].gameObject.SetActive (false);
		}
		
		Cookies [number].gameObject.SetActive (true);
		var currentCookies = Cookies[number];
        CookieMaker.CookieBounds = currentCookies;
        // _Shift packs the cookie's world bounds as (min x, min y, width, height).
        _material.SetVector ("_Shift", new Vector4 (currentCookies.bounds.min.x, currentCookies.bounds.min.y, currentCookies.bounds.size.x, currentCookies.bounds.size.y));
		_material.SetTexture ("_CookieTex", CookiesTextures [number]);
		_material.SetTexture ("_AlphaTex", CookiesMasks [number]);
		Eraser.SetTexture (currentCookies, CookiesTextures [number]);
		_lastCookie = number;
	}
}
