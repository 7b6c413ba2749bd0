// Stand-in for the Vuforia AR SDK (namespace Vuforia), written for running the game outside Unity. The AR camera is a
// device: it becomes initialised when a VuforiaBehaviour is enabled (or the camera is initialised), records what it is
// asked, and reports a tracked target only when a test says so (StateManager.PutTargetInViewForTest).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Vuforia {
    // Bases of the project's own Vuforia behaviours (src/Vuforia); they add nothing the game uses.
    public class BackgroundPlaneAbstractBehaviour : MonoBehaviour { }
    public class CloudRecoAbstractBehaviour : MonoBehaviour { }
    public class CylinderTargetAbstractBehaviour : TrackableBehaviour { }
    public class DeviceTrackerAbstractBehaviour : MonoBehaviour { }
    public class DigitalEyewearAbstractBehaviour : MonoBehaviour { }
    public class HideExcessAreaAbstractBehaviour : MonoBehaviour { }

    /// <summary>The AR camera's behaviour (on the ARCamera object). Enabling it initialises Vuforia.</summary>
    public class VuforiaBehaviour : MonoBehaviour {
        private static VuforiaBehaviour _instance;
        private readonly List<Action<bool>> _pauseCallbacks = new List<Action<bool>>();

        static VuforiaBehaviour() { Engine.ResetStatics += () => _instance = null; }

        public static VuforiaBehaviour Instance {
            get {
                if (_instance == null) _instance = FindObjectOfType<VuforiaBehaviour>();
                return _instance;
            }
        }

        public void RegisterOnPauseCallback(Action<bool> callback) { _pauseCallbacks.Add(callback); }

        private void Awake() { if (_instance == null) _instance = this; }
        private void OnEnable() { VuforiaManager.Instance.Initialise("VuforiaBehaviour enabled"); }
        private void OnDestroy() { if (_instance == this) _instance = null; }

        // The engine sends this when the app is paused or resumed; Vuforia hands it on to the registered callbacks.
        private void OnApplicationPause(bool paused) {
            Debug.Log("Vuforia: " + (paused ? "paused" : "resumed"));
            foreach (var c in _pauseCallbacks.ToList()) c(paused);
        }
    }

    public class VuforiaManager {
        private static VuforiaManager _instance;
        static VuforiaManager() { Engine.ResetStatics += () => _instance = null; }
        public static VuforiaManager Instance { get { return _instance ?? (_instance = new VuforiaManager()); } }

        public bool Initialized { get; private set; }

        internal void Initialise(string why) {
            if (Initialized) return;
            Initialized = true;
            CameraDevice.Instance.Running = true;
            Debug.Log("Vuforia: initialised (" + why + ")");
        }
    }

    public class TrackerManager {
        private static TrackerManager _instance;
        static TrackerManager() { Engine.ResetStatics += () => _instance = null; }
        public static TrackerManager Instance { get { return _instance ?? (_instance = new TrackerManager()); } }

        private readonly StateManager _stateManager = new StateManager();
        public StateManager GetStateManager() { return _stateManager; }
    }

    public class StateManager {
        private static readonly List<TrackableBehaviour> _inView = new List<TrackableBehaviour>();
        static StateManager() { Engine.ResetStatics += () => _inView.Clear(); }

        internal StateManager() { }

        /// <summary>The targets the camera sees: only while Vuforia is initialised and the camera runs.</summary>
        public IEnumerable<TrackableBehaviour> GetActiveTrackableBehaviours() {
            _inView.RemoveAll(t => t == null);
            if (!VuforiaManager.Instance.Initialized || !CameraDevice.Instance.Running) return new TrackableBehaviour[0];
            return _inView.ToList();
        }

        // --- test side -------------------------------------------------------------------------
        /// <summary>A target comes into the camera's view: the scene's TrackableBehaviour of that name, or a new
        /// object "Target name" carrying one. It is reported as tracked until ClearTargetsForTest.</summary>
        public static TrackableBehaviour PutTargetInViewForTest(string name) {
            var t = UnityEngine.Object.FindObjectsOfType<TrackableBehaviour>().FirstOrDefault(b => b.TrackableName == name);
            if (t == null) {
                t = new GameObject("Target " + name).AddComponent<TrackableBehaviour>();
                t.TrackableName = name;
            }
            t.CurrentStatus = TrackableBehaviour.Status.TRACKED;
            if (!_inView.Contains(t)) _inView.Add(t);
            Debug.Log("Vuforia: target in view: " + name);
            return t;
        }

        /// <summary>Every target leaves the camera's view.</summary>
        public static void ClearTargetsForTest() {
            foreach (var t in _inView) if (t != null) t.CurrentStatus = TrackableBehaviour.Status.NOT_FOUND;
            _inView.Clear();
        }
    }

    public class TrackableBehaviour : MonoBehaviour {
        public enum Status { NOT_FOUND = -1, UNKNOWN = 0, UNDEFINED = 1, DETECTED = 2, TRACKED = 3, EXTENDED_TRACKED = 4 }
        public string TrackableName;
        public Status CurrentStatus { get; internal set; } = Status.NOT_FOUND;
    }

    public class CameraDevice {
        public enum FocusMode { FOCUS_MODE_NORMAL, FOCUS_MODE_TRIGGERAUTO, FOCUS_MODE_CONTINUOUSAUTO, FOCUS_MODE_INFINITY, FOCUS_MODE_MACRO }
        public enum CameraDirection { CAMERA_DEFAULT, CAMERA_BACK, CAMERA_FRONT }

        private static CameraDevice _instance;
        static CameraDevice() { Engine.ResetStatics += () => _instance = null; }
        public static CameraDevice Instance { get { return _instance ?? (_instance = new CameraDevice()); } }

        /// <summary>What the camera was asked, in order, e.g. "SetFocusMode FOCUS_MODE_CONTINUOUSAUTO", "Init CAMERA_FRONT".</summary>
        public readonly List<string> Calls = new List<string>();
        public FocusMode CurrentFocusMode { get; private set; } = FocusMode.FOCUS_MODE_NORMAL;
        public CameraDirection Direction { get; private set; } = CameraDirection.CAMERA_DEFAULT;
        public bool TorchOn { get; private set; }
        public bool Running { get; internal set; }

        private bool Record(string call) {
            Calls.Add(call);
            Debug.Log("Vuforia camera: " + call);
            return true;
        }

        public bool SetFocusMode(FocusMode mode) { CurrentFocusMode = mode; return Record("SetFocusMode " + mode); }
        public bool SetFlashTorchMode(bool on) { TorchOn = on; return Record("SetFlashTorchMode " + on); }
        public bool Stop() { Running = false; return Record("Stop"); }
        public bool Deinit() { Running = false; return Record("Deinit"); }
        public bool Init(CameraDirection direction) {
            Direction = direction;
            Record("Init " + direction);
            VuforiaManager.Instance.Initialise("camera initialised");
            Running = false;
            return true;
        }
        public bool Start() { Running = true; return Record("Start"); }
    }
}
