using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Drives a four-vertex gradient mesh behind the camera, recycles grain sprites as the camera
/// climbs and spawns stars above a set height.
/// </summary>
public class SnowmanStackerBackground : MonoBehaviour
{
    //the camera that is used to calculate bg color at a given height
    public Transform camTransform;
    public List<Color> colorSequence = new List<Color>();

    // the height at which each color will start to rule the background
    // Make sure this is the same size as the color list!
	public List<float> camHeightMap = new List<float>();

    public List<GameObject> cloudPrefabs = new List<GameObject>();
	private Color bottomColor = Color.red;
    private Color topColor = Color.blue;
	private Color grainColor = Color.gray;
    public Vector2 sunPos = Vector2.zero;
    public Vector2 moonPos = Vector2.zero;
    public GameObject grainPrefab;
    public GameObject sunPrefab;
    public GameObject moonPrefab;
    public List<GameObject> starPrefabs = new List<GameObject>();
    // the height at which stars will start spawning
    public float starsMinHeight;
    // the x spread (in units) the spawned stars can have from the center
    public float starsXSpread = 7.5f;
    // the y step (in units) by which the stars can be spawned
    public float starsYStep = 4f;

    public Transform starsParent;

    public float planetsMinHeight;
    public List<GameObject> planetPrefabs = new List<GameObject>();

    public Transform objectsParent;

    public float cloudsMinHeight;
    public float cloudsMaxHeight;

    public List<Transform> grains = new List<Transform>();
    public List<Vector2> initialGrainPoses = new List<Vector2>();
    // the conversion from cam y value to background move for grains
    public float grainCamYOffset = 8.8f;

    public List<Transform> backObjects = new List<Transform>();

    public float starsHeight1;
    public float starsHeight2;
    public float starsHeight3;

    public bool BlockUpdate;

	private int curColorIndex;
    private Mesh mesh;
    private float nextStarSpawnHeight;

    private Vector3 _savedObjectPosition;
    private Vector3 _savedStarsPosition;

    private Color savedTop;
    private Color savedBottom;

    private float _timeRev;

    // Use this for initialization
    void Start()
    {
        // Reading .mesh gives this renderer its own mesh instance, so vertex colours set later do
        // not touch the shared asset.
        mesh = GetComponent<MeshFilter>().mesh;
		// set starting bottom color as first in color sequence
		bottomColor = colorSequence[curColorIndex];
		topColor = colorSequence[curColorIndex];
        nextStarSpawnHeight = starsMinHeight;
        BlockUpdate = false;
        // Colours go onto the mesh once here so the first frame already shows the first colour in
        // the sequence.
        SetColors();
        _savedObjectPosition = objectsParent.position;
        _savedStarsPosition = starsParent.position;
    }

    /// <summary>
    /// Saves the current colours as the start of a fade back to the first colour; the fade itself
    /// runs in Update while BlockUpdate is set.
    /// </summary>
    public void Reverse()
    {
        savedTop = topColor;
        savedBottom = bottomColor;
        _timeRev = 0;

        for (int i = 0; i < grains.Count; i++)
        {
            Transform grain = grains[i];
            // Grains are restacked one offset apart, e.g. with an offset of 8.8 the third grain
            // sits at local y 17.6.
            grain.localPosition = new Vector3(grain.localPosition.x, grainCamYOffset * i, grain.localPosition.z);
        }

        foreach (Transform child in starsParent)
        {
            Destroy(child.gameObject);
        }
    }
    // Update is called once per frame
    void Update()
    {
        if (BlockUpdate)
        {
            // _timeRev grows by half of deltaTime per frame, so the fade reaches colorSequence[0]
            // after about two seconds; Lerp clamps it after that.
            topColor = Color.Lerp(savedTop, colorSequence[0], _timeRev);
            bottomColor = Color.Lerp(savedBottom, colorSequence[0], _timeRev);

            _timeRev += Time.deltaTime * 0.5f;

            SetColors();

            return;
        }
        // Colour height is measured two units below the camera.
        float camY = camTransform.position.y - 2f;

		// colors and grains update
		// if this is not the last color
		if (curColorIndex < colorSequence.Count - 1)
		{
			// relative position of camera inbetween current and next color in map
			float relativePos = (camY - camHeightMap[curColorIndex]) / (camHeightMap[curColorIndex + 1] - camHeightMap[curColorIndex]);

			// top color goes from one color to the next
			topColor = Color.Lerp (colorSequence [curColorIndex], colorSequence [curColorIndex + 1], Mathf.Abs (relativePos));
            // set grain color differently
			grainColor = Color.Lerp(topColor, Color.black, 0.3f);
			// bottom color follows the top color
			bottomColor = topColor;
            // Mathf.Abs(relativePos) means that below the current band's start the colour blends
            // toward the next colour, the same as above it.
            SetColors ();

			// The sign of relativePos picks the step, so the index can also go down a band when
			// the camera drops below the start.
			if (Mathf.Abs (relativePos) >= 1) {
				// if top color reaches end color index is changed by 1, branding it as the new base color
				curColorIndex += Mathf.RoundToInt(relativePos/Mathf.Abs(relativePos));

                // Stepping past the last colour, or below the first, is clamped back, so the last
                // colour stays once it is reached and the index never leaves the lists.
                if (curColorIndex == colorSequence.Count)
                {
                    curColorIndex = colorSequence.Count - 1;
                }
                if (curColorIndex < 0)
                {
                    curColorIndex = 0;
                }
			}
		}

        // stars
        if (camTransform.position.y + grainCamYOffset > nextStarSpawnHeight)
        {
            // add prefabs at random height if height is more than min height for them
            float grainY = camTransform.position.y + grainCamYOffset;

            // Each factor grows from 0 at starsMinHeight to 1 at its own height, e.g. min 10,
            // height1 30 and grain height 20 give factor1 0.5.
            float distance = grainY - starsMinHeight;
            var factor1 = Mathf.Clamp01(distance / (starsHeight1 - starsMinHeight));
            var factor2 = Mathf.Clamp01(distance / (starsHeight2 - starsMinHeight));
            var factor3 = Mathf.Clamp01(distance / (starsHeight3 - starsMinHeight));
            // The int overload of Random.Range excludes the max, so Range(1, 1) and Range(1, 2)
            // give 1 and Range(3, 4) gives 3; the counts are these numbers times the factors, cast
            // down.
            var starCount1 = (int)((UnityEngine.Random.Range(1, 1) * factor3));
            var starCount2 = (int)(UnityEngine.Random.Range(1, 2) * factor2);
            var starCount3 = (int)((UnityEngine.Random.Range(3, 4) * factor1));

            for (var i = 0; i < starCount1; ++i)
            {
                var star = Instantiate(
                    starPrefabs[0],
                    new Vector3(
                        UnityEngine.Random.Range(-starsXSpread, starsXSpread),
                        grainY + UnityEngine.Random.Range(0, starsYStep),
                        0),
                    Quaternion.Euler(0, 0, UnityEngine.Random.Range(-45f, 45f))) as GameObject;
                star.transform.parent = starsParent;
            }

            for (var i = 0; i < starCount2; ++i)
            {
                var star = Instantiate(
                    starPrefabs[1],
                    new Vector3(
                        UnityEngine.Random.Range(-starsXSpread, starsXSpread),
                        grainY + UnityEngine.Random.Range(0, starsYStep),
                        0),
                    Quaternion.identity) as GameObject;
                star.transform.parent = starsParent;
            }

            for (var i = 0; i < starCount3; ++i)
            {
                var star = Instantiate(
                    starPrefabs[2],
                    new Vector3(
                        UnityEngine.Random.Range(-starsXSpread, starsXSpread),
                        grainY + UnityEngine.Random.Range(0, starsYStep),
                        0),
                    Quaternion.Euler(0, 0, UnityEngine.Random.Range(-45f, 45f))) as GameObject;
                star.transform.parent = starsParent;
            }

			// The spawn height moves up one step whether or not any star was made, so each band of
			// starsYStep is tried once.
			nextStarSpawnHeight += starsYStep;
		}
    }

    /// <summary>
    /// Runs after Update so grains are checked against the camera position set this frame.
    /// </summary>
    private void LateUpdate()
    {
        if (BlockUpdate)
            return;

        for (int i = 0; i < grains.Count; i++)
        {
            Transform grain = grains[i];

            float camY = camTransform.position.y;

            if(camY > grain.position.y + grainCamYOffset)
            {
                // if the camera passes the grain by one offset, move it up by two offsets
                grain.Translate(0f, grainCamYOffset * 2, 0);
            }
        }
    }

    /// <summary>
    /// Must run after Start, which takes the saved parent positions that are restored here.
    /// </summary>
    public void Reset()
    {
        for (int i = 0; i < grains.Count; i++)
        {
            Transform grain = grains[i];
            grain.localPosition = new Vector3(grain.localPosition.x, grainCamYOffset * i, grain.localPosition.z);
        }

        foreach (Transform child in starsParent)
        {
            Destroy(child.gameObject);
        }

        nextStarSpawnHeight = starsMinHeight;
        curColorIndex = 0;

        bottomColor = colorSequence[curColorIndex];
        topColor = colorSequence[curColorIndex];

        SetColors();

        objectsParent.position = _savedObjectPosition;
        starsParent.position = _savedStarsPosition;
    }

    /// <summary>
    /// The camera passes the negative of its own move, so grains, objects and stars shift against
    /// the camera and scroll slower than the world.
    /// </summary>
    public void OnCameraMoved(float y)
    {
        foreach (var item in grains)
        {
            item.Translate(0f, y, 0f);
        }

        objectsParent.Translate(0f, y, 0f);
        starsParent.Translate(0f, y, 0f);
    }

    /// <summary>
    /// Vertices 0 and 2 take the bottom colour and 1 and 3 the top one; the mesh needs at least
    /// four vertices.
    /// </summary>
    private void SetColors()
    {
        Color[] colors = new Color[mesh.vertices.Length];
        colors[0] = bottomColor;
        colors[1] = topColor;
        colors[2] = bottomColor;
        colors[3] = topColor;
        mesh.colors = colors;
        // colors array sets colors of vertices

        for (int i = 0; i < grains.Count; i++)
        {
            grains[i].GetComponent<SpriteRenderer>().color = grainColor;
        }
    }
}
