using UnityEngine;
using UnityEngine.UI;

public class PurchaseText : MonoBehaviour
{

	// Use this for initialization
	void Awake()
	{
		// Overwrites whatever text the Text component was given in the scene, every time it wakes.
		GetComponent<Text>().text = "Unlock in the Play Store";
	}
}
