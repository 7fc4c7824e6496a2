/*
 * Holds one scan's record in MSScan.bin: its id and time, set by the caller, and where its
 * spectra and calibration lie in the other binary files, set by the writer.
 */
using System;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Offsets are byte positions in their files; a CalibrationOffset of -1 means the scan has no
    /// runtime calibration.
    /// </summary>
    public class ScanDetails
    {
        public int ScanID { get; set; }

        public double ScanTime { get; set; }

        public long ProfileOffset { get; set; }

        public int ProfileLength { get; set; }

        public long PeakOffset { get; set; }

        public int PeakLength { get; set; }

        public long CalibrationOffset { get; set; }

        /// <summary>
        /// A copy that later changes to this record do not reach.
        /// </summary>
        public ScanDetails Clone()
        {
            return (ScanDetails)MemberwiseClone();
        }
    }
}
