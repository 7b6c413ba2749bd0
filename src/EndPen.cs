/*
 * Once profile progress reaches 7, shows the Pens one at a time in an endless loop: after 10
 * seconds a randomly chosen pen's child sprite fades in over about a second, stays for 6 seconds,
 * then fades out and is deactivated. ShowPen and TurnOff start each other and share index, so the
 * fade-out acts on the pen that was just shown.
 */
using UnityEngine;
using System.Collections;

public class EndPen : MonoBehaviour 
{
	public Transform[] Pens;

	int index = -1;

	// Use this for initialization
	void Start () {
		for (int i = 0; i < Pens.Length; i++)
			Pens[i].gameObject.SetActive (false);

		if (AppController.Instance.Profiles.GetProgress () < 7)
			return;
				
		StartCoroutine (ShowPen());
	}

	IEnumerator ShowPen()
	{
		yield return new WaitForSeconds (10);

		// Because index starts at -1, the first pick can be any pen; each later pick avoids the
		// pen shown last, unless there is only one pen.
		index = GetRandom (index);
		Pens [index].gameObject.SetActive (true);

		Color color = Color.white;
		color.a = 0;

		var image = Pens [index].gameObject.GetComponentInChildren<SpriteRenderer> ();
		image.color = color;

		float timer = 0;

		while (timer < 1) {
			timer += Time.deltaTime;
			color.a = timer;
			image.color = color;
			yield return 0;
		}

		StartCoroutine (TurnOff());
	}

	IEnumerator TurnOff()
	{
		yield return new WaitForSeconds (6);

		Color color = Color.white;
		color.a = 0;

		var image = Pens [index].gameObject.GetComponentInChildren<SpriteRenderer> ();
		image.color = color;

		float timer = 1;

		while (timer > 0) {
			timer -= Time.deltaTime;
			color.a = timer;
			image.color = color;
			yield return 0;
		}

		Pens [index].gameObject.SetActive (false);

		StartCoroutine (ShowPen());
	}

	int GetRandom(int notThisNumber)
	{
		int myValue = UnityEngine.Random.Range (0, Pens.Length);        

		while (myValue == notThisNumber && Pens.Length > 1)
		{
			myValue = UnityEngine.Random.Range (0, Pens.Length);    
		}

		return myValue;
	}
}
