/*
 * Drives the snow-drawing screen by passing brush and eraser choices from the ColorSelector to the
 * DrawToTexture line manager. At start it hides the finish button, pans the background up and,
 * after the frame ends, applies the selector's current texture, colour and size. The brush and
 * eraser buttons play a sound and apply the switch at the end of the frame. ToMainMenu only
 * reveals the finish button, and ProceedSecondStage pans the background down.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class SnowMaker : MonoBehaviour 
{
    public const string TAG_DRAWABLE = "Drawable";
    public GameObject DrawableCanvasGo;
    public GameObject SnowflakeGameObject;

    public DrawableCanvasNew Canvas;

    public int TextureSnowflakeWidth = 1024;
    public int TextureSnowflakeHeight = 1024;

    public ColorSelector ColorSelector;
    public FadeCanvasGroup Fade;
    public BackgroundPanning BgPanning;

    public DrawToTexture LineManager;
    public GameObject FinishButton;


    void Start()    
    {
        FinishButton.SetActive(false);
        StartCoroutine(Wait());
        BgPanning.PanUp();
    }
    IEnumerator Wait()
    {
        // Resuming at the end of the frame means the first colour is applied after this frame's
        // Start and Update calls have run.
        yield return new WaitForEndOfFrame();
        OnColorChanged();
        yield return null;
    }

    public void ToMainMenu()
    {
        FinishButton.SetActive(true);

    }

    public void OnColorChanged()
    {
        LineManager._erase = false;
        LineManager.ChangeTexture(ColorSelector.GetTexture());
        LineManager.color = ColorSelector.Color;
        // The brush size is divided by 1000 to get the line radius; for example, a size of 25
        // gives 0.025.
        LineManager._radius = ColorSelector.BrushSize / 1000.0f;
        SFXManager.CallOnDroppedBall(this);

    }
    public void OnEraserSwitch()
    {
        LineManager._erase = true;
        LineManager._radius = ColorSelector.BrushSize / 1000.0f;
    }

    public void OnEraserButtonSwitch()
    {
        SFXManager.CallOnStackedBall(this);
        

        StartCoroutine(DelayOnSwitch(true));
    }

    public void OnBrushButtonSwitch()
    {
        SFXManager.CallOnStackedBall(this);


        StartCoroutine(DelayOnSwitch(false));
    }

    IEnumerator DelayOnSwitch(bool erase)
    {
        yield return new WaitForEndOfFrame();
        LineManager._erase = erase;
        // Only switching back to the brush resets the colour; the eraser leaves the last colour in
        // place.
        if(!erase)
        {
            LineManager.color = ColorSelector.Color;
        }
        LineManager._radius = ColorSelector.BrushSize / 1000.0f;
        yield return null;
    }

    public void OnGameEnd()
    {
      

    }

    public void ProceedSecondStage()
    {
        BgPanning.PanDown();
    }

    IEnumerator SecondStage()
    {
        yield return new WaitForEndOfFrame();
        InkManager.Instance.ClearAll();
        InkManager.Instance.SetInk(BrushType.icing);
        yield return null;
    }

}
