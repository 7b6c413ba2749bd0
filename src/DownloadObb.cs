/*
 * Gets the Android expansion file ready, copies two data files into persistent storage, then loads
 * the main scene. Start skips all of this off Android or when the skip flag is set. If neither a
 * main nor a patch expansion file is found, it asks GooglePlayDownloader to fetch one, and
 * LoadLevel polls until a path appears. Both routes run CopyStreamingAssets before the scene load.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

public class DownloadObb : MonoBehaviour 
{
    [SerializeField]
    private bool _skipObbDownload;
    
    bool _downloadStarted = false;
    Vector2 _scrollPos;
    List<string> _logBuffer = new List<string>();

    [SceneSelect]
    [SerializeField]
    private string _mainSceneName = "Main";

    void OnValidate()
    {
        
    }

    private IEnumerator Start()
    {
        // Other platforms and skip-flag builds go straight to the main scene without copying
        // anything.
        if(_skipObbDownload || Application.platform != RuntimePlatform.Android)
        {
            Application.LoadLevel(_mainSceneName);
            yield break;
        }
		// check if google's downloader handles this platform
        if (!GooglePlayDownloader.RunningOnAndroid())
        {
            yield break;
        }
		
		// get the path to store expansion files in
		string expPath = GooglePlayDownloader.GetExpansionFilePath();
		if (expPath == null) {
			yield break;
		}
		
		// check if the file already exists
		string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
		string patchPath = GooglePlayDownloader.GetPatchOBBPath(expPath);
		
		if (mainPath == null && patchPath == null) {
			// the file doesn't exist; download it
			GooglePlayDownloader.FetchOBB();
            // Not yielded, so Start ends here while the polling coroutine carries on.
            StartCoroutine(LoadLevel());
		}
		else {
            yield return StartCoroutine(CopyStreamingAssets());
			Application.LoadLevel(_mainSceneName);
		}
    }

    /// <summary>
    /// Because of the Conditional attribute, calls to Log are removed, arguments included, unless
    /// DEVELOPMENT_BUILD is defined.
    /// </summary>
    [Conditional("DEVELOPMENT_BUILD")]
    private void Log(string message, params object[] args)
    {
        string m = string.Format(message, args);
        UnityEngine.Debug.Log(m);
        _logBuffer.Add(m);
    }

    IEnumerator CopyStreamingAssets()
    {
        // The QCAR folder must exist before File.WriteAllBytes writes into it.
        string directory = Application.persistentDataPath + "/QCAR";
        if(!Directory.Exists(directory))
        {
            Directory.CreateDirectory(directory);
        }
        
        string[] files = new string[] 
        {
            "/QCAR/Bridalin_Wishwriter.dat", 
            "/QCAR/Bridalin_Wishwriter.xml" 
        };
        
        for(int i = 0; i < files.Length; ++i)
        {
            var uriInObb = Application.streamingAssetsPath + files[i];
            // WWW is used because on Android the streaming assets sit inside a compressed archive
            // that File APIs cannot read.
            WWW www = new WWW(uriInObb);
            yield return www;
            // A failed read writes nothing, so the copy made before stays.
            if(www.error == null)
            {
                File.WriteAllBytes(Application.persistentDataPath + files[i], www.bytes);
            }
        }

        yield break;
    }

    IEnumerator LoadLevel()
    {
		// Wait until the download is complete.  The paths will not be valid
		// until the download is complete.
		string expPath = GooglePlayDownloader.GetExpansionFilePath();
        string mainPath = null;
        string patchPath = null;
        
        // One WaitForSeconds object is reused for every half-second poll.
        var wait = new WaitForSeconds(0.5f);

        while (mainPath == null && patchPath == null)
        {
		    mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
		    patchPath = GooglePlayDownloader.GetPatchOBBPath(expPath);

			yield return wait;
        }

        // Guards against starting the cache load twice.
        if(!_downloadStarted)
        {
            _downloadStarted = true;
            
            // The patch file is preferred when both exist.
            var uri = "file://" + ((patchPath == null) ? mainPath : patchPath);
            using(WWW www = WWW.LoadFromCacheOrDownload(uri, 0))
            {
                yield return www;
                if(www.error != null)
                {
                    // On error the coroutine stops and the main scene is not loaded.
                    yield break;
                }
                yield return StartCoroutine(CopyStreamingAssets());
                Application.LoadLevel(_mainSceneName);
            }
        }
    }
}
