/*
 * Keeps the ordered list of snowball objects that form one snowman, recording each ball's position
 * and scale when it is added and parenting it under this object. While the stack is non-empty and
 * not destroyed, Update switches the lower balls to kinematic bodies and sums the balls' angles
 * into a scrollbar and a text readout. DestroySnowman sets every ball loose, optionally pushes it,
 * and sends GameEnd to the SnowmanStacker object once, until Clear resets the flag.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Snowman is composed of several Snowballs.
/// This class is for organization purpose only
/// Like a container for easy access of snowman status,
/// which is snowballs, and position and size
/// </summary>
public class Snowman : MonoBehaviour
{
	/// <summary>
	/// Compared against ball counts, not distances: with 1, the per-frame physics pass starts once
	/// two balls are stacked and leaves out only the top ball.
	/// </summary>
	private float DISABLE_PHYSICS_OFFSET_TOLERANCE = 1f;
	/// <summary>
	/// Balance angle that maps to either end of the feedback bar: +45 gives 1.0 and -45 gives 0.0.
	/// </summary>
	private float FALL_ANGLE = 45f;

	/// <summary>
	/// Also set directly by SnowmanStacker.GameEnd; while true, Update does nothing and
	/// DestroySnowman returns at once.
	/// </summary>
	public bool destroyed;

	private float currentBalanceAngle;

	public readonly List<Vector3> SnowballPosition = new List<Vector3>();
	public List<GameObject> snowballs = new List<GameObject>();
	public List<Vector3> SnowBallScales = new List<Vector3>();

	/// <summary>
	/// Snowman parts management
	/// </summary>
	public void AddSnowball(GameObject snowball)
	{
		if (snowballs.Contains(snowball))
			return;

		snowballs.Add(snowball);
		SnowballPosition.Add(snowball.transform.position);
		SnowBallScales.Add(snowball.transform.localScale);

		// Only balls stacked on top of the first one get a kinematic centre and frozen rotation;
		// the base ball keeps its own physics settings.
		if (snowballs.Count > 1)
		{
			JellySprite jellyComponent = snowball.GetComponent<JellySprite>();
			jellyComponent.m_CentralBodyKinematic = true;
			jellyComponent.m_LockRotation = true;
			jellyComponent.CentralPoint.Body2D.freezeRotation = true;
		}

		snowball.transform.parent = transform;
	}

	public void Clear()
	{
		snowballs.Clear();
		SnowballPosition.Clear();
		SnowBallScales.Clear();
		destroyed = false;
	}

	public int SnowballCount()
	{
		return snowballs.Count;
	}

	public void DestroySnowman()
	{
		DestroySnowman(Vector2.zero);
	}

	public void DestroySnowman(Vector2 force)
	{
		if (destroyed)
			return;

		Debug.Log("DestroySnowman");

		for (int j = 0; j < snowballs.Count; j++)
		{
			JellySprite jelly = snowballs[j].GetComponent<JellySprite>();
			jelly.m_AttachNeighbors = false;
			jelly.m_GravityScale = 1.0f;
			jelly.m_Drag = 1.0f;

			jelly.Reset(jelly.gameObject.transform.position,
				jelly.gameObject.transform.rotation.eulerAngles);
			jelly.m_LockRotation = false;
			jelly.UpdateRotationLock();

			jelly.InitMass();
			foreach (var point in jelly.ReferencePoints)
			{
				point.SetKinematic(false);
				point.Body2D.freezeRotation = false;
			}

			// A zero vector, as passed by the parameterless overload, skips the push.
			if (force != Vector2.zero)
				jelly.AddForce(force);
		}

		// Sent once, after every ball has been set loose.
		GameObject.Find("SnowmanStacker").SendMessage("GameEnd");
		destroyed = true;
	}

	public bool IsDestroyed()
	{
		return destroyed;
	}

	public GameObject GetTopSnowball()
	{
		return snowballs.Count > 0 ? snowballs[snowballs.Count - 1] : null;
	}

	public int GetTopSnowballOrder()
	{
		return snowballs.Count > 0 ? snowballs[snowballs.Count - 1].GetComponent<Snowball>().GetOrder() : -1;
	}

	/// <summary>
	/// Regular checks
	/// </summary>
	private void Update()
	{
		if (snowballs.Count > 0 && !destroyed)
		{
			UpdateSnowballsPhysics();
			UpdateStackAngle();
		}
	}

	/// <summary>
	/// Some physics magic to give stack a feeling of gravity
	/// </summary>
	private void UpdateSnowballsPhysics()
	{
		if (snowballs.Count > DISABLE_PHYSICS_OFFSET_TOLERANCE)
		{
			for (int i = 0; i < snowballs.Count; i++)
			{
				GameObject snowball = snowballs[i];
				Snowball snowballInteraction = snowball.GetComponent<Snowball>();
				JellySprite jellyComponent = snowball.GetComponent<JellySprite>();
				// True only for a ball with a Snowball component at index Count - 1, the top of
				// the stack, which is then left alone. With four balls, indices 0 to 2 are changed
				// and index 3 is skipped.
				bool snowballShouldBeKinematic = (snowballInteraction != null && i >= (snowballs.Count - DISABLE_PHYSICS_OFFSET_TOLERANCE));

				if (jellyComponent != null && !snowballShouldBeKinematic)
				{
					// Repeated every frame for each lower ball with a JellySprite, so a ball is
					// switched over on the first frame after another ball is stacked on it.
					jellyComponent.SetKinematic(true, false);

					Rigidbody2D rbComponent = snowball.GetComponent<Rigidbody2D>();
					if (rbComponent != null)
						rbComponent.isKinematic = false;
				}
			}
		}
	}

	/// <summary>
	/// Angle of the snowman is sum of angles of all snowballs.
	/// </summary>
	private void UpdateStackAngle()
	{
		currentBalanceAngle = 0.0f;

		foreach (GameObject snowball in snowballs)
		{
			Snowball snowballInteraction = snowball.GetComponent<Snowball>();
			if (snowballInteraction != null)
				currentBalanceAngle += snowballInteraction.GetAngleWithPreviousSnowball();
		}

		GameObject feedbackGO = GameManager.Instance.SnowmanAngleFeedbackBar;
		if (feedbackGO != null)
		{
			var scrollBar = feedbackGO.GetComponent<UnityEngine.UI.Scrollbar>();
			if (scrollBar != null)
			{
				float normalisedValue = AngleFeedbackNormalization(currentBalanceAngle);
				scrollBar.value = normalisedValue;
			}
		}

		if (GameManager.Instance.AngleTextGameObject != null)
		{
			var text = GameManager.Instance.AngleTextGameObject.GetComponent<UnityEngine.UI.Text>();
			if (text != null)
			{
				// The cast truncates toward zero: 12.7 shows as 12 and -12.7 as -12.
				text.text = "" + (int)currentBalanceAngle;
			}
		}
	}

	private float AngleFeedbackNormalization(float value)
	{
		// Maps an angle to a bar position: 0 gives 0.5, 22.5 gives 0.75, -45 gives 0.0; angles
		// beyond ±45 fall outside 0..1 here.
		float normalizedValue = 0.5f + value * 0.5f / FALL_ANGLE;
		return normalizedValue;
	}

	private void CombineMeshes()
	{
		MeshFilter[] meshFilters = GetComponentsInChildren<MeshFilter>();
		CombineInstance[] combine = new CombineInstance[meshFilters.Length];

		for (int i = 0; i < meshFilters.Length; ++i)
		{
			combine[i].mesh = meshFilters[i].sharedMesh;
			combine[i].transform = meshFilters[i].transform.localToWorldMatrix;

			// Turn off sprites
			meshFilters[i].gameObject.GetComponent<MeshRenderer>().enabled = false;
		}

		transform.GetComponent<MeshFilter>().mesh = new Mesh();
		transform.GetComponent<MeshFilter>().mesh.CombineMeshes(combine);
	}
}
