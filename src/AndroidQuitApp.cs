/*
 * Each frame, once the genuineness check is available, quits the app if the check fails, and stops
 * checking after it passes.
 */
using UnityEngine;

public class AndroidQuitApp : MonoBehaviour
{
    /// <summary>
    /// Static, so one passing check covers every instance for the rest of the process.
    /// </summary>
    private static bool verifiedGenuine = false;

    void Update()
    {
        if (!verifiedGenuine && iPhoneUtils.isApplicationGenuineAvailable)
        {
            if (iPhoneUtils.isApplicationGenuine)
            {
                verifiedGenuine = true;
            }
            else
            {
                Application.Quit();
            }
        }
    }
}
