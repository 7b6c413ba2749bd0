/*
 * Colours the pinboard stars by how many badge states the current profile holds, with one lit star
 * per badge.
 */
using UnityEngine;
using UnityEngine.UI;

public class PinboardButton : MonoBehaviour
{

    [SerializeField]
    private Image[] _stars;

    [SerializeField]
    private Color _activeStarColor = Color.white;

    [SerializeField]
    private Color _disabledStarColor = Color.white;

    private void Start()
    {
        var badges = AppController.Instance.Profiles.GetCurrentProfile().SeenBadgeState;

        for (int i = 0; i < _stars.Length; i++)
        {
            // Star i is lit when i < Count, so with 2 badge states stars 0 and 1 light and the
            // rest use the disabled colour.
            _stars[i].color = i <= badges.Count - 1 ? _activeStarColor : _disabledStarColor;
        }
    }

}
