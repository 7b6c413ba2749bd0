using UnityEngine;

/// <summary>
/// A trigger on the sled track: a pickup, the finish gate or the end of the track. When the sled
/// enters it, it raises its event through SledEvents; a pickup also hides itself.
/// </summary>
public class SledTrigger : MonoBehaviour
{
    public enum TriggerKind
    {
        Pickup,
        Finish,
        GameEnd
    }

    public TriggerKind Kind;

    [Tooltip("The score a pickup or the finish adds")]
    public int Points;

    /// <summary>
    /// The sled has several colliders, so one pass can report several entries; only the first
    /// counts until the trigger is enabled again or the level is retried or continued.
    /// </summary>
    private bool _entered;

    private void OnEnable()
    {
        _entered = false;
        SledEvents.Instance.AddListener<OnRetryEvent>(OnRetry);
        SledEvents.Instance.AddListener<OnContinueEvent>(OnContinue);
    }

    private void OnDisable()
    {
        SledEvents.Instance.RemoveListener<OnRetryEvent>(OnRetry);
        SledEvents.Instance.RemoveListener<OnContinueEvent>(OnContinue);
    }

    private void OnRetry(OnRetryEvent e)
    {
        _entered = false;
    }

    private void OnContinue(OnContinueEvent e)
    {
        _entered = false;
    }

    /// <summary>
    /// Only the sled counts: a collider on an object with a Sledge, or under one.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (_entered || other == null || other.GetComponentInParent<Sledge>() == null)
            return;

        _entered = true;

        switch (Kind)
        {
            case TriggerKind.Pickup:
                // Hidden before the event, so a handler sees the pickup already taken.
                gameObject.SetActive(false);
                SledEvents.Instance.Raise(new OnPickupEvent { Points = Points });
                break;
            case TriggerKind.Finish:
                SledEvents.Instance.Raise(new OnFinishEvent { Points = Points });
                break;
            case TriggerKind.GameEnd:
                SledEvents.Instance.Raise(new OnGameEndTriggerEvent());
                break;
        }
    }
}
