using UnityEngine;
using UnityEngine.UI;

public class EditProfile : MonoBehaviour
{
    public ActivityFeed ProfileFeed;
    public InputField NameField;

    [SerializeField] public ChangeIntEvent OnNameChange;

    private int _id;
    private string _name;

    private void OnEnable()
    {
      _id = ProfileFeed.CurrentId;
        var currentProfile = AppController.Instance.Profiles.GetProfileInfo(_id);

        _name = string.IsNullOrEmpty(currentProfile.Name) ? string.Empty : currentProfile.Name;

        NameField.text = _name;
    }

    /// <summary>
    /// Launches every time input change happens. Saves changes in the memory until saved as result.
    /// </summary>
    /// <param name="name">name of the profile choosen.</param>
	public void OnNameChanged(string name)
    {
        // Reopening the panel reloads the saved name, which drops edits that were never applied.
        _name = name;
    }
   
    /// <summary>
    /// Saves name change on feed and save system
    /// </summary>
    public void ApplyChanges()
    {
        // An empty name is ignored, so clearing the field and applying keeps the old name.
        if (string.IsNullOrEmpty(_name))
        {
            return;
        }

        var value = AppController.Instance.Profiles.GetProfileInfo(_id);
        value.Name = _name;

        // Naming a profile that is still in the personality test moves it on to the personality
        // profile state.
        if( value.ProfileState == ProfileState.PersonalityAnalysisTest )
        {
            value.ProfileState = ProfileState.PersonalityProfile;
        }

        AppController.Instance.Profiles.SaveProfile(_id);

        if (OnNameChange != null)
        {
            OnNameChange.Invoke(_id);
        }
    }
}
