/// <summary>
/// Base of the events raised through SledEvents; each event type is its own channel.
/// </summary>
public abstract class SledEvent
{
}

/// <summary>The sled stopped or timed out before the gate.</summary>
public class OnFailEvent : SledEvent
{
}

/// <summary>The score and pickup count go back to zero (on a retry).</summary>
public class OnResetScoreEvent : SledEvent
{
}

/// <summary>The racer moves on to set up the next attempt after a finish.</summary>
public class OnContinueEvent : SledEvent
{
}

/// <summary>The current level is started again.</summary>
public class OnRetryEvent : SledEvent
{
}

/// <summary>The sled reached the end-of-track trigger.</summary>
public class OnGameEndTriggerEvent : SledEvent
{
}

/// <summary>The sled took a pickup worth Points.</summary>
public class OnPickupEvent : SledEvent
{
    public int Points;
}

/// <summary>The sled passed the finish gate, worth Points.</summary>
public class OnFinishEvent : SledEvent
{
    public int Points;
}
