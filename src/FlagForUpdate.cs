/*
 * On start, and only when the profile store reports the game unlocked, marks town progress and
 * adds a new badge for the configured gallery types. A None value skips that step.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class FlagForUpdate : MonoBehaviour 
{
    /// <summary>
    /// FormerlySerializedAs keeps values that were saved under the old field name.
    /// </summary>
    [SerializeField, FormerlySerializedAs("_progress"), Tooltip("Only set when it should progress inside the town!")] private GalleryType _progressInTown = GalleryType.None;
    [SerializeField] private GalleryType _badge = GalleryType.None;

	private void Start()
	{
        if (AppController.Instance.Profiles.IsGameUnlocked())
        {
            if (_progressInTown != GalleryType.None)
            {
                PlayerProgress.CompleteProgress(_progressInTown);
            }

            if (_badge != GalleryType.None)
            {
                PlayerProgress.AddNewBadge(_badge);
            }
        }
	}
}
