/*
 * Which way a device camera faces, used when WebCamUI picks a device.
 */
namespace Assets.Scripts.Device {
    public enum CameraFacing {
        Front,
        Rear
    }
}
