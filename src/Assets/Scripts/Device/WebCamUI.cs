/*
 * Shows a device camera live in a RawImage and copies frames from it. TurnOnCamera picks a device
 * by facing, stops any running camera, then creates a WebCamTexture, puts it on the image and
 * plays it. SwitchCamera asks for the opposite of the facing last started. TakePhoto copies the
 * current frame into a new Texture2D.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Device
{
    /// <summary>
    /// The camera shown in a RawImage; WebCam shows it on a mesh instead.
    /// </summary>
    public class WebCamUI : MonoBehaviour
    {
        [SerializeField]
        private RawImage _targetTexture;

        public RawImage TargetTexture
        {
            get { return _targetTexture; }
            set { _targetTexture = value; }
        }

        private WebCamTexture _webCamTexture;

        private bool _isFrontFacing;

        public bool IsRunning
        {
            get { return _webCamTexture != null && _webCamTexture.isPlaying; }
        }

        /// <summary>
        /// The facing of the last camera started, still readable after it is turned off.
        /// </summary>
        public bool IsFrontFacing
        {
            get { return _isFrontFacing; }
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
            if (devices.Length == 0)
            {
                // With no devices nothing changes, and a camera already running keeps running.
                return;
            }

            // The last matching device wins. If none match, device 0 stays, so asking for Rear on
            // a phone with only a front camera starts the front one.
            var cameraIndex = 0;
            for (var i = 0; i < devices.Length; i++)
            {
                if (devices[i].isFrontFacing == (cameraFacing == CameraFacing.Front))
                {
                    cameraIndex = i;
                }
            }

            TurnOffCamera();
            // The facing comes from the chosen device, not from the request, so SwitchCamera
            // toggles from what actually started.
            _isFrontFacing = devices[cameraIndex].isFrontFacing;
            _webCamTexture = new WebCamTexture(devices[cameraIndex].name);
            _targetTexture.texture = _webCamTexture;
            _webCamTexture.Play();
        }

        public void TurnOffCamera()
        {
            if (_webCamTexture != null)
            {
                _webCamTexture.Stop();
                // Destroy frees the texture as well as stopping it.
                Destroy(_webCamTexture);
                _webCamTexture = null;
            }
        }

        public Texture2D TakePhoto()
        {
            // The camera must have been started, and the photo takes the texture's current width
            // and height.
            var photo = new Texture2D(_webCamTexture.width, _webCamTexture.height);
            photo.SetPixels32(_webCamTexture.GetPixels32());
            photo.Apply();
            return photo;
        }
    }
}
