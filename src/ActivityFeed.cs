/*
 * Shows one profile's page: CreateFeed fills the avatar images, name and chapter progress from the
 * profile store, then rebuilds the scroll content with one ParentBadge tile per gallery type.
 * CurrentId is set by CreateFeed and read later by UpdateName, DeleteSelectedProfile and other
 * panels, so CreateFeed must run first. Deleting a profile goes back to the previous panel at the
 * end of the frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ActivityFeed : MonoBehaviour
{
    public int CurrentId;

    public GameObject ScrollLayoutElement;
    public Transform Content;
    public PanelAnimationController AnimationController;
    public LetterGallery GalleryLetter;
    public Gallery Gallery;

    [Header("Visuals")]
    public Image ProfileHead;
    public Image ProfileBody;
    public Image ProfileBackground;

    public Image BrushImage;
    public Text BrushName;
    public Text BrushProgress;

    private ProfileFeed[] _feed;
    private List<GalleryType> _types;

    /// <summary>
    /// Launching activity feed for the profile 
    /// </summary>
    public void CreateFeed(int profileId)
    {
        CurrentId = profileId;

        //choosing current profile based on id
        var currentProfile = AppController.Instance.Profiles.GetProfileInfo(profileId);
        // ProfileLookInfo is indexed from zero while profile ids start at 1, so id 3 reads element
        // 2.
        var profileLook = AppController.Instance.Profiles.ProfileLookInfo[CurrentId-1];
        
        _feed = currentProfile.Feed.ToArray();
        //-------VISUALS SETUP-------

        //head
        ProfileHead.sprite = profileLook.Head;

        //body
        ProfileBody.sprite = profileLook.Body;

        //background
        ProfileBackground.color = profileLook.BackgroundColor;
        BrushImage.color = profileLook.BackgroundColor;

        //name
        BrushName.text = string.IsNullOrEmpty(currentProfile.Name) ? string.Empty : currentProfile.Name.ToUpper();

        //progress 
        BrushProgress.text = string.Format("CHAPTER {0}/7", currentProfile.Progress);
        
        //creating gallerie tiles
        DestroyOldFeed();

        _types = new List<GalleryType>();

        // The feed is walked from its last entry back, so each type gets a tile only for its
        // latest entry; types [A, B, A] give tiles for index 2 (A) and index 1 (B), and index 0 is
        // skipped.
        for (var i = _feed.Length - 1; i >= 0; i--)
        {
            var f = _feed[i];

            //dont allow gallery types to repeat
            if (_types.Contains(f.Type))
            {
                continue;
            }

            _types.Add(f.Type);
      
            var tile = Instantiate(ScrollLayoutElement).transform;
            // Passing false keeps the tile's local layout values instead of its world position.
            tile.SetParent(Content, false);

            //create good looking tiles
            tile.GetComponent<ParentBadge>().SetBadge(f, AnimationController, f.Type == GalleryType.LetterWriter ? GalleryLetter : Gallery, CurrentId);
        }
    }

    public void UpdateName()
    {
        var currentProfile = AppController.Instance.Profiles.GetProfileInfo(CurrentId);
        BrushName.text = currentProfile.Name.ToUpper();
    }

    public void DeleteSelectedProfile()
    {
        AppController.Instance.Profiles.DeleteProfile(CurrentId);
        StartCoroutine(GoBack());
    }

    private IEnumerator GoBack()
    {
        yield return new WaitForEndOfFrame();
        AnimationController.ShowPreviousPanel();
    }

    /// <summary>
    /// resets gallery elements.
    /// </summary>

    private void DestroyOldFeed()
    {
        // Destroy is deferred to the end of the frame, so the old tiles are still in Content while
        // the new ones are added.
        foreach (Transform childTransform in Content)
        {
            Destroy(childTransform.gameObject);
        }
    }
}
