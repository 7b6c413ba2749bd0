/*
 * Two coroutines that save a screenshot under Application.persistentDataPath and pass the full
 * path to completionHandler. Both wait for the end of the frame first, so the finished frame is
 * what gets captured. SaveScreenshotReadPixels copies the screen into a texture, encodes it as PNG
 * and writes the file itself, logging a Stopwatch time for each stage. SaveScreenshotCapture hands
 * the capture to Unity and polls until the file appears.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Debug = UnityEngine.Debug;

public static class ScreenshotUtil
{
    public static IEnumerator SaveScreenshotReadPixels(string filename, Action<string> completionHandler)
    {
        var sw = Stopwatch.StartNew();
        // Wait until the end of the frame always
        yield return new WaitForEndOfFrame();
        sw.Stop();
        Debug.LogFormat("WaitForEndOfFrame: {0}", sw.ElapsedMilliseconds);

        sw = Stopwatch.StartNew();
        string path = Path.Combine(Application.persistentDataPath, filename);
        Debug.LogFormat("Path {0}", path);
        var tex = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, mipmap: false);
        tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0, false);
        sw.Stop();
        Debug.LogFormat("ReadPixels: {0}", sw.ElapsedMilliseconds);

        sw = Stopwatch.StartNew();
        var bytes = tex.EncodeToPNG();
        // The texture is destroyed as soon as it is encoded, because only the PNG bytes are needed
        // after that.
        UnityEngine.Object.Destroy(tex);
        sw.Stop();
        Debug.LogFormat("Encode/Destroy: {0}", sw.ElapsedMilliseconds);

        sw = Stopwatch.StartNew();
        try
        {
            File.WriteAllBytes(path, bytes);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            // Rethrowing after logging ends the coroutine, so completionHandler is not called when
            // the write fails.
            throw;
        }
        sw.Stop();
        Debug.LogFormat("Write: {0}", sw.ElapsedMilliseconds);

        completionHandler(path);
    }


    public static IEnumerator SaveScreenshotCapture(string filename, Action<string> completionHandler)
    {
        // Wait until the end of the frame always
        yield return new WaitForEndOfFrame();
        string path = Path.Combine(Application.persistentDataPath, filename);

        var sw = Stopwatch.StartNew();
        Application.CaptureScreenshot(filename);
        // The file is written later than this call, so the loop checks once per frame for it at
        // the combined path before reporting completion.
        while(File.Exists(path) == false)
        {
            Debug.LogFormat("Waiting for file {0} to exist", path);
            yield return null;
        }
        FileInfo fi = new FileInfo(path);
        Debug.LogFormat("filesize {0}", fi.Length);
        sw.Stop();
        Debug.LogFormat("Capture: {0}ms", sw.ElapsedMilliseconds);

        completionHandler(path);
    }
}
