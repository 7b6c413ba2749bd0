using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the texture the player draws into and shows it on ImageToRender. The texture is made in
/// Awake (or on first use), so other objects can build sprites from it in Start; those sprites share
/// the same Texture2D, so later painting shows through them.
/// </summary>
public class DrawableCanvasNew : MonoBehaviour
{
    public int TextureWidth = 1024;
    public int TextureHeight = 1024;

    [SerializeField]
    private Image _imageToRender;

    private Texture2D _texture;

    public Texture2D Texture
    {
        get
        {
            if (_texture == null)
            {
                CreateTexture();
            }
            return _texture;
        }
    }

    /// <summary>
    /// Setting a new image shows the canvas texture on it.
    /// </summary>
    public Image ImageToRender
    {
        get { return _imageToRender; }
        set
        {
            _imageToRender = value;
            ShowTexture();
        }
    }

    void Awake()
    {
        if (_texture == null)
        {
            CreateTexture();
        }
        ShowTexture();
    }

    /// <summary>
    /// The canvas starts fully transparent.
    /// </summary>
    private void CreateTexture()
    {
        _texture = new Texture2D(TextureWidth, TextureHeight, TextureFormat.ARGB32, false);
        _texture.SetPixels(new Color[TextureWidth * TextureHeight]);
        _texture.Apply();
    }

    private void ShowTexture()
    {
        if (!_imageToRender)
        {
            return;
        }
        _imageToRender.sprite = Sprite.Create(Texture, new Rect(0, 0, TextureWidth, TextureHeight), Vector2.zero, 100f);
    }
}
