/*
 * Every frame, and in the editor too, places each Buttons[i] ButtonDistance from CenterPoint,
 * turned ButtonStartAngle + i*ButtonSpace degrees about its forward axis; with 90 and 20, i = 2
 * sits at 130°.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CMAssetSelector : MonoBehaviour
{
	public Transform CenterPoint;
	public GameObject[] Buttons;
	[Range(0,350)]
	public int ButtonStartAngle = 90;
	[Range(10,90)]
	public int ButtonSpace=20;
	[Range(10,1000)]
	public int ButtonDistance=200;

	void Update() {
		for(int i =0; i< Buttons.Length; i++){
			Buttons[i].transform.localPosition =
					CenterPoint.localPosition + 
					Quaternion.AngleAxis( ButtonStartAngle + (i * ButtonSpace), CenterPoint.forward)*(CenterPoint.right* ButtonDistance);
		}
	}
}
