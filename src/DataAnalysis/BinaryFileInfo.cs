/*
 * Holds the bytes of one scan's spectra, as the instrument hands them to the writer.
 */
using System;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// The profile bytes go to MSProfile.bin and the peak bytes to MSPeak.bin; either may be null.
    /// </summary>
    public class BinaryFileInfo
    {
        public byte[] ProfileData { get; set; }

        public byte[] PeakData { get; set; }
    }
}
