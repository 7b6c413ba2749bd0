/*
 * Spawns birds as the snowman grows taller. Each BirdSpawner entry gives a prefab index, a height
 * in feet and a flight direction. Start finds the SnowmanStacker, subscribes to its reset event
 * and sorts the entries by height. Each frame, MakeBirds compares the stacker's intFeet with the
 * next entry; once that height is reached, it spawns the bird beside the camera and moves to the
 * following entry, so at most one bird spawns per frame. A game reset destroys every spawned bird
 * and restarts from the lowest entry.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class BirdSpawner
{
	public int BirdId;
	public int HeightFeet;
	public bool Direction;
}

public class BirdsManager : MonoBehaviour 
{
	public List <BirdSpawner> Birds = new List<BirdSpawner>();
	public GameObject BirdsParent;
	public GameObject[] BirdType;

	private SnowmanStacker _snowmanStacker;
	/// <summary>
	/// Index into the height-sorted Birds list of the next entry to spawn; it only grows up to
	/// Birds.Count, and Reset sets it back to 0.
	/// </summary>
	private int _currentBirdId;

	private List <GameObject> _spawnedBirds = new List<GameObject>();

	void Start () 
	{
		Initialize();
		SortBirdsByHeight();
	}
	
	void Update () 
	{
		// Exceptions are swallowed.
		try
		{
			MakeBirds();
		}
		catch(System.Exception)
		{

		}

	}
	void OnEnable()
	{
		// Initialize subscribes in Start; this subscribes again when the object is re-enabled.
		if (_snowmanStacker != null)
			_snowmanStacker.OnGameReset += Reset;
	}

	void OnDisable()
	{
		_snowmanStacker.OnGameReset -= Reset;
	}

	void MakeBirds()
	{
		// Once every entry in Birds has spawned, there is nothing left to check.
		if(_currentBirdId < Birds.Count && CheckHeight())
		{
			_currentBirdId++;
		}
	}

	bool CheckHeight()
	{
		// Birds is sorted in ascending order, so only the next entry needs checking. With heights
		// 5 and 12 and intFeet 15, the first bird spawns this frame and the second on the next.
		if(_snowmanStacker.intFeet >= Birds[_currentBirdId].HeightFeet)
		{
			SpawnBird(_currentBirdId, Birds[_currentBirdId].Direction, Birds[_currentBirdId].BirdId);
			return true;
		}
		return false;
	}
	void Initialize()
	{
		_snowmanStacker = GameObject.Find("SnowmanStacker").GetComponent<SnowmanStacker>();
		_snowmanStacker.OnGameReset +=Reset;
	}

	void SpawnBird(int birdId, bool flyDirection, int birdTypeId)
	{
		GameObject bird = Instantiate(BirdType[Birds[birdId].BirdId].gameObject, MakeNewBirdPosition(flyDirection), Quaternion.identity) as GameObject;
		bird.transform.parent = BirdsParent.transform;
		// Direction is assigned before the new bird's Start runs, so BirdFlyManager uses it when
		// choosing its flight direction and flip.
		bird.GetComponent<BirdFlyManager>().Direction = flyDirection;
		_spawnedBirds.Add(bird);
	}

	Vector3 MakeNewBirdPosition(bool flyDirection)
	{
		Vector3 newBirdPosition = Camera.main.transform.position;

		if(flyDirection)
		{
			// A bird that flies toward negative x starts 30 units right of the camera, and one
			// that flies toward positive x starts 30 units left; both start 10 units above it at z
			// 0.
			newBirdPosition = new Vector3(newBirdPosition.x + 30, newBirdPosition.y + 10, 0);
		}
		else
		{
			newBirdPosition = new Vector3(newBirdPosition.x - 30, newBirdPosition.y + 10, 0);
		}
		return newBirdPosition;
	}

	void SortBirdsByHeight()
	{
		Birds.Sort((BirdSpawner a, BirdSpawner b) => a.HeightFeet.CompareTo(b.HeightFeet));
	}

	void Reset()
    {
        for(int i = 0; i < _spawnedBirds.Count; ++i)
        {
            Destroy(_spawnedBirds[i]);
        }
        _spawnedBirds.Clear();
		// Birds stays sorted after a reset, so spawning resumes from the lowest height.
		_currentBirdId = 0;

    }
}
