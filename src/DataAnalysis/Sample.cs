/*
 * Holds the sample that was run, stored in Worklist.xml.
 */
using System;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Written with XmlSerializer.
    /// </summary>
    public class Sample
    {
        public string SampleName { get; set; }

        public string SamplePosition { get; set; }
    }
}
