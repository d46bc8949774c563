/*
 * On start, requests the 720x1280 design resolution and logs the screen resolution that results.
 */
using UnityEngine;

public class PropsControl : MonoBehaviour
{

    /// <summary>
    /// 策划scene尺寸
    /// </summary>
    public const int DesignWidth = 720, DesignHeight = 1280;

	void Start () {
        bool isDesktop = Application.platform == RuntimePlatform.WindowsPlayer
            || Application.platform == RuntimePlatform.LinuxPlayer
            || Application.platform == RuntimePlatform.OSXPlayer;
        // Fullscreen is requested everywhere except the Windows, Linux and macOS standalone
        // players, so desktop builds run windowed.
        Screen.SetResolution(DesignWidth, DesignHeight, !isDesktop);
        Debug.Log(string.Format("Screen.currentResolution={0}x{1}", Screen.currentResolution.width, Screen.currentResolution.height));
	}
}
