using UnityEngine;

/// <summary>
/// Gives the cookie maker's eraser ink the bare cookie texture, laid over the cookie sprite's
/// world bounds as CookieSelector does for the cookie, so erasing shows the plain cookie.
/// </summary>
public class EraserTextureSetter : MonoBehaviour {
    [SerializeField] private Material _eraserMaterial;

    public void SetTexture(SpriteRenderer cookie, Texture2D cookieTex) {
        var bounds = cookie.bounds;
        _eraserMaterial.SetVector("_Shift", new Vector4(bounds.min.x, bounds.min.y, bounds.size.x, bounds.size.y));
        _eraserMaterial.SetTexture("_CookieTex", cookieTex);
    }
}
