/*
 * Finds the newest FaceMaker entry in the current profile's feed, loads its saved picture from
 * disk into the attached RawImage and fades it in.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadLatestFace : MonoBehaviour {
	private ProfileFeed _feedItem;

    private void Start()
    {
        if (AppController.Instance.Profiles.GetCurrentProfile().Feed == null)
        {
            return;
        }

        var feed = AppController.Instance.Profiles.GetCurrentProfile().Feed.ToArray();

        // The loop walks backwards, so the first match is the most recently appended FaceMaker
        // entry, and the break ensures only one load starts.
        for (int i = feed.Length - 1; i >= 0; i--)
        {
            if (feed[i].Type == GalleryType.FaceMaker)
            {
                _feedItem = feed[i];
                StartCoroutine(LoadImage());
                break;
            }
        }
    }

    private System.Collections.IEnumerator LoadImage()
	{
		yield return new WaitForEndOfFrame ();

        RawImage image = GetComponent<RawImage>();

        string url = "file:///" + _feedItem.ImageName;

        WWW www = new WWW(url);
        yield return www;
        // A missing or unreadable picture leaves the image untouched.
        if (www.error != null)
        {
            www.Dispose();
            yield break;
        }

        // The 2x2 size is a placeholder, because LoadImageIntoTexture resizes the texture to the
        // loaded picture.
        Texture2D texture = new Texture2D(2,2);
        www.LoadImageIntoTexture(texture);
        www.Dispose();

        image.texture = texture;

        yield return new WaitForEndOfFrame();

        float timer = 0;
        while (timer < 1)
        {
            // Alpha rises by half the frame time, so the fade from 0 to 1 takes about two seconds.
            timer += Time.deltaTime / 2;
            var col = image.color;
            col.a = timer;
            image.color = col;
            yield return null;
        }
	}
}
