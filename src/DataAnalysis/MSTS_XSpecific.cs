/*
 * Holds one instrument-specific value of a time segment, stored in MSTS_XSpecific.xml.
 */
using System;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// TimeSegmentID joins the value to its segment in MSTS.xml.
    /// </summary>
    public class MSTS_XSpecific
    {
        public int TimeSegmentID { get; set; }

        public string Name { get; set; }

        public string Value { get; set; }
    }
}
