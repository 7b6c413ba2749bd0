/*
 * Deactivates this object in Awake when the current platform, as reported by ApplicationExt, has
 * its flag cleared. All four flags default to true, so the object stays active unless a matching
 * flag is turned off.
 */
using UnityEngine;

public class PlatformSpecificContent : MonoBehaviour
{
    public bool IPhoneEnabled = true;
    public bool AndroidEnabled = true;
    public bool WebPlayerEnabled = true;
    public bool EditorEnabled = true;

    private void Awake()
    { 
        if (IPhoneEnabled == false && ApplicationExt.IsIos())
        {
            Disable(); 
        }    
        if (AndroidEnabled == false && ApplicationExt.IsAndroid())
        {
            Disable(); 
        }
        if (WebPlayerEnabled == false && ApplicationExt.IsWebPlayer())
        {
            Disable(); 
        }   
        if (EditorEnabled == false && ApplicationExt.IsEditor())
        {
            Disable(); 
        }   
    }

    private void Disable()
    {
        gameObject.SetActive(false); 
    }
}
