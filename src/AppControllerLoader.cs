/*
 * Makes sure an AppController exists, reusing one already in the scene or instantiating the
 * prefab, and forwards LoadScene calls to it.
 */
using UnityEngine;

using Object = UnityEngine.Object;

public class AppControllerLoader : MonoBehaviour, IAppController {
    [SerializeField] private AppController _controllerPrefab;

    private IAppController _appController;

    void Awake() {
        var controller = Object.FindObjectOfType<AppController>();
        
        if(controller == null) {
            controller = Object.Instantiate(_controllerPrefab);
            // Keeps the prefab's name without Unity's clone suffix and moves the object to the top
            // of the hierarchy.
            controller.name = _controllerPrefab.name;
            controller.transform.SetAsFirstSibling();
        }

        _appController = controller;
    }

    public void LoadScene(string scene) {
        _appController.LoadScene(scene);
    }
}
