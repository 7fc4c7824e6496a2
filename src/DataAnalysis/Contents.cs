/*
 * Holds what the data folder contains, stored in Contents.xml. The writer writes an empty one when
 * it creates the folder, and the caller's when it begins storing data.
 */
using System;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Written with XmlSerializer.
    /// </summary>
    public class Contents
    {
        public string InstrumentName { get; set; }

        public DateTime AcquiredTime { get; set; }
    }
}
