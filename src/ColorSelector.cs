/*
 * Reports the colour, brush size and texture of the active ColorButton in a toggle group, with
 * fallbacks when none can be read.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ColorSelector : MonoBehaviour
{
    public ColorButton DefaultColorButton;
    public ToggleGroup Toggle;

    private Toggle _first;

    public Color Color
    {
        get
        {
            var col = GetColor();
            if (!col)
            {
                return Color.white;
            }

            return col.Color;
        }
    }

    public int BrushSize
    {
        get
        {
            var col = GetColor();
            if (!col)
            {
                return 0;
            }

            return col.Brushsize;
        }
    }

	// Use this for initialization
	void Start () {
        // Stores the first toggle active at start, which GetColor falls back to. First throws if
        // no toggle is active at this point.
        _first = Toggle.ActiveToggles().First();
    }

    public Texture GetTexture()
    {
        var col = GetColor();
        if (!col)
        {
            return null;
        }

        return col.Texture;
    }

    ColorButton GetColor()
    {
        // First throws when no toggle is active, so an empty group lands in the catch and yields
        // DefaultColorButton.
        try
        {
            var first = Toggle.ActiveToggles().First();
            if (!first)
            {
                return _first.GetComponent<ColorButton>();
            }
            return first.GetComponent<ColorButton>();
        }
        catch (Exception)
        {
            return DefaultColorButton;
        }
        
    }
}
