/*
 * Holds the kinds of binary file in a data folder; ArcherBinaryWriter writes the kind into the
 * header of each file, so a reader can tell what the file holds.
 */
using System;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// One value per binary file that the writer makes.
    /// </summary>
    public enum FileType
    {
        PicardMS_ScanBinaryFile = 1,
        PicardMS_ProfileBinaryFile = 2,
        PicardMS_PeakBinaryFile = 3,
        PicardMS_MassCalBinaryFile = 4,
        PicardMS_ScanXSpecificBinaryFile = 5,
        PicardMS_ScanActualBinaryFile = 6,
        PicardMS_PeriodicActualBinaryFile = 7
    }
}
