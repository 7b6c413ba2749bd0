/*
 * In the editor, clicking this object's button loads the UnlockWishWriterSuccess scene; in a
 * build, the object is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class PurchaseInEditor : MonoBehaviour
{
    private void Awake()
    {
        if( Application.isEditor )
        {
            GetComponent<Button>().onClick.AddListener( OnClick );
        }
        else
        {
            Destroy( gameObject );
        }
    }

    private void OnClick()
    {
        AppController.Instance.LoadScene( "UnlockWishWriterSuccess" );
    }
}
