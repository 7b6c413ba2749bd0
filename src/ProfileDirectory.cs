using System.IO;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using System.Text;
using Prime31;

[CreateAssetMenu()]
public class ProfileDirectory : ScriptableObject {

    private const int _version = 0;

    public ProfileInfo[] AllProfiles;
    public ProfileLooks[] ProfileLookInfo;
    private int _currentSelectedProfileId;
    public int CurrentSelectedProfileID { get { return _currentSelectedProfileId; } }

    private bool _unlockedGame;

    string[] _playerNames = { "Snowy", "Kitty", "Cookie", "Doe", "Teddy" };

    [SerializeField]
    private bool _initialized;

    private void OnDisable()
    {
        _initialized = false;

#if UNITY_IPHONE
        //When on iPhone
        PlayerPrefs.Save();
#endif
    }

    public void InitializeProfiles()
    {
        if (_initialized)
            return;

        Init();
    }

    public void Init()
    {
        _unlockedGame = PlayerPrefs.GetInt("UnlockedGame") != 0;

        for (int i = 1; i < AllProfiles.Length + 1; i++)
        {
            LoadProfile(i);
        }

        _currentSelectedProfileId = PlayerPrefs.GetInt("currentSelectedProfileID", 1);
        _initialized = true;
    }

	public void SaveProfile(int id = -1)
	{
        //Checks if the given id is valid. If not, replaces it with the currently active profile
        id = CheckId (id);

		BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Create (GetProfilePath (id));
        bf.Serialize(file, AllProfiles[id - 1]);
        file.Close();
	}

    //Returns the currently selected profile info
    public ProfileInfo GetCurrentProfile()
    {
        InitializeProfiles();

        return AllProfiles[_currentSelectedProfileId - 1];
    }

    //Returns the profilInfo for the current selected or given id profile
    public ProfileInfo GetProfileInfo(int id = -1)
    {
        id = CheckId(id);
        id--;

        if (AllProfiles[id] != null)
        {
            return AllProfiles[id];
        }

        return null;
    }

    public void DeleteProfile(int id)
    {
        var profile = GetProfileInfo(id);

        //First delete all the possible created images
        for (int i = 0; i < profile.Feed.Count; i++)
        {
            if (File.Exists(profile.Feed[i].ImageName))
            {
                File.Delete(profile.Feed[i].ImageName);
            }
        }

        //Second delete profile info
        File.Delete(GetProfilePath(id));

        //Delete the handbook
        var path = "/Profile" + id;
        if (File.Exists(Application.persistentDataPath + path + "/handbook.dat"))
        {
            File.Delete(Application.persistentDataPath + path + "/handbook.dat");
        }

        //Re-create the profile and load the wiped profile
        CreateProfile(id);
        SaveProfile(id);
    }

    public void UseProfile(int id)
    {
        _currentSelectedProfileId = id;
        PlayerPrefs.SetInt("currentSelectedProfileID", _currentSelectedProfileId);
    }

    public Texture2D[] LoadImages(GalleryType galleryType)
    {
        var feedIndex = new List<int>();

        //We have to find the matching ProfileFeed
        for (int i = 0; i < GetCurrentProfile().Feed.Count; i++)
        {
            if (GetCurrentProfile().Feed[i].Type == galleryType)
            {
                feedIndex.Add(i);
            }
        }

        var images = new Texture2D[feedIndex.Count];
        //Now for each found feed, create a Texture2D and load its image

        for (int i = 0; i < feedIndex.Count; i++ )
        {
            var feed = GetCurrentProfile().Feed[feedIndex[i]];
            var fileData = File.ReadAllBytes(feed.ImageName);
            var image = new Texture2D(2, 2);
            image.LoadImage(fileData);
            images[i] = image;
        }
        return images;
    }

    public void SaveImage (Texture2D image, GalleryType galleryType, int id = -1)
    {
        //You don't need to save the template images
        if (galleryType == GalleryType.GoodKidhandbook && id <= 1)
        {
            return;
        }

        try
        {	
            var date = System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss");
            var completeDate = System.DateTime.Now.ToString("MM/dd/yyyy");

            var imageName = GetImagePath(galleryType, galleryType == GalleryType.GoodKidhandbook ? id.ToString() : date, _currentSelectedProfileId);

            var feed = new ProfileFeed
                        {
                            Type = galleryType,
                            CompleteDate = completeDate,
                            ImageName = imageName,
                            ImageHeight = image.height,
                            ImageWidth = image.width
                        };

            if (GetCurrentProfile().Feed == null)
            {
                GetCurrentProfile().Feed = new List<ProfileFeed>();
            }

            if (galleryType == GalleryType.GoodKidhandbook)
            {
                var hasId = -1;

                for (int i = 0; i < GetCurrentProfile().Feed.Count; i++)
                {
                    if (GetCurrentProfile().Feed[i].ImageName == imageName)
                    {
                        hasId = i;
                    }
                }

                if (hasId != -1)
                {
                    GetCurrentProfile().Feed[hasId] = feed;
                }
                else
                {
                    GetCurrentProfile().Feed.Add(feed);
                }
            }
            else
            {
                GetCurrentProfile().Feed.Add(feed);
            }

            byte[] bytes;
            bytes = image.EncodeToPNG ();
            File.WriteAllBytes(imageName, bytes);

            SaveProfile();
        }
        catch
        {
            Debug.Log ("[ProfileDirectory] Could not save the image for " + galleryType);
            throw;
        }

    }

    //Always make sure this doesn't go down
    public void SetProgress(int progress)
    {     
	    if (progress > GetCurrentProfile().Progress)
        {      
        	GetCurrentProfile().Progress = progress;
        	GetCurrentProfile().GainedNewProgress = true;
        }
    }

    public void SetTrailProgress(int progress)
    {
        GetCurrentProfile().TrailProgress = progress;
        SaveProfile();
    }

    public int GetProgress()
    {
        return GetCurrentProfile().Progress;
    }

    //Profile Badge Function 
    public void AddBadge(GalleryType badgeType)
    {
        //Avoid Unity Nulls
        if (GetProfileInfo().Badges == null)
        {
            GetProfileInfo().Badges = new List<GalleryType>();
        }

        if (GetProfileInfo().SeenBadgeState == null)
        {
            GetProfileInfo().SeenBadgeState = new List<int>();
        }

        if (!GetProfileInfo().Badges.Contains(badgeType))
        {
            AppController.Instance.Analytics.LogEvent(new EventHitBuilder()
                .SetEventCategory(badgeType.ToString())
                .SetEventAction("ClaimBadge")
                .SetEventLabel("GoalAchieved"));
            GetCurrentProfile().SeenBadgeState.Add(0);
            GetProfileInfo().Badges.Add(badgeType);
            SaveProfile();
        }
    }

    public bool HasBadge(GalleryType badgeType)
    {
        if (GetProfileInfo().Badges == null)
        {
            return false;
        }

        return GetProfileInfo().Badges.Contains(badgeType);
    }

    public GalleryType GetLatestBadge()
    {
        if (GetProfileInfo().Badges == null)
        {
            return GalleryType.None;
        }

        return GetProfileInfo().Badges.Count == 0 ? GalleryType.None : GetProfileInfo().Badges[GetProfileInfo().Badges.Count - 1];
    }

    public ProfileLooks GetProfileLooks()
    {
        return ProfileLookInfo[CurrentSelectedProfileID - 1];
    }

    private bool LoadProfile(int id)
    {
        ProfileInfo profile = null;

        if (!File.Exists (GetProfilePath (id)))
        {
	        profile = CreateProfile(id);
        }
        else
        {
            BinaryFormatter bf = new BinaryFormatter();
            using FileStream file = File.Open(GetProfilePath(id), FileMode.Open);
            var data = (ProfileInfo)bf.Deserialize(file);
            file.Close();

            profile = data;
        }

        if (profile != null)
        {
            //Fix the saved names, because with iOS, FileMode.Open fails ._.
            for (int i = 0; i < profile.Feed.Count; i++)
            {
                var oldPath = profile.Feed[i].ImageName;
                var index = oldPath.IndexOf(Path.DirectorySeparatorChar + "Profile");
                var newPath = Application.persistentDataPath + oldPath.Substring(index);
                profile.Feed[i].ImageName = newPath;
            }

            AllProfiles[id - 1] = profile;

            return true;
        }

        return false;
    }

    private string GetProfilePath(int id = -1)
    {
	    id = CheckId (id);

	    var sb = new StringBuilder(Application.persistentDataPath);
        sb.Append(Path.DirectorySeparatorChar.ToString());
        sb.Append("Profile");
        sb.Append(id);
        sb.Append(".monk");

        return sb.ToString();
    }

    private string GetImagePath (GalleryType type, string date, int id = -1)
    {
        id = CheckId(id);

        var sb = new StringBuilder(Application.persistentDataPath);
        sb.Append(Path.DirectorySeparatorChar.ToString());
        sb.Append("Profile");
        sb.Append(id);
        if (!Directory.Exists(sb.ToString()))
        {
            Directory.CreateDirectory(sb.ToString());
        }
        sb.Append(Path.DirectorySeparatorChar.ToString());
        sb.Append(type.ToString());
        sb.Append(date);
        sb.Append(".png");

        return sb.ToString();
    }

    private ProfileInfo CreateProfile(int id)
    {
        var profileInfo = new ProfileInfo(id);
        profileInfo.Badges = new List<GalleryType>();
        profileInfo.SeenBadgeState = new List<int>();
        profileInfo.Feed = new List<ProfileFeed>();
        profileInfo.Name = _playerNames[id - 1];

        BinaryFormatter bf = new BinaryFormatter();
        var file = File.Create (GetProfilePath (id));
        bf.Serialize(file, profileInfo);
        file.Close();

        AllProfiles[id - 1] = profileInfo;

        return profileInfo;
    }

    /// <summary>
    /// Checks if a given id is valid. Otherwise replaces it with the id of the currently active profile.
    /// </summary>
    private int CheckId(int id)
    {
        if (id >= 1 && id < AllProfiles.Length + 1)
        {
            return id;
        }

        return _currentSelectedProfileId;
    }

    public void UnlockIap()
    {
        //It's unlocked
        UnlockGame();
    }

    public bool IsGameUnlocked()
    {
        return _unlockedGame;
    }

    public void UnlockGame()
    {
        _unlockedGame = true;
        PlayerPrefs.SetInt("UnlockedGame", 1);

#if UNITY_IPHONE
        PlayerPrefs.Save();
#endif
    }
}
