/*
 * Emits SnowFlake children at most once every EmitRate seconds while emission is enabled. Each
 * flake gets a random speed, size, spin direction and lifetime, plus a reference back to this
 * system. EmiterType sets where a flake appears: in a Radius-wide strip around EmitPosition, at a
 * point from the LineEmitter, or anywhere on the screen in pixels. Start makes a sprite from the
 * drawing canvas texture or, if there is no canvas, from a snapshot of RenderTex. Every UI Image
 * in each new flake then shows that sprite.
 */
using UnityEngine;

public enum ParticleSystemEmiter
{
    Circle,
    Line,
    Screen
}

public class SnowFlakeSystem : MonoBehaviour 
{
    /// <summary>
    /// Each Vector2 range holds the minimum in x and the maximum in y for UnityEngine.Random.Range.
    /// </summary>
    public Vector2 LifeTime;
    public Vector2 VelocityMultiplyer;
    public Vector2 RotationVelocity;
    public float EmitRate;
    public float Radius;
    public Vector2 InitSize;

    public AnimationCurve SizeOverLifeTime;
    public AnimationCurve VelocityXOverTime;
    public AnimationCurve VelocityYOverTime;
    public AnimationCurve VelocityZOverTime;
    public AnimationCurve AlphaOverLifeTime;

    /// <summary>
    /// Set to this object's position in Start; only the Circle emitter reads it.
    /// </summary>
    public Vector3 EmitPosition { get; set; }

    public SnowFlake SnowFlakePrefab;

    public DrawableCanvasNew Canvas;

    //For Christmas tree Emmiter
    public RenderTexture RenderTex;

    public ParticleSystemEmiter EmiterType;
    public LineEmitter LineEmmiter;

    /// <summary>
    /// Time of the last emission; 0 means none yet, so the next Emit fires at once.
    /// </summary>
    float _time;

    Sprite _sprite;
    void Start()
    {
       
        EmitPosition = transform.position;
        _sprite = null;
        if (Canvas)
        {
            _sprite = new Sprite();
            _sprite = Sprite.Create(Canvas.Texture, new Rect(0, 0, Canvas.TextureWidth, Canvas.TextureHeight), Vector2.zero, 100);
        }
        else if (RenderTex)
        { 
            int _renderWidth = RenderTex.width;
            int _renderHeight = RenderTex.height;
            Texture2D image = new Texture2D(_renderWidth, _renderHeight, TextureFormat.ARGB32, false);
            // ReadPixels copies from the active render texture, so RenderTex is made active for
            // the copy and the active target is cleared afterwards.
            RenderTexture.active = RenderTex;
            image.ReadPixels(new Rect(0, 0, _renderWidth, _renderHeight), 0, 0);
            image.Apply();
            RenderTexture.active = null;

            _sprite  = new Sprite();
            _sprite = Sprite.Create(image, new Rect(0, 0, _renderWidth, _renderHeight), Vector2.zero, 100);
        }
    }

    bool _emit = true;
    public void EnableEmit(bool en)
    {
         
        _emit = en;
        // Zeroing _time makes the first flake appear on the next emitting frame instead of waiting
        // out EmitRate.
        _time = 0;
    }
    void Update()
    {
        if(!_emit)
        {
            return;
        }
        Emit();
    }

    void Emit()
    {
        // With EmitRate 0.2 and a last emission at 3.0 s, the next flake comes on the first frame
        // after 3.2 s.
        if (_time == 0 || Time.time - _time > EmitRate)
        {
            _time = Time.time;
            SnowFlake flake = Instantiate(SnowFlakePrefab);
            flake.transform.SetParent(transform, false);

            flake.transform.position = GetPosition();

            flake.Velocity = UnityEngine.Random.Range(VelocityMultiplyer.x, VelocityMultiplyer.y);
            flake.InitSize = UnityEngine.Random.Range(InitSize.x, InitSize.y);

            // The integer Range excludes its maximum, so sign is 0 or 1, and each flake has an
            // even chance to spin either way.
            int sign = UnityEngine.Random.Range(0, 2);

            flake.RotationVelocity = UnityEngine.Random.Range(RotationVelocity.x, RotationVelocity.y) * (sign == 0 ? -1 : 1);

            flake.System = this;

            flake.LifeTime = UnityEngine.Random.Range(LifeTime.x, LifeTime.y);

            UnityEngine.UI.Image[] imgs = flake.GetComponentsInChildren<UnityEngine.UI.Image>();
            // With no canvas and no render texture, _sprite stays null and the prefab's own images
            // are left unchanged.
            for(int i = 0; _sprite != null && i < imgs.Length; ++i)
            {
                imgs[i].sprite = _sprite;
            }
        }
    }

    private Vector3 GetPosition()
    {
        switch (EmiterType)
        {
            case ParticleSystemEmiter.Circle:

                // x falls within ±Radius/2, so Radius is the strip's full width; y and z stay at
                // EmitPosition.
                float x = UnityEngine.Random.Range(-0.5f, 0.5f) * Radius;

                return EmitPosition + new Vector3(x, 0, 0);

            case ParticleSystemEmiter.Line:
                return LineEmmiter.GetPosition();
                

            case ParticleSystemEmiter.Screen:
                // Pixel coordinates are used directly as the world position.
                float xScreen = UnityEngine.Random.Range(0f, (float)Screen.width);
                float yScreen = UnityEngine.Random.Range(0f, (float)Screen.height);
                return new Vector3(xScreen, yScreen, 0);


        }
        // Reached only for a value outside the three named emitter types.
        return Vector3.zero;
    }
}
