/*
 * Extension methods that convert angles between degrees and radians, and wrap a degree value into
 * the range from 0 up to but not including 360.
 */
using System;

namespace HikeEmpire.Tiles
{
    public static class Tools
    {
        public static double ToRadians(this double degrees)
        {
            return (degrees / 180.0) * Math.PI;
        }


        /// <summary>
        /// The float overloads widen to double first, so every conversion returns a double.
        /// </summary>
        public static double ToRadians(this float degrees)
        {
            return (degrees / 180.0) * Math.PI;
        }


        public static double ToDegrees(this double radians)
        {
            return radians / Math.PI * 180.0f;
        }


        public static double ToDegrees(this float radians)
        {
            return radians / Math.PI * 180.0f;
        }


        public static double NormalizeDegrees(this double degrees)
        {
            if (degrees >= 360.0)
            {
                // Floor counts the whole turns to remove, so 725 / 360 floors to 2 and 725 - 720
                // leaves 5; exactly 360 leaves 0.
                double intPart = Math.Floor(degrees / 360.0);
                degrees -= 360.0 * intPart;
            }
            else if (degrees < 0)
            {
                // Rounding up adds just enough full turns, so -360 returns 0 and -30 returns 330.
                double intPart = Math.Ceiling(-degrees / 360.0);
                degrees += 360.0 * intPart;
            }

            return degrees;
        }

    }
}
