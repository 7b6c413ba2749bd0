/*
 * Saves and loads one handbook object per profile as a binary file under the app's persistent data
 * folder, in a Profile folder named after the selected profile ID. Save writes any serializable
 * object with BinaryFormatter. Load reads the file back and casts it to HandbookData, whose
 * PageData entries carry each page's stickers, brushes and photo bytes. The profile ID is read on
 * every call, so switching profiles changes which file is used.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public class DataSerializer : MonoBehaviour
{
	#region Variables

	private List<GameObject>[] _strokes;
	private List<GameObject>[] _stickers;
    private string _fileName = "/handbook.dat";

    #endregion

	#region Methods

    /// <summary>
    /// Serialization errors are logged and rethrown, and the file is closed in either case.
    /// </summary>
    public void Save(object dataObject)
    {
        BinaryFormatter writer = new BinaryFormatter();

        string folderPostFix = "/Profile" + AppController.Instance.Profiles.CurrentSelectedProfileID;
        // File.Create truncates any existing file. The Profile folder is made if it isn't there yet.
        Directory.CreateDirectory(Application.persistentDataPath + folderPostFix);
        FileStream file = File.Create(Application.persistentDataPath + folderPostFix + _fileName);

        try
        {
            writer.Serialize(file, dataObject);
        }
        catch (SerializationException exception)
        {
            Console.WriteLine("Failed to deserialize. Reason: " + exception.Message);
            throw;
        }
        finally
        {
            file.Close();
        }
    }

    /// <summary>
    /// Returns null when no file exists for the profile, or when reading or the cast to
    /// HandbookData fails for any reason, so callers must handle null.
    /// </summary>
    public object Load()
    {
        string folderPostFix = "/Profile" + AppController.Instance.Profiles.CurrentSelectedProfileID;
        if (File.Exists(Application.persistentDataPath + folderPostFix + _fileName))
        {
            FileStream file = File.Open(Application.persistentDataPath + folderPostFix + _fileName, FileMode.Open);

            try
            {
                BinaryFormatter writer = new BinaryFormatter();

                return (HandbookData)writer.Deserialize(file);
            }
            catch (Exception exception)
            {
                Console.WriteLine("Failed to deserialize. Reason: " + exception.Message);
                
                return null;
            }
            finally
            {
                file.Close();
            }
        }

        return null;
    }

	#endregion
}

[Serializable]
public class HandbookData
{
	#region Variables

    public PageData[] PageData;

	#endregion
}

[Serializable]
public class PageData
{
    #region Variables

    public int PageNumber;

	public List<StickerData> Stickers;
	public List<BrushData> Brushes;
    public byte[] photoBytes;
    public bool photoFlipped;

	#endregion
}

/// <summary>
/// Vectors and colours are held as arrays of primitives, which BinaryFormatter can write directly.
/// </summary>
[Serializable]
public class PointData
{
    #region Variables

	public short absoluteIndex;
	public byte[] color;
	public float creationTime;
	public float[] normal;
	public float[] pos;
	public float progress;
	public short relativeIndex;
	public float width;

    #endregion
}

[Serializable]
public class StickerData
{
    #region Variables

    public float x;
    public float y;
    public float z;
    public int Texture;

    #endregion
}
