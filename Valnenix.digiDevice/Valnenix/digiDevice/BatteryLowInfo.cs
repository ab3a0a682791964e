/*
 * Holds a count of low-battery incidents and the local time tracking began, set when the object is
 * created.
 */
using System;

namespace Valnenix.digiDevice
{
    internal class BatteryLowInfo
    {
        public BatteryLowInfo()
        {
            IncidentCount = 0;
            FirstEvent = DateTime.Now;
        }

        public int IncidentCount { get; set; }
        public DateTime FirstEvent { get; set; }
    }
}
