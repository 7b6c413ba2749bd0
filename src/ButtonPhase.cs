/// <summary>
/// The face maker's steps; Start, Camera and Photo are consecutive, as ButtonManager steps back by one.
/// </summary>
public enum ButtonPhase {
    Start,
    Camera,
    Photo,
    Back,
    Switch
}
