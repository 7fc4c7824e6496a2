/*
 * Holds a mass calibration: the flight-time constants and the polynomial terms. Default
 * calibrations are listed in DefaultMassCal.xml; delayed IRM coefficients arrive in the same form.
 */
using System;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// CalibrationID is set by the writer when the calibration is added to DefaultMassCal.xml.
    /// </summary>
    public class DefaultCalibCoeff
    {
        public int CalibrationID { get; set; }

        public double A { get; set; }

        public double To { get; set; }

        public double MinFlightTime { get; set; }

        public double MaxFlightTime { get; set; }

        public double[] PolynomialCoeff { get; set; }
    }
}
