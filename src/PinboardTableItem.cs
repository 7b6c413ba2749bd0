/*
 * Drives one pinboard item. When enabled, it hides itself unless the badge in UnlockedBy is owned,
 * starts a floating motion once that badge's seen state is 1, and pulses a glow image. The glow
 * keeps the offset it had from the item at enable time, so it follows the item while floating.
 * Items whose UnlockedBy is None skip the badge check and always glow.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;


public class PinboardTableItem : MonoBehaviour
{

    public Image TargetImage;
    public GameObject Shade;
    public GalleryType UnlockedBy;
    public GalleryType WillUnlock;
    public Image Glow;

    public float HoverSpeed = 1.0f;
    public float Height = 1.0f;
    public float PulseSpeed = 0.5f;
    public float Delay = 1.0f;
    
    private RectTransform _rectTransform;
    private float _startY;

    private Vector2 offset;
    private RectTransform _glowTransform;

    void Awake()
    {
        _rectTransform = (RectTransform) transform;
        _glowTransform = Glow.GetComponent<RectTransform>();
        //Save starting position, before any hovering raises the item
        _startY = _rectTransform.anchoredPosition.y;
    }

    void OnEnable()
    {
        // The offset is measured on every enable so the glow moves with the item without drifting
        // from its laid-out position.
        offset = _glowTransform.anchoredPosition - _rectTransform.anchoredPosition;

        if (UnlockedBy != GalleryType.None)
        {
            var profileInfo = AppController.Instance.Profiles.GetCurrentProfile();

            if (AppController.Instance.Profiles.HasBadge(UnlockedBy))
            {
                // Badges and SeenBadgeState are filled together, so the badge's index in one list
                // also finds its seen state in the other.
                var unlockedBy = profileInfo.SeenBadgeState[profileInfo.Badges.IndexOf(UnlockedBy)];

                //Start Hovering if the Item has been seen before 
                if (unlockedBy == 1)
                    StartHoverMode();
            }
            else
            {
                //Hide this elements when it's not unlocked
                gameObject.SetActive(false);
                // The shade and glow are separate objects, so they are hidden too, and the return
                // skips the glow coroutine for a locked item.
                Shade.SetActive(false);
                Glow.gameObject.SetActive(false);
                return;
            }
        }

        StartCoroutine(GlowImage());
    }

    public void StartHoverMode()
    {
        //Called when hovering is possible
        StartCoroutine(Hover());
    }

    private IEnumerator Hover()
    {
        var t = 0f;
        var _halfPi = Mathf.PI / 2.0f;

        while (true)
        {
            // t grows by 2 per second.
            t += Time.deltaTime / 0.5f;
            //Buoyancy function
            var pos = _rectTransform.anchoredPosition;
            // The position is a sine swing plus a constant lift of half pi times Height, so with
            // Height 1 the item floats between about 0.57 and 2.57 above its start.
            pos.y = _startY + Mathf.Sin(HoverSpeed * t) * Height + _halfPi * Height;
            _rectTransform.anchoredPosition = pos;

            _glowTransform.anchoredPosition = pos + offset;
            yield return null;
        }
    }

    private IEnumerator GlowImage()
    {
        var c = Color.white;
        c.a = 0;

        //Timer
        var t = 0f;
        Glow.color = c;
        // The glow stays fully transparent for Delay seconds before it starts pulsing.
        yield return new WaitForSeconds(Delay);
        

        while (true)
        {
            t += Time.deltaTime * PulseSpeed;

            // PingPong bounces alpha between 0 and 1, so with PulseSpeed 0.5 each rise or fall
            // takes two seconds.
            c.a = Mathf.PingPong(t, 1);
            Glow.color = c;
            yield return null;
        }
    }
}
