/*
 * Runs the parents' profile screen. Awake links each ManageProfileButton to this controller, and
 * each enable resets the animator before ShowButtons hides every tile and brings them back one at
 * a time. An unlocked tile calls ShowProfile, which logs the view, opens the ViewProfile panel and
 * builds that profile's activity feed. A locked tile calls DoEditName to open the edit screen for
 * its id. ActivityFeedActive records that a feed was opened, so the next enable can delay the
 * tiles.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ParentProfileController : MonoBehaviour
{
    public PanelAnimationController AnimationController;
	public RectTransform ActivityFeedProfileTransform;
	public ActivityFeed ProfileFeed;
    public GameObject AddButtonPrefab;
    public ManageProfileButton[] Buttons;
    public SimpleShowHide EditScreen;

    /// <summary>
    /// Set by ShowProfile, copied into the animator on the next OnEnable and then cleared.
    /// </summary>
    private bool ActivityFeedActive = false;

	private int _currentSelectedProfile = -1;

    private Animator _animator;

	void Awake()
	{
        _animator = GetComponent<Animator>();

       for (int x=0;x<Buttons.Length;x++) {
            Buttons[x].GetComponent<ManageProfileButton>().LinkController(this);
        }
	}

	void OnEnable()
    {

        _animator.SetBool("ActivityFeedActive",ActivityFeedActive);
        ActivityFeedActive = false;
        _animator.SetBool("Showing", true);
        StartCoroutine("ShowButtons");

    }

    public void EditName(int id) {
        ProfileFeed.CurrentId = id;
        EditScreen.Show();
    }

    public void DoEditName(int id) {
        ProfileFeed.CurrentId = id;
        EditScreen.Show();
    }

    /// <summary>
    /// Ids are 1-based, so id 1 updates Buttons[0]; an id beyond the array throws.
    /// </summary>
    public void OnProfileInfoChanged(int id) {
        Buttons[(id - 1)].UpdateProfile();
        Buttons[(id - 1)].PlayShowAnimation();
    }
    private void OnProfileAdd(int id)
    {
        ProfileFeed.CurrentId = id;
        EditScreen.Show();
    }

    private IEnumerator ShowButtons() {
        yield return new WaitForEndOfFrame();
        for (int x=0;x<Buttons.Length;x++) {
            Buttons[x].Hidebutton();
        }

        // After leaving a feed, an extra half second lets the feed animate away before the tiles
        // return. OnEnable has cleared the flag by now, so the animator holds the state it had.
        if (_animator.GetBool("ActivityFeedActive"))
        {
            yield return new WaitForSeconds(0.5f);
        }
        for (int x = 0; x < Buttons.Length; x++)
        {
            // The wait comes before each tile, so the first one waits too: with four tiles the
            // last appears 1.2 s after the hide, or 1.7 s when returning from a feed.
            yield return new WaitForSeconds(0.3f);
            Buttons[x].PlayShowAnimation();
        } 
    }

   



    public void ShowProfile(int id, GameObject iconObj) {
        AppController.Instance.Analytics.LogEvent(new EventHitBuilder().SetEventCategory("ForParents")
            .SetEventAction("ViewProfile"));

        AnimationController.ShowPanel("ViewProfile");
		_currentSelectedProfile = id;
        ActivityFeedActive = true;
        _animator.SetBool("ActivityFeedActive", ActivityFeedActive);
 
        ProfileFeed.CreateFeed(_currentSelectedProfile);
	}
}
