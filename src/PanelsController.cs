using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Drives UI panels built from groups of animated objects: showing a group activates its parent
/// panel and objects and sets the animator bool to true, while hiding sets it to false and
/// deactivates the panel after the group's HideDuration. Stacking groups are kept in a history list
/// that ShowPreviousPanel steps back through, falling back to the start group when the list is
/// empty. Start must fill every group's Animators before any show or hide call, because both index
/// them.
/// </summary>
public class PanelAnimationController : MonoBehaviour
{
	public bool HasStartGroup;
	
	public AnimationGroup StartGroup;
	
	public List<AnimationGroup> AnimationGroups;

	public string AnimationName = "Showing";

	/// <summary>
	/// Kept parallel to _closingIEnumerators: a given index holds a group's name and that group's
	/// pending DisablePanel coroutine.
	/// </summary>
	private List<string> _closingPanels = new List<string>();
	private List<IEnumerator> _closingIEnumerators = new List<IEnumerator>();
	private List<AnimationGroup> _panelHistory;
	private AnimationGroup _currentAnimationGroup;

	void Awake ()
	{
		_panelHistory = new List<AnimationGroup>();

		DisableAllPanels();
	}

	void Start ()
	{
		FindAllAnimators();

		if (HasStartGroup)
		{
			_panelHistory.Add(StartGroup);
			for (int i = 0; i < StartGroup.AnimatedObjects.Count; i++)
			{
				StartGroup.AnimatedObjects[i].SetActive(true);
				StartGroup.Animators[i].SetBool(AnimationName, true);
			}
		}
	}

	public void ShowPanel (string groupName)
	{	
		for (int i = 0; i < AnimationGroups.Count; i++)
		{
			if (AnimationGroups[i].GroupName == groupName)
			{
				// When nothing is current, HidePanel falls back to StartGroup, which is only
				// animated out and never deactivated.
				HidePanel(_currentAnimationGroup);
				
				SwitchToPanel(AnimationGroups[i]);
				
				return;
			}
		}

		Debug.LogWarning("[PanelsAnimationController] groupName " + groupName + " not found");
	}

	public void ShowPreviousPanel ()
	{
		if (_currentAnimationGroup != null)
		{
			HideAnimations(_currentAnimationGroup);

			// Only stacking groups are in the history, so after a non-stacking group the last
			// stacked entry becomes the target.
			if (_currentAnimationGroup.Stack)
			{
				_panelHistory.Remove(_currentAnimationGroup);
			}
			_currentAnimationGroup = null;

			// Example: history [A, B] with B current and stacking: B is removed and A is shown
			// again.
			if (_panelHistory.Count > 0)
			{
				SwitchToPanel(_panelHistory[_panelHistory.Count - 1]);
			}
			else if (HasStartGroup)
			{
				SwitchToPanel(StartGroup);
			}
		}
		else if (_panelHistory.Count > 0)
		{
			AnimationGroup prevAnimationGroup = _panelHistory[_panelHistory.Count - 1];
			HideAnimations(prevAnimationGroup);
			_panelHistory.Remove(prevAnimationGroup);
		}
	}

	private void DisableAllPanels ()
	{
		for (int i = 0; i < AnimationGroups.Count; i++)
		{
			AnimationGroups[i].ParentPanel.SetActive(false);
		}
	}

	private void SwitchToPanel (AnimationGroup group)
	{
		group.ParentPanel.SetActive(true);

		// A pending hide would deactivate the panel after it has been shown again, so that
		// coroutine is stopped and both of its list entries are removed.
		if (_closingPanels.Contains(group.GroupName))
		{
			int i = _closingPanels.IndexOf(group.GroupName);
			IEnumerator closingIEnumerator = _closingIEnumerators[i];
			StopCoroutine(closingIEnumerator);
			_closingIEnumerators.Remove(closingIEnumerator);
			_closingPanels.Remove(group.GroupName);
		}
		for (int i = 0; i < group.AnimatedObjects.Count; i++)
		{
			group.AnimatedObjects[i].SetActive(true);
			group.Animators[i].SetBool(AnimationName, true);
		}

		// A group enters the history only once, so reopening an earlier panel keeps its old
		// position instead of pushing it again.
		if (!_panelHistory.Contains(group) && group.Stack)
		{
			_panelHistory.Add(group);
		}
		_currentAnimationGroup = group;
	}

	private void HidePanel (AnimationGroup group)
	{
		HideAnimations(group ?? StartGroup);
	}

	private void HideAnimations (AnimationGroup group)
	{
		for (int i = 0; i < group.AnimatedObjects.Count; i++)
		{
			group.Animators[i].SetBool(AnimationName, false);
		}

		if (group != StartGroup)
		{
			IEnumerator DisablePanel = this.DisablePanel(group);
			_closingIEnumerators.Add(DisablePanel);
			_closingPanels.Add(group.GroupName);
			StartCoroutine(DisablePanel);
		}
	}

	IEnumerator DisablePanel (AnimationGroup group)
	{
		yield return new WaitForSeconds(group.HideDuration);
		group.ParentPanel.SetActive(false);
	}

	private void FindAllAnimators ()
	{
		if (HasStartGroup)
		{
			FindAnimatorsInGroup(StartGroup);
		}
		for (int i = 0; i < AnimationGroups.Count; i++)
		{
			FindAnimatorsInGroup(AnimationGroups[i]);
		}
	}

	/// <summary>
	/// Rebuilds Animators to match AnimatedObjects index for index; an object without an Animator
	/// leaves a null slot and logs an error.
	/// </summary>
	private void FindAnimatorsInGroup (AnimationGroup group)
	{
		int length = group.AnimatedObjects.Count;
		group.Animators = new Animator[length];

		for (int i = 0; i < length; i++)
		{
			group.Animators[i] = group.AnimatedObjects[i].GetComponent<Animator>();

			if (!group.Animators[i])
			{
				Debug.LogError("[PanelsController] No Animator found!");
			}
		}
	}
}

[System.Serializable]
public class AnimationGroup
{
	public string GroupName;
	public bool Stack;
	public float HideDuration;
	public GameObject ParentPanel;
	public List<GameObject> AnimatedObjects;
	/// <summary>
	/// An auto-property, so Unity does not serialize it; it is filled at Start.
	/// </summary>
	public Animator[] Animators { get; set; }
}
