using UnityEngine;
using Prime31;

[CreateAssetMenu()]
public class ProfileDatabase : ScriptableObject
{
    public ProfileData CurrentProfile { get; private set; }
    public ProfileData[] AllProfiles;

    public ProfileData LoadProfile(int index)
    {        
        Debug.LogWarning("Obsolete, Use AppController.Instance.Profiles instead");

        var profile = GetProfile(index);

        var jsonString = PlayerPrefs.GetString(profile.name);
        profile.FromJson(jsonString);

        CurrentProfile = profile;

        return CurrentProfile;
    }

    public void SaveCurrentProfile()
    {
        var profile = CurrentProfile.ToJson();

        PlayerPrefs.SetString(CurrentProfile.name, profile);

#if UNITY_IPHONE
        //When on iPhone
        PlayerPrefs.Save();
#endif
    }

    public void ResetProfile(int index)
    {
        var profile = GetProfile(index);
        profile.FromJson(null);

        PlayerPrefs.SetString(profile.name, null);

#if UNITY_IPHONE
        //When on iPhone
        PlayerPrefs.Save();
#endif
    }

    private ProfileData GetProfile(int index)
    {
        Debug.LogWarning("Obsolete, Use AppController.Instance.Profiles instead");

        return AllProfiles[index];
    }

    private void Test()
    {
        //Load Profile 1
        var profile1 = LoadProfile(0);
        Debug.Log(profile1.ToString());

        //Update Test Profile
        profile1.Unlocked = true;
        profile1.UserName = "Test Profile";
        profile1.Progress ++;
        SaveCurrentProfile();

        //Load Test Profile
        profile1 = LoadProfile(0);
        Debug.Log(profile1.ToString());

        //Reset Test Profile
        ResetProfile(0);

        //Load Test Profile
        profile1 = LoadProfile(0);
        Debug.Log(profile1.ToString());
    }
}
