/*
 * Shows a device camera feed as the main texture of this object's mesh material and orients the
 * object to match it. Turning a camera on stops and destroys any earlier feed, creates a
 * WebCamTexture for the chosen device and starts it. A coroutine then waits for real frame
 * dimensions before it sets rotation and scale. The chosen facing is kept so SwitchCamera can
 * toggle, and the flip flag worked out once the feed is ready is exposed through VFlipped.
 */
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Device
{ 
    [RequireComponent(typeof(Renderer))]
    public class WebCam : MonoBehaviour
    {
        [SerializeField]
        private bool _autoStart;

        private MeshRenderer _renderer;

        private WebCamTexture _webCamTexture;

        private bool _isFrontFacing;

        private bool _isVFlipped;


        private void Awake ()
        {
            _renderer = GetComponent<MeshRenderer>();
        }

        private void Start ()
        {
            // The renderer is already cached, because Unity runs Awake before Start.
            if (_autoStart)
            {
                TurnOnRearCamera();
            }
        }

        private void OnDestroy()
        {
            TurnOffCamera();
        }

        public void TurnOnFrontCamera()
        {
            TurnOnCamera(CameraFacing.Front);
        }

        public void TurnOnRearCamera()
        {
            TurnOnCamera(CameraFacing.Rear);
        }

        public void SwitchCamera()
        {
            if (_isFrontFacing)
            {
                TurnOnRearCamera();
            }
            else
            {
                TurnOnFrontCamera();
            }
        }

        public void TurnOnCamera(CameraFacing cameraFacing)
        {
            var devices = WebCamTexture.devices;

            Debug.Log("camera: " + devices.Length + " device(s)");
            if (devices.Length == 0)
            {
                return;
            }

            // If no device has the wanted facing, index 0 is used; if several do, the loop keeps
            // the last match.
            var cameraIndex = 0;
            for (var i = 0; i < devices.Length; i++)
            {       
                if (devices[i].isFrontFacing == (cameraFacing == CameraFacing.Front))
                {
                    cameraIndex = i;
                }
            }

            // Read back from the device, so the flag matches what was actually chosen, even when
            // the fallback picked the other facing.
            _isFrontFacing = devices[cameraIndex].isFrontFacing;
            Debug.Log("camera " + cameraIndex + " : " + devices[cameraIndex].name);
            TurnOn(devices[cameraIndex].name);
        }
    
        public void TurnOffCamera()
        {
            if (_webCamTexture != null)
            {
                _webCamTexture.Stop();
                Destroy(_webCamTexture);
            }
        }

        /// <summary>
        /// A camera must already be on, because _webCamTexture is used here without a check;
        /// TakePhoto has the same need.
        /// </summary>
        public bool WasUpdated()
        {
            return _webCamTexture.didUpdateThisFrame;
        }

        public bool VFlipped()
        {
            return _isVFlipped;
        }

        public Texture2D TakePhoto()
        {
            // Copies the current frame into a new texture the size of the feed and returns it to
            // the caller.
            var photo = new Texture2D(_webCamTexture.width, _webCamTexture.height);
            photo.SetPixels32(_webCamTexture.GetPixels32());
            photo.Apply();
            return photo;
        }

        private void TurnOn(string camName)
        {
            TurnOffCamera();

            _webCamTexture = new WebCamTexture(camName);

            _renderer.material.mainTexture = _webCamTexture;
            _webCamTexture.Play();

            // Size and rotation are read later because they are not ready right after Play.
            StartCoroutine(DoWaitForCamera());
        }

        private IEnumerator DoWaitForCamera()
        {
            // Widths under 100 pixels are treated as not ready yet, so the coroutine checks again
            // each frame.
            while (_webCamTexture.width < 100)
            {
                yield return null;
            }

            var rotationAngle = _webCamTexture.videoRotationAngle;
            // Example: an angle of 270 sets the flag and turns the object by -270 degrees about z;
            // an angle of 90 does not set it.
            _isVFlipped = rotationAngle > 90;
            transform.eulerAngles = new Vector3(0, 0, -rotationAngle);

            var ratio = (float)_webCamTexture.width / (float)_webCamTexture.height;
            // X carries the aspect ratio and is negated to mirror the front camera; Y is negated
            // on iPhone. Example: a 1280x720 rear feed gives (1.78, 1, 1), and the next line makes
            // that (2.67, 1.5, 1.5).
            transform.localScale = new Vector3(ratio * (_isFrontFacing ? -1 : 1), Application.platform == RuntimePlatform.IPhonePlayer ? -1 : 1, 1f);
            transform.localScale *= 1.5f;
        }
    }
}
