/*
 * Whenever this object is enabled, makes its LineRecorder, cached in Awake, the one InkManager
 * uses.
 */
using UnityEngine;

public class LineRecorderPicker : MonoBehaviour {

    public InkManager InkManager;

    private LineRecorder _lineRecorder;
	// Use this for initialization
    void Awake()
    {
        _lineRecorder = gameObject.GetComponent<LineRecorder>();
    }

	void OnEnable () 
    {
        InkManager.LineRecorder = _lineRecorder;
	}
	
}
