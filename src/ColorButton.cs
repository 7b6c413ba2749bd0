using UnityEngine;

/// <summary>
/// Sits on each colour Toggle and holds what ColorSelector reports for it: the ink colour, the
/// brush size (a percentage; CookieMaker divides it by 100, SnowMaker by 1000) and the brush
/// texture.
/// </summary>
public class ColorButton : MonoBehaviour
{
    public Color Color = Color.white;
    public int Brushsize = 50;
    public Texture Texture;
}
