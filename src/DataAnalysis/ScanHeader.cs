/*
 * Holds the scan header: what the scans of an acquisition have in common. The writer stores its
 * fields at the start of MSScan.bin, after the file header and before the scan records.
 */
using System;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Written as ScanType (a length-prefixed string), then MinMass and MaxMass (Double).
    /// </summary>
    public class ScanHeader
    {
        public string ScanType { get; set; }

        public double MinMass { get; set; }

        public double MaxMass { get; set; }
    }
}
