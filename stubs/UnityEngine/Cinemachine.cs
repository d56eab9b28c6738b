// Stand-in for the Cinemachine package: a virtual camera that moves the main camera to its
// Follow target each LateUpdate, and the noise holder ScreenShake drives. Not the package itself.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineComponentBase : MonoBehaviour { }

    public class CinemachineBasicMultiChannelPerlin : CinemachineComponentBase
    {
        public float m_AmplitudeGain;
    }

    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public Transform Follow;
        CinemachineBasicMultiChannelPerlin noise = new CinemachineBasicMultiChannelPerlin();

        public T GetCinemachineComponent<T>() where T : CinemachineComponentBase => noise as T;

        void LateUpdate()
        {
            Camera cam = Camera.main;
            if (cam == null || Follow == null) return;
            Vector3 p = cam.transform.position;
            cam.transform.position = new Vector3(Follow.position.x, Follow.position.y, p.z);
        }
    }
}
