/*
 * Holds the runtime calibration of one scan, written to MSMassCal.bin as a count and the values.
 */
using System;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// The coefficients in the order the instrument gives them.
    /// </summary>
    public class RunTimeCalibCoeff
    {
        public double[] CalibCoeff { get; set; }
    }
}
