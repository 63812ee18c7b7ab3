using UnityEngine;

public class TSUtils {
    /// <summary>
    /// True on a device with at least 1 GB of memory. Contact effects and the frigate's damage
    /// stages only run on such devices.
    /// </summary>
    public static bool IsHighEndDevice() {
        return SystemInfo.systemMemorySize >= 1024;
    }
}
