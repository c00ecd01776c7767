// Stand-in for the device's haptic engine: every vibration asked for while enabled is recorded in Log.
using System.Collections.Generic;

namespace DallaVo
{
    public static class HapticFeedback
    {
        public enum ImpactStyle
        {
            Light,
            Medium,
            Heavy,
        }

        /// <summary>
        /// One line per vibration, "Impact Medium" or "Selection".
        /// </summary>
        public static readonly List<string> Log = new List<string>();

        public static bool Available => true;
        public static bool enabled { get; set; } = true;

        public static void ImpactVibrate(ImpactStyle style)
        {
            if (enabled)
            {
                Log.Add("Impact " + style);
            }
        }

        public static void SelectionVibrate()
        {
            if (enabled)
            {
                Log.Add("Selection");
            }
        }
    }
}
