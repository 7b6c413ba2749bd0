/*
 * A ScriptableObject profile that round-trips its user name, progress and unlock flag through a
 * JSON string, using the private ProfileJson shape as the encoded form.
 */
using UnityEngine;
using Prime31;

[CreateAssetMenu()]
public class ProfileData : ScriptableObject
{
    public GameObject IconPrefab;
    public int ProfileId;
    public string UserName { get; set; }
    public int Progress { get; set; }
    public bool Unlocked { get; set; }

    private class ProfileJson
    {
        public int profileId;
        public string userName;
        public int progress;
        public bool unlocked;
    }

    public string ToJson()
    {
        var data = new ProfileJson();

        data.profileId = ProfileId;
        data.userName = UserName;
        data.progress = Progress;
        data.unlocked = Unlocked;

        return Json.jsonEncode(data);
    }

    public void FromJson(string jsonString)
    {
        // Null or empty input, which the database's ResetProfile passes, clears the fields instead
        // of decoding.
        if(string.IsNullOrEmpty(jsonString))
        {
            ResetProfile();
            return;
        }

        var data = Json.decode<ProfileJson>(jsonString, null);

        // ProfileId is written by ToJson but not read back here, so it keeps its asset value.
        UserName = data.userName;
        Progress = data.progress;
        Unlocked = data.unlocked;
    }

    private void ResetProfile()
    {
        UserName = null;
        Progress = 0;
        Unlocked = false;
    }

    public new string ToString()
    {
        // name is the asset's name, separate from UserName.
        return string.Format("Profile: Name: {0}, UserName: {1}, Progres: {2}, Unlocked: {3}", name, UserName, Progress, Unlocked);
    }
}
