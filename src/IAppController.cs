/// <summary>
/// What scene objects call to change scene: the AppController itself, or a loader that hands on to it.
/// </summary>
public interface IAppController {
    void LoadScene(string scene);
}
