/*
 * Static helpers over the current profile's step-based progress and its badge list. GetProgress
 * maps each GalleryType to a step from 1 to 7, and GetProgressType maps back. CompleteProgress
 * advances the stored step by one only when the finished activity is the next in order. In
 * SeenBadgeState, 0 marks a badge that was just added, and several helpers save the profile after
 * changing it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PlayerProgress {

    public static void CompleteProgress(GalleryType type)
    {
        var currentProgress = AppController.Instance.Profiles.GetProgress();

        // Activities at or behind the stored step are ignored; for example, a stored 3 with
        // CookieMaker (step 3) does nothing.
        if (currentProgress >= GetProgress(type))
        {
            return;
        }

        // Each case advances only from the step just before the activity's own: CookieMaker is
        // step 3, so it proceeds only from 2, and a finish at 0 or 1 is ignored.
        switch (type)
        {
        case GalleryType.SnowFlakeMaker:

            if(currentProgress == 0)
                Proceed(currentProgress);

            break;

        case GalleryType.SnowManStacker:

            // A stored 1 advances to 2, and any lower value instead records trail progress through
            // EndOfTrail.
            if (currentProgress == 1)
                Proceed(currentProgress);
            else
                EndOfTrail();
            
            break;

        case GalleryType.CookieMaker:

            if (currentProgress == 2)
                Proceed(currentProgress);
            
            break;

        case GalleryType.SledRacer:
            if (currentProgress == 3)
                Proceed(currentProgress);
            break;
        case GalleryType.SnowmanStacker2:
            if (currentProgress == 4)
                Proceed(currentProgress);
            break;
        case GalleryType.SledRacer2:
            if (currentProgress == 5)
                Proceed(currentProgress);
            break;
        case GalleryType.TreeFinale:
            if (currentProgress == 6)
                Proceed(currentProgress);
            break;
        }
    }

    public static void HasSeenNewProgress()
    {
        AppController.Instance.Profiles.GetCurrentProfile().GainedNewProgress = false;
        AppController.Instance.Profiles.SaveProfile();
    }

    public static bool HasNewProgress()
    {
        return AppController.Instance.Profiles.GetCurrentProfile().GainedNewProgress;
    }

    public static GalleryType GetLatestBadge()
    {
        return AppController.Instance.Profiles.GetLatestBadge();
    }

    public static void HasSeenBadge(GalleryType badge, int checkValue)
    {
        // Marks every badge still at state 0 as 1, then saves once after the loop.
        for (int i = 0; i < AppController.Instance.Profiles.GetCurrentProfile().SeenBadgeState.Count; i++)
        {
            if (AppController.Instance.Profiles.GetCurrentProfile().SeenBadgeState[i] == 0)
            {
                AppController.Instance.Profiles.GetCurrentProfile().SeenBadgeState[i] = 1;
            }
        }

        AppController.Instance.Profiles.SaveProfile();
    }

    public static bool HasNewBadge(int checkValue)
    {
        // Returns true if any badge state equals checkValue; scanning backwards changes only which
        // match is found first, not the result.
        for (int i = AppController.Instance.Profiles.GetCurrentProfile().SeenBadgeState.Count - 1; i >= 0; i--)
        {
            if (AppController.Instance.Profiles.GetCurrentProfile().SeenBadgeState[i] == checkValue)
                return true;
        }

        return false;
    }

    public static void AddNewBadge(GalleryType badgeType)
    {
        AppController.Instance.Profiles.AddBadge(badgeType);
    }

    public static GalleryType GetProgressType()
    {
        // This is the inverse of GetProgress for steps 1 to 7, and 0 or any other stored value
        // gives None.
        switch (AppController.Instance.Profiles.GetProgress())
        {
            case 1:
                return GalleryType.SnowFlakeMaker;
            case 2:
                return GalleryType.SnowManStacker;
            case 3:
                return GalleryType.CookieMaker;
            case 4:
                return GalleryType.SledRacer;
            case 5:
                return GalleryType.SnowmanStacker2;
            case 6:
                return GalleryType.SledRacer2;
            case 7:
                return GalleryType.TreeFinale;
            default:
                return GalleryType.None;
        }
    }

    public static int GetProgress(GalleryType type)
    {
        switch (type)
        {
            case GalleryType.SnowFlakeMaker:
                return 1;
            case GalleryType.SnowManStacker:
                return 2;
            case GalleryType.CookieMaker:
                return 3;
            case GalleryType.SledRacer:
                return 4;
            case GalleryType.SnowmanStacker2:
                return 5;
            case GalleryType.SledRacer2:
                return 6;
            case GalleryType.TreeFinale:
                return 7;
            // None and unlisted types give -1, which is below any stored step of 0 or more, so
            // CompleteProgress returns at once for them.
            case GalleryType.None:
                return -1;
            default:
                return -1;
        }
    }

    private static void Proceed(int progress)
    {
        // Writes the stored step plus one; SetProgress only ever raises the value and flags
        // GainedNewProgress, and it does not save.
        progress++;
        AppController.Instance.Profiles.SetProgress(progress);
    }

    private static void EndOfTrail()
    {
        // Trail progress is recorded only while the game is still locked.
        if (!AppController.Instance.Profiles.IsGameUnlocked())
            AppController.Instance.Profiles.SetTrailProgress(1);
    }
}
