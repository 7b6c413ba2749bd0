/*
 * Records stroke points that lie more than Distance apart and hands out a random one as an emit
 * position. Init starts the snow filler, the background growth and the snow particles.
 */
using System.Collections.Generic;
using UnityEngine;

public class LineEmitter : MonoBehaviour
{
    public float Distance;
    public GameObject SnowParticles;
    public SnowFiller Filler;
    public CustomBackground CustomBack;

    [SerializeField]
    private SnowFlakeTutorial_p2 _tutorial;

    private Vector2 _prevPos;

    private readonly List<Vector2> _emitPositions = new List<Vector2>(); 

    public void TryPutPoint(Vector2 pos)
    {
        // _prevPos starts at (0,0) and ClearPoints does not reset it, so a new stroke's first
        // point is compared with the previous stroke's last kept point.
        if (Vector2.Distance(pos, _prevPos) > Distance)
        {
            _emitPositions.Add(pos);
            _prevPos = pos;
        }
    }

    public void ClearPoints()
    {
        _emitPositions.Clear();
    }
  
    public void Init(ILineVertex vertex)
    {
        Filler.InitAndIncreaseRate();
        CustomBack.InitAndInsreaseRate();
        SnowParticles.SetActive(true);
    }

    public Vector3 GetPosition()
    {
        if (_emitPositions.Count == 0)
        {
            // With no recorded points, this returns the origin and leaves the tutorial running.
            return Vector3.zero;
        }
        _tutorial.StopTutorial();
        var r = UnityEngine.Random.Range(0, _emitPositions.Count);
        return new Vector3(_emitPositions[r].x, _emitPositions[r].y, _emitPositions[r].y);
    }
}
