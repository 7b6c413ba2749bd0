/*
 * Activates one of two object groups and deactivates the other, starting with InitScene in Awake.
 */
using UnityEngine;

public class SceneSwitcher : MonoBehaviour
{
    public GameObject[] ObjectsForScene0;
    public GameObject[] ObjectsForScene1;
    

    public int InitScene;

    private void Awake()
    {
        SwitchToScene(InitScene);
    }

    public void SwitchToScene(int scene)
    {
        // Any scene number other than 0, including negative ones, selects ObjectsForScene1.
        if (scene == 0)
        {
            EnableObjects(ObjectsForScene0, true);
            EnableObjects(ObjectsForScene1, false);
        }
        else
        {
            EnableObjects(ObjectsForScene0, false);
            EnableObjects(ObjectsForScene1, true);
        }
    }

    private void EnableObjects(GameObject[] obj, bool enable)
    {
        for (var i = 0; i < obj.Length; i++)
        {
            // Empty slots in the arrays are skipped.
            if (obj[i] != null)
            { 
                obj[i].SetActive(enable);
            }
        }
    }
}
