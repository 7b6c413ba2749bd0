// Stand-in for the Google Analytics for Unity plugin (GoogleAnalyticsV3, EventHitBuilder), written for running the game outside the app store: hits are recorded and logged, nothing is sent.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour {
    /// <summary>Every event hit this tracker got, as "category/action" or "category/action/label".</summary>
    public readonly List<string> Events = new List<string>();
    public bool SessionStarted { get; private set; }

    public void StartSession() {
        SessionStarted = true;
        Debug.Log("Analytics: session started");
    }

    public void LogEvent(EventHitBuilder builder) {
        string hit = builder.Category + "/" + builder.Action + (builder.Label != null ? "/" + builder.Label : "");
        Events.Add(hit);
        Debug.Log("Analytics event: " + hit);
    }
}

public class EventHitBuilder {
    internal string Category, Action, Label;

    public EventHitBuilder SetEventCategory(string category) { Category = category; return this; }
    public EventHitBuilder SetEventAction(string action) { Action = action; return this; }
    public EventHitBuilder SetEventLabel(string label) { Label = label; return this; }
}
