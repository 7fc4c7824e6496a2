/*
 * Holds the definition of one actual, a value the instrument records during the run. The
 * definitions are stored in MSActualDefs.xml, and a definitions file given to the writer has the
 * same form.
 */
using System;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// PerScan actuals are recorded with each scan, the others periodically.
    /// </summary>
    public class MSActualDef
    {
        public int ActualID { get; set; }

        public string Name { get; set; }

        public bool PerScan { get; set; }
    }
}
