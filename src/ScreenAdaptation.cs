/*
 * On start, forces each assigned camera to a 9:16 aspect and skips empty slots.
 */
using UnityEngine;

public class ScreenAdaptation : MonoBehaviour
{
    public static bool Landscape { get; set; }
    public Camera[] cameras;

    void Start()
    {
        foreach (var cam in cameras)
        {
            if (cam == null) continue;
            cam.aspect = 0.5625f;
        }
    }
}
