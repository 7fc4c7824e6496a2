/*
 * Holds one time segment of an acquisition, stored in MSTS.xml.
 */
using System;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Times are in minutes from the start of the run; FixedCycleLength is the cycle time, if
    /// fixed.
    /// </summary>
    public class Timesegment
    {
        public int TimeSegmentID { get; set; }

        public double Starttime { get; set; }

        public double Endtime { get; set; }

        public double FixedCycleLength { get; set; }

        public int NumberOfScans { get; set; }
    }
}
