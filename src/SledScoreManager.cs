/*
 * Keeps the race score and pickup count, both changed only by events from SledEvents.Instance
 * while the component is enabled. The Score setter also writes the value into TextScoreCounter.
 */
using UnityEngine;
using UnityEngine.UI;

public class SledScoreManager : MonoBehaviour {
    public Text TextScoreCounter;

    private int _score;
    private int _pickupCount = 0;

    private bool _eventsAdded = false;

    private void Awake() {
        // Each Awake overwrites this, so with several instances the last one to wake is the one
        // other code reaches.
        Singleton = this;
    }

    public static SledScoreManager Singleton { get; private set; } 

    public int Score {
        get {
            return _score;
        }
        set {
            _score = value;

            // The label is optional; without it only the field changes.
            if(TextScoreCounter != null) {
                TextScoreCounter.text = _score.ToString();
            }
        }
    }

    public int PickupCount {
        get {
            return _pickupCount;
        }
        set {
            _pickupCount = value;
        }
    }

    #region Event listeners
    void OnEnable() {
        AddListener();
    }

    void OnDisable() {
        RemoveListener();
    }

    private void AddListener() {
        // Stops a second subscription when OnEnable runs again without OnDisable in between.
        if(_eventsAdded) {
            return;
        }

        _eventsAdded = true;
        SledEvents.Instance.AddListener<OnPickupEvent>(OnPickup);
        SledEvents.Instance.AddListener<OnFinishEvent>(OnFinish);
        SledEvents.Instance.AddListener<OnResetScoreEvent>(OnResetScore);
    }

    private void RemoveListener() {
        _eventsAdded = false;
        SledEvents.Instance.RemoveListener<OnPickupEvent>(OnPickup);
        SledEvents.Instance.RemoveListener<OnFinishEvent>(OnFinish);
        SledEvents.Instance.RemoveListener<OnResetScoreEvent>(OnResetScore);
    }

    private void OnPickup(OnPickupEvent e) {
        // Goes through Score so the label refreshes, while the pickup count is raised directly
        // because it has no display.
        Score += e.Points;
        _pickupCount++;
    }

    private void OnFinish(OnFinishEvent e) {
        // Finish points add to the score without counting as a pickup.
        Score += e.Points;
    }

    private void OnResetScore(OnResetScoreEvent e) {
        Score = 0;
        _pickupCount = 0;
    }
    #endregion
}
