// Stand-in for the Jelly Sprites soft-body plugin (JellySprite, JellySpriteReferencePoint), written for running the game
// outside Unity. The body is a central point and a ring of points, each a child object carrying the sprite's tag and a
// name made from the sprite's name, with a Rigidbody2D, a CircleCollider2D and a JellySpriteReferencePoint. The physics
// is not simulated: bodies keep the values they are given. A collision that the host sends to a point is handed on to
// the sprite as OnJellyCollisionEnter2D / OnJellyCollisionStay2D, as the plugin does.
using System;
using System.Collections.Generic;
using UnityEngine;

public class JellySprite : MonoBehaviour {
    private const int RingPoints = 8;
    private const float RingRadius = 0.5f;   // in the sprite's local units
    private const float PointRadius = 0.1f;

    public float m_Mass = 1f;
    public float m_GravityScale = 1f;
    public float m_Drag = 0f;
    public bool m_CentralBodyKinematic;
    public bool m_LockRotation;
    public bool m_AttachNeighbors;

    public class ReferencePoint {
        internal Vector3 RestPosition;
        internal ReferencePoint(GameObject go) {
            GameObject = go;
            Body2D = go.GetComponent<Rigidbody2D>();
            Collider2D = go.GetComponent<CircleCollider2D>();
        }
        public GameObject GameObject { get; private set; }
        public Rigidbody2D Body2D { get; private set; }
        public CircleCollider2D Collider2D { get; private set; }
        public void SetKinematic(bool kinematic) { Body2D.isKinematic = kinematic; }
    }

    /// <summary>What the sprite receives when one of its points collides.</summary>
    public class JellyCollision2D {
        public Collision2D Collision2D;
    }

    [NonSerialized] private List<ReferencePoint> _points;
    [NonSerialized] private string _pointsNamedFor;

    public List<ReferencePoint> ReferencePoints { get { EnsurePoints(); return _points; } }
    public ReferencePoint CentralPoint { get { EnsurePoints(); return _points[0]; } }

    private void Awake() { EnsurePoints(); }
    private void Update() { EnsurePoints(); }

    // Makes the points once (or takes over those copied with the object by Instantiate) and keeps their names in step
    // with the sprite's name, which the game sets after Instantiate.
    private void EnsurePoints() {
        if (_points == null) {
            _points = new List<ReferencePoint>();
            foreach (Transform child in transform) {
                var rp = child.GetComponent<JellySpriteReferencePoint>();
                if (rp != null && rp.ParentJellySprite == gameObject)
                    _points.Add(new ReferencePoint(child.gameObject) { RestPosition = child.localPosition });
            }
            if (_points.Count == 0) {
                MakePoint(Vector3.zero, m_CentralBodyKinematic);
                for (int i = 0; i < RingPoints; i++) {
                    float a = 2f * Mathf.PI * i / RingPoints;
                    MakePoint(new Vector3(Mathf.Cos(a), Mathf.Sin(a), 0f) * RingRadius, false);
                }
                InitMass();
            }
        }
        if (_pointsNamedFor != gameObject.name) {
            _pointsNamedFor = gameObject.name;
            for (int i = 0; i < _points.Count; i++)
                if (_points[i].GameObject != null) _points[i].GameObject.name = gameObject.name + (i == 0 ? " Central Point" : " Point " + i);
        }
    }

    private void MakePoint(Vector3 localPosition, bool kinematic) {
        var go = new GameObject(gameObject.name + " Point");
        go.tag = gameObject.tag;
        go.layer = gameObject.layer;
        go.transform.SetParent(transform, false);
        go.transform.localPosition = localPosition;
        var body = go.AddComponent<Rigidbody2D>();
        body.isKinematic = kinematic;
        go.AddComponent<CircleCollider2D>().radius = PointRadius;
        go.AddComponent<JellySpriteReferencePoint>().ParentJellySprite = gameObject;
        _points.Add(new ReferencePoint(go) { RestPosition = localPosition });
    }

    /// <summary>Scales the sprite (and so its points) by a ratio of its current size.</summary>
    public void Scale(float scaleRatio) {
        EnsurePoints();
        var s = transform.localScale;
        transform.localScale = new Vector3(s.x * scaleRatio, s.y * scaleRatio, s.z);
    }

    /// <summary>Moves the sprite and its points to a world position.</summary>
    public void SetPosition(Vector3 position, bool resetVelocity = false) {
        EnsurePoints();
        transform.position = position;
        if (resetVelocity) StopBodies();
    }

    public void SetKinematic(bool isKinematic, bool centralPointOnly) {
        EnsurePoints();
        if (centralPointOnly) CentralPoint.SetKinematic(isKinematic);
        else foreach (var p in _points) p.SetKinematic(isKinematic);
    }

    /// <summary>Puts the body back in its rest shape at the given pose, at rest.</summary>
    public void Reset(Vector3 position, Vector3 rotation) {
        EnsurePoints();
        transform.position = position;
        transform.eulerAngles = rotation;
        foreach (var p in _points) {
            if (p.GameObject == null) continue;
            p.GameObject.transform.localPosition = p.RestPosition;
            p.GameObject.transform.localRotation = Quaternion.identity;
        }
        StopBodies();
        CentralPoint.SetKinematic(m_CentralBodyKinematic);
    }

    public void UpdateRotationLock() { CentralPoint.Body2D.freezeRotation = m_LockRotation; }

    /// <summary>Shares m_Mass out over the points.</summary>
    public void InitMass() {
        EnsurePoints();
        foreach (var p in _points) p.Body2D.mass = m_Mass / _points.Count;
    }

    public void AddForce(Vector2 force) {
        EnsurePoints();
        foreach (var p in _points) p.Body2D.AddForce(force);
    }

    private void StopBodies() {
        foreach (var p in _points) {
            if (p.Body2D == null) continue;
            p.Body2D.velocity = Vector2.zero;
            p.Body2D.angularVelocity = 0f;
        }
    }
}

/// <summary>On each point of a JellySprite: it hands the point's collisions on to the sprite.</summary>
public class JellySpriteReferencePoint : MonoBehaviour {
    public GameObject ParentJellySprite;

    private void OnCollisionEnter2D(Collision2D collision) { Forward("OnJellyCollisionEnter2D", collision); }
    private void OnCollisionStay2D(Collision2D collision) { Forward("OnJellyCollisionStay2D", collision); }

    private void Forward(string message, Collision2D collision) {
        if (ParentJellySprite == null) return;
        ParentJellySprite.SendMessage(message, new JellySprite.JellyCollision2D { Collision2D = collision }, SendMessageOptions.DontRequireReceiver);
    }
}
