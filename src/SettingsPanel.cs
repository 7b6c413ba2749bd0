/*
 * Handles the settings menu buttons. Each one first logs an analytics event under the Settings
 * category, then switches panels, restores purchases or opens native sharing.
 */
using UnityEngine;

public class SettingsPanel : MonoBehaviour {

    [SerializeField]
    private Panel _settingsPanel;

    [SerializeField]
    private SimpleShowHide _settingsFilter;

    [SerializeField]
    private SimpleShowHide _manageProfilesPanel;

    [SerializeField]
    private SimpleShowHide _aboutPanel;

    [SerializeField]
    private SimpleShowHide _termsPanel;

    [SerializeField]
    private SimpleShowHide _nativePanel;

    [SerializeField]
    private RectTransform _appShareButton;

    [Space(10)]

    [SerializeField]
    private string _appShareText = "Here’s a little holiday cheer made with the Ixdaria’s #WishWriter #MacysBelieve";
	

    public void ShowAbout()
    {
        AppController.Instance.Analytics.LogEvent(new EventHitBuilder()
            .SetEventCategory("Settings")
            .SetEventAction("AboutApp"));

        // The settings and profile management panels are both hidden so only the about panel
        // shows.
        _settingsPanel.Hide();
        _aboutPanel.Show();

        _manageProfilesPanel.Hide();
    }

    public void ShowTerms()
    {
        AppController.Instance.Analytics.LogEvent(new EventHitBuilder()
            .SetEventCategory("Settings")
            .SetEventAction("Terms"));

        _settingsPanel.Hide();
        // This mirrors ShowAbout, with the terms panel shown instead.
        _termsPanel.Show();

        _manageProfilesPanel.Hide();
    }

    public void RestorePurchases()
    {
        AppController.Instance.Analytics.LogEvent(new EventHitBuilder()
            .SetEventCategory("Settings")
            .SetEventAction("RestorePurchases"));

        Unibiller.restoreTransactions();
    }

    public void ShareThisApp()
    {
        AppController.Instance.Analytics.LogEvent(new EventHitBuilder()
            .SetEventCategory("Settings")
            .SetEventAction("ShareApp"));

        // The share button's world position is passed along with the share text.
        Sharing.NativeShare(_appShareText, _appShareButton.position);
    }
}
