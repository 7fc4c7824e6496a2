/*
 * Holds one instrument-specific value of a scan, stored in MSScan_XSpecific.bin after the ScanID
 * of its scan.
 */
using System;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Written as Name (a length-prefixed string) and Value (Double).
    /// </summary>
    public class MSScan_XSpecific
    {
        public string Name { get; set; }

        public double Value { get; set; }
    }
}
