/*
 * After a one-second pause, loads the scene chosen in the inspector.
 */
using System.Collections;
using UnityEngine;

public class Loader : MonoBehaviour
{
    #region Instance variables
    
    [SerializeField, SceneSelect] private string _nextScene;

    #endregion

	#region MonoBehaviour
	
    private IEnumerator Start()
    {
        yield return new WaitForSeconds(1.0f);
        Application.LoadLevel(_nextScene);
    }
	
	#endregion
}
