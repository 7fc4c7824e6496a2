/*
 * Holds the whole content of MSTS.xml: every time segment and the IRM status.
 */
using System;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Written with XmlSerializer, replacing the file each time.
    /// </summary>
    public class MSTimeSegments
    {
        public Timesegment[] TimeSegments { get; set; }

        public IRMStatus StatusForIRM { get; set; }
    }
}
