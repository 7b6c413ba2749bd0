/*
 * Drives one snowball of the stacking game. The ball stays inert while spawning, then reacts to
 * contacts from plain 2D physics, jelly reference points or triggers. A ball that touches an
 * in-stack ball within snowmanStacker.angleToStack of straight up joins the stack: it locks
 * rotations or makes bodies kinematic, then reports the new height and itself to the
 * SnowmanStacker. In one path, a contact that is too steep destroys the snowman instead. Touching
 * Ground marks the ball landed and sends OnEndStacking. Each frame the ball tracks its signed
 * angle to the ball it rests on and fades its child renderers in after stacking, and Stop freezes
 * it for EndGameAnimation.
 */
using System.Collections;
using UnityEngine;
using System.Text.RegularExpressions;

public class Snowball : MonoBehaviour
{
    public float colorChangeSpeed = 0.0005f;
    /// <summary>
    /// Set once this ball has joined the stack; other balls only stack onto a ball whose inStack is
    /// true.
    /// </summary>
    public bool inStack = false;
    /// <summary>
    /// True until OnSpawn; while set, Update does nothing, and jelly contacts involving a spawning
    /// ball are ignored.
    /// </summary>
    public bool spawning = true;
    public bool canSpawn = true;
    public Color colorNormal = Color.white;

    public bool Landed
    {
        get { return landed; }
        set { landed = value; }
    }

    /// <summary>
    /// When false, Start hides the child renderers at alpha 0 so they can fade in after stacking.
    /// </summary>
    public bool IsFirstBall = false;

    /// <summary>
    /// Stack position assigned through SetOrder, -1 until then; Update measures the angle only to a
    /// previous ball of lower order.
    /// </summary>
    private int order = -1;
    private bool landed = false;
    private bool blinking = false;
    private int blinkingTimes = 2;
    private float angleWithPreviousSnowball = 0;
    /// <summary>
    /// Holds the first Snowball contact seen by a stay callback; it is not cleared afterwards in
    /// this class.
    /// </summary>
    private GameObject previousSnowball;
    private JellySprite jSprite;
    private SnowmanStacker snowmanStacker;
    private Color colorWrongPlacement = new Color(0, 192 / 255f, 1f);

    /// <summary>
    /// isFadeIn starts the child fade in Update, and isFaded stops it once StartChildsFadeIn
    /// reports success.
    /// </summary>
    private bool isFadeIn;
    private bool isFaded;

    private Renderer[] _childRenderers;
    private bool[] _isChildsFadedIn;

    private UnityEngine.MeshRenderer _meshRenderer;

    private Color baseColor;
    private Color to;

    /// <summary>
    /// A single lerp factor shared by all child renderers, increased by deltaTime in each
    /// StartFadingIn call, so with three unfinished children it grows by three frame times per
    /// frame.
    /// </summary>
    private float fadeStatus;

    private void Awake()
    {
        jSprite = GetComponent<JellySprite>();
        // Finds the stacker by object name, so a scene without a GameObject named SnowmanStacker
        // fails here with a null reference.
        snowmanStacker = GameObject.Find("SnowmanStacker").GetComponent<SnowmanStacker>();
        _meshRenderer = GetComponent<UnityEngine.MeshRenderer>();
    }

    void Start()
    {

        // Colliders stay off until OnSpawn turns them on, so a ball that is still being placed
        // cannot collide.
        SetCollidersEnabled(false);

        colorWrongPlacement.a = 0.2f;

        baseColor = _meshRenderer.material.color;

        // The fade target keeps the base RGB and has alpha 1; SwitchOffChildRenderers uses the
        // same RGB with alpha 0.
        to = new Color(baseColor.r, baseColor.g, baseColor.b, 1);

        if (!IsFirstBall)
            SwitchOffChildRenderers(0);
    }

    private Vector2 v2End = Vector2.zero;
    private Vector2 v2Start = Vector2.zero;
    private Vector2 v2Up = Vector2.zero;
    private Vector2 v2CurrentToPreviousDirection = Vector2.zero;


    private bool _stopped;

    /// <summary>
    /// Used when the end animation takes over a ball; _stopped is never cleared in this class, so
    /// the freeze is permanent.
    /// </summary>
    public void Stop()
    {
        _stopped = true;
        jSprite.enabled = false;
    }

    void Update()
    {
        if (spawning || _stopped)
            return;

        if (previousSnowball != null)
        {
            Snowball snowball = previousSnowball.GetComponent<Snowball>();
            if (snowball != null && snowball.order < order)
            {
                // v2Up runs from the previous ball's centre vertically to this ball's height, so
                // the angle is measured against the vertical through the previous ball.
                v2End.x = previousSnowball.transform.position.x;
                v2End.y = transform.position.y;

                v2Start = previousSnowball.transform.position;
                v2Up = (v2End - v2Start);

                v2CurrentToPreviousDirection = transform.position - previousSnowball.transform.position;

                angleWithPreviousSnowball = Vector2.Angle(v2Up, v2CurrentToPreviousDirection);
                // Signed: directly above gives 0, up-right at 45 degrees gives 45, and up-left
                // gives -45.
                angleWithPreviousSnowball *= transform.position.x < previousSnowball.transform.position.x ? -1 : 1;
            }
        }

        if (isFadeIn && !isFaded)
        {
            isFaded = StartChildsFadeIn();
        }
    }

    //Say previous snowball
    void OnCollisionStay2D(Collision2D coll)
    {
        // Only the first Snowball-tagged contact is recorded; later contacts leave
        // previousSnowball unchanged.
        if (previousSnowball == null && coll.gameObject != null && coll.gameObject.tag == "Snowball")
        {
            previousSnowball = coll.gameObject;
        }
    }

    //Say previous snowball
    void OnJellyCollisionStay2D(JellySprite.JellyCollision2D jcollision)
    {
        Collision2D collision = jcollision.Collision2D;
        GameObject collidedSnowball = collision.gameObject;

        // Contacts without a JellySpriteReferencePoint are not jelly balls and are ignored.
        JellySpriteReferencePoint jReferencePoint = collidedSnowball.GetComponent<JellySpriteReferencePoint>();

        if (jReferencePoint == null)
            return;

        Snowball sBall = jReferencePoint.ParentJellySprite.GetComponent<Snowball>();

        if (spawning || (collidedSnowball.tag == "Snowball" && sBall.spawning))
            return;

        if (previousSnowball == null && collidedSnowball != null && collidedSnowball.tag == "Snowball")
        {
            // The contact is a reference point, so the stored object is its ParentJellySprite.
            previousSnowball = jcollision.Collision2D.gameObject.GetComponent<JellySpriteReferencePoint>().ParentJellySprite;
        }
    }

    //Declare collide with snowball stack
    void OnJellyCollisionEnter2D(JellySprite.JellyCollision2D jcollision)
    {
        Collision2D collision = jcollision.Collision2D;
        GameObject collidedSnowball = collision.gameObject;

        JellySpriteReferencePoint jReferencePoint = collidedSnowball.GetComponent<JellySpriteReferencePoint>();

        if (jReferencePoint == null)
            return;

        var sBall = jReferencePoint.ParentJellySprite.GetComponent<Snowball>();
        var jSprite = jReferencePoint.ParentJellySprite.GetComponent<JellySprite>();

        if (spawning || (collidedSnowball.tag == "Snowball" && sBall.spawning))
            return;

        // Landing on Ground reports the end of this drop once; landed prevents repeat reports.
        if (collidedSnowball.name == "Ground" && !landed)
        {
            landed = true;
            snowmanStacker.gameObject.SendMessage("OnEndStacking", this);
        }

        // After the snowman is destroyed, no further stacking is evaluated.
        if (snowmanStacker.snowman.IsDestroyed())
            return;

        // The first run of digits in each object name is parsed, and only the ball with the larger
        // number tries to stack onto the other; a name without digits makes int.Parse throw.
        if (collidedSnowball.tag == "Snowball" &&
            gameObject != jSprite.gameObject
            && int.Parse(Regex.Match(gameObject.name, @"\d+").Value) > int.Parse(Regex.Match(jSprite.gameObject.name, @"\d+").Value))
        {
            // Angle between world up and the vector from the other ball to this one: 0 when
            // directly on top, 90 when side by side.
            float angleBetweenSnowballs = Vector2.Angle(transform.position - jSprite.transform.position, Vector2.up);

            // The other ball must be the current top of the stack, this ball must not be stacked
            // yet, and the angle must be under angleToStack.
            if (sBall.inStack && !inStack && sBall.GetOrder() == snowmanStacker.snowman.GetTopSnowballOrder() && angleBetweenSnowballs < snowmanStacker.angleToStack)
            {
                // StackCounter + 1 > 1 holds exactly when StackCounter is above 0; at 0, the ball
                // below must already have landed.
                if (snowmanStacker.StackCounter + 1 > 1 || sBall.Landed)
                {
                    isFadeIn = true;
                  
                    SnowmanStackerCamera.instance.currTime = 0;

                    // _isPuffed limits the puff and the stacked sound to the first time this ball
                    // stacks.
                    if (!_isPuffed)
                    {
                        SpawnAndPlayPuff();
                        SFXManager.CallOnStackedBall(this);
                        _isPuffed = true;
                    }

                    inStack = true;

                    JellySprite thisJellySprite = gameObject.GetComponent<JellySprite>();

                    thisJellySprite.m_LockRotation = true;


                    jSprite.m_LockRotation = true;

                    // Reports the ball's top edge as centre y plus half its local y scale; for
                    // example, y 3 with scale 1 gives 3.5.
                    snowmanStacker.OnStackGrow(transform.position.y + transform.localScale.y / 2);
                    snowmanStacker.snowman.AddSnowball(gameObject);
                }
                
            }
        }
    }

    /// <summary>
    /// Only a change of value takes effect, and ChangeColor then receives the matching colour.
    /// </summary>
    public void SetCanSpawn(bool val)
    {
        if (canSpawn != val)
        {
            canSpawn = val;
            if (canSpawn)
                ChangeColor(colorNormal);
            else
                ChangeColor(colorWrongPlacement);
        }

    }

    //Collision Checks//
    #region COLLISIONS
    void OnCollisionEnter2D(Collision2D otherCollision2D)
    {
        GameObject other = otherCollision2D.gameObject;
        JellySprite jSprite = other.GetComponent<JellySprite>();
        Snowball sBallColl = other.GetComponent<Snowball>();

        if (snowmanStacker.snowman.IsDestroyed())
            return;

        // Whether the other object carries a JellySprite separates contacts with jelly balls from
        // contacts with rigid ones.
        if (jSprite != null)
        {
            if (other.tag == "Snowball")
            {
                float angleBetweenSnowballs = Vector2.Angle(transform.position - other.transform.position, Vector2.up);

                // Unlike the jelly-enter path, any in-stack ball is accepted here, not only the
                // top one, and a contact that is too steep destroys the snowman.
                if (sBallColl.inStack)
                {
                    if (angleBetweenSnowballs < snowmanStacker.angleToStack)
                    {
                        if (snowmanStacker.StackCounter + 1 > 1 || sBallColl.Landed)
                        {

                            inStack = true;

                            JellySprite thisJellySprite = gameObject.GetComponent<JellySprite>();

                            thisJellySprite.m_LockRotation = true;

                            jSprite.m_LockRotation = true;

                            snowmanStacker.OnStackGrow(transform.position.y + transform.localScale.y / 2);
                            snowmanStacker.snowman.AddSnowball(gameObject);
                            landed = true;
                        }
                    }
                    else
                    {
                        snowmanStacker.snowman.DestroySnowman();
                    }
                }
            }

            if (other.name == "Ground")
            {
                landed = true;
                snowmanStacker.gameObject.SendMessage("OnEndStacking", this);
            }
        }
        else
        {
            if (other.tag == "Snowball")
            {
                float angleBetweenSnowballs = Vector2.Angle(transform.position - other.transform.position, Vector2.up);

                // Rigid contacts also require this ball's mass to be under 110% of the other's:
                // 1.0 onto 0.95 passes against a limit of 1.045, but 1.1 onto 1.0 does not.
                if (angleBetweenSnowballs < snowmanStacker.angleToStack
                    && gameObject.GetComponent<Rigidbody2D>().mass < other.GetComponent<Rigidbody2D>().mass * 1.1f && sBallColl != null && sBallColl.inStack)
                {
                    if (snowmanStacker.StackCounter + 1 > 1 || sBallColl.Landed)
                    {
                        inStack = true;

                        // Both bodies become kinematic, which fixes them in place instead of
                        // locking jelly rotation.
                        gameObject.GetComponent<Rigidbody2D>().isKinematic = true;
                        other.GetComponent<Rigidbody2D>().isKinematic = true;
                        snowmanStacker.OnStackGrow(transform.position.y + transform.localScale.y / 2);
                        snowmanStacker.snowman.AddSnowball(gameObject);
                    }
                }
            }

            if (other.name == "Ground")
            {
                landed = true;
                snowmanStacker.gameObject.SendMessage("OnEndStacking", this);

                // After destruction, a ball reaching the ground is frozen: its JellySprite and, if
                // present, its Rigidbody2D become kinematic.
                if (snowmanStacker.snowman.IsDestroyed())
                {
                    JellySprite thisJSprite = gameObject.GetComponent<JellySprite>();
                    thisJSprite.SetKinematic(true, false);

                    Rigidbody2D super = gameObject.GetComponent<Rigidbody2D>();
                    if (super != null)
                    {
                        super.isKinematic = true;
                    }
                }
            }
        }
    }

    void OnTriggerEnter2D(Collider2D otherCollision2D)
    {
        GameObject other = otherCollision2D.gameObject;
        JellySprite jSprite = other.GetComponent<JellySprite>();
        Snowball sBallColl = other.GetComponent<Snowball>();

        // Trigger contacts follow the same angle and counter rules but do not call AddSnowball;
        // the height reaches the stacker through SendMessage.
        if (other.tag == "Snowball")
        {
            float angleBetweenSnowballs = Vector2.Angle(transform.position - other.transform.position, Vector2.up);

            if (angleBetweenSnowballs < snowmanStacker.angleToStack
                && sBallColl != null && sBallColl.inStack)
            {
                if (snowmanStacker.StackCounter + 1 > 1 || sBallColl.Landed)
                {
                    inStack = true;

                    if (jSprite != null)
                    {
                        JellySprite thisJellySprite = gameObject.GetComponent<JellySprite>();

                        thisJellySprite.m_LockRotation = true;
                        jSprite.m_LockRotation = true;
                    }

                    snowmanStacker.gameObject.SendMessage("OnStackGrow", transform.position.y + transform.localScale.y / 2);
                }
            }
        }

        if (other.name == "Ground")
        {
            landed = true;
            // A trigger contact with Ground also plays the destroyed-ball sound before ending the
            // drop.
            SFXManager.CallOnDestroyedBall(this);
            snowmanStacker.gameObject.SendMessage("OnEndStacking", this);
        }
    }
    #endregion

    public float GetAngleWithPreviousSnowball()
    {
        return angleWithPreviousSnowball;
    }

    public int GetOrder()
    {
        return order;
    }

    public void SetOrder(int order)
    {
        this.order = order;
    }


    private bool _isPuffed;

    /// <summary>
    /// Ends the spawning phase: turns on the colliders that Start disabled and lets Update and
    /// collision handling run.
    /// </summary>
    public void OnSpawn()
    {
        ChangeColor(colorNormal);
        spawning = false;
        SetCollidersEnabled(true);
    }



    /// <summary>
    /// Destroys the ball after destroyDelay seconds, 0.1 by default, with a puff at its position.
    /// </summary>
    public void OnWrongSpawn(float destroyDelay = 0.1f)
    {
        ChangeColor(colorNormal);
        StartCoroutine(SpawnPuff(destroyDelay));
    }

    private IEnumerator SpawnPuff(float waitTime)
    {

        yield return new WaitForSeconds(waitTime);

        SpawnAndPlayPuff();
        Destroy(gameObject);
    }

    /// <summary>
    /// The tag is copied to every reference point, since jelly contacts arrive on those child
    /// objects and the handlers compare their tag.
    /// </summary>
    public void SetTag(string tag)
    {
        gameObject.tag = tag;
        var list = GetComponent<JellySprite>().ReferencePoints;

        foreach (var item in list)
        {
            item.GameObject.tag = tag;
        }

    }

    public void SetCollidersTrigger(bool isTrigger)
    {
        var list = GetComponent<JellySprite>().ReferencePoints;

        foreach (var item in list)
        {
            item.Collider2D.isTrigger = isTrigger;
        }
    }

    public void SetCollidersEnabled(bool enabled)
    {
        var list = GetComponent<JellySprite>().ReferencePoints;

        foreach (var item in list)
        {
            item.Collider2D.enabled = enabled;
        }
    }

    /// <summary>
    /// A call made while a blink is running is ignored; its count is not queued.
    /// </summary>
    public void StartBlinking(int times)
    {
        if (!blinking)
        {
            blinking = true;
            blinkingTimes = times;
            StartCoroutine(Blink());
        }
    }

    private IEnumerator Blink()
    {
        for (var i = 0; i < blinkingTimes; i++)
        {
            yield return new WaitForSeconds(0.25f);
            yield return new WaitForSeconds(0.25f);
        }
        blinking = false;
    }

    public ParticleSystem _puff;
    public Transform _puffPosition;

    private void SpawnAndPlayPuff()
    {
        // Each call creates a new puff instance from the _puff prefab at _puffPosition.
        GameObject obj = Instantiate(_puff.gameObject, _puffPosition.position, Quaternion.identity) as GameObject;

        obj.GetComponent<ParticleSystem>().Play();
    }

    private void ChangeColor(Color newColor)
    {
    }

    private IEnumerator ColorTween(Color startColor, Color targetColor, float colorChangeSpeed)
    {
        while (GetComponent<MeshRenderer>().material.color.a != targetColor.a)
        {
            GetComponent<MeshRenderer>().material.color = Color.Lerp(startColor, targetColor, colorChangeSpeed * Time.deltaTime);
            yield return null;
        }
    }

    private bool StartChildsFadeIn()
    {
        var fadeSuccess = false;

        for (int i = 0; i < _childRenderers.Length; i++)
        {
            // Only the last child's result is kept, so the fade counts as done when the last
            // renderer in the list reaches the target alpha.
            fadeSuccess = StartFadingIn((_childRenderers[i]), ((_childRenderers[i]).material.color), to);
        }

        return fadeSuccess;
    }

    private bool StartFadingIn(Renderer renderer, Color from, Color to)
    {

        // Completion is an exact alpha comparison; a renderer already at the target is left
        // untouched and reports true.
        if(renderer.material.color.a != to.a)
        {
            fadeStatus += Time.deltaTime;

            renderer.material.color = Color.Lerp(from, to, fadeStatus);
        }
        else
        {
            return true;
        }

        return false;
    }

    private Renderer[] GetChildObjects()
    {
        return GetComponentsInChildren<Renderer>();
    }

    public void SwitchOffChildRenderers(int alphaValue)
    {
        // Caches the renderer list that StartChildsFadeIn uses, so it must run before a fade
        // starts; this object's own renderer is in the list and is skipped.
        _childRenderers = GetChildObjects();

        for (int i = 0; i < _childRenderers.Length; i++)
        {
            if (_childRenderers[i].gameObject != gameObject)
            {
                // alphaValue is an int, so only whole values such as 0 for hidden or 1 for opaque
                // can be set.
                _childRenderers[i].material.color = new Color(baseColor.r, baseColor.g, baseColor.b, alphaValue);
            }
        }
    }

}
