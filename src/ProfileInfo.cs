using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ProfileInfo
{
    public int Id;
    public string Name;
    public int ProfileState;
    public int Version;

    //What the current player has reached
    public int Progress;

    //Does this player have new progress they can be rewarded with?
    public bool GainedNewProgress;

    /// <summary>
    /// Each image path is rewritten on load to sit under the current persistent data path.
    /// </summary>
    public List<ProfileFeed> Feed;

    //Al the badges this player has. A badge is what this profile has reached
    public List<GalleryType> Badges;
    /// <summary>
    /// Runs parallel to Badges, with one entry per badge: 0 means new, 1 means seen once, and 2 or
    /// more counts as seen in the pinboard voice-over.
    /// </summary>
    public List<int> SeenBadgeState;

    public int HighscoreStacker;
    public int HighscoreStacker2;
    public int HighscoreTree;

    public int TrailProgress;

    /// <summary>
    /// NONE is an empty slot; PLAYED is a profile that has finished the intro tour.
    /// </summary>
    public static class ProfileStateType {
        public const int NONE = 0;
        public const int PLAYED = global::ProfileState.TourComplete;
    }

    /// <summary>
    /// Badge, feed and seen-state lists are left null here; CreateProfile fills them.
    /// </summary>
    public ProfileInfo(int id)
    {
        Id = id;
    }
}

[Serializable]
public class ProfileFeed
{
    public GalleryType Type;
    public string CompleteDate;
    public int ImageWidth;
    public int ImageHeight;
    public string ImageName;
	public bool ParentHasSeenFeed = false;
}

[Serializable]
public class ProfileLooks
{
    public Sprite Head;
    public Sprite Body;
    public Color BackgroundColor;
}
