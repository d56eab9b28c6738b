/*
 * Sets the Cinemachine noise amplitude and resets it to 0 once the end time passes. Example:
 * shake(2, 0.5) at time 10 lasts until 10.5; with time 0 the previous end time is kept.
 */
using Cinemachine;
using UnityEngine;

public class ScreenShake : MonoBehaviour
{
    public static ScreenShake Instance { get; private set; }
    CinemachineVirtualCamera vCamera;
    float shakeTime;
    void Start()
    {
        Instance = this;
        shakeTime = 0f;
        vCamera = GetComponent<CinemachineVirtualCamera>();
    }
    void Update()
    {
        if (Time.time > shakeTime)
            shake(0);
    }
    public void shake(float intensity, float time=0)
    {
        vCamera
            .GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>()
            .m_AmplitudeGain = intensity;
        if (time != 0)
            shakeTime = Time.time + time;
    }
}
