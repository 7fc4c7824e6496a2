/*
 * Declares the dual COM contract of the base data writer: creating a data file, storing its
 * contents, sample, actual definitions, default calibration and time segments, and writing scans
 * with their spectra, actuals, runtime calibration and instrument-specific data.
 * IPicardDataWriter extends it with an open and close session.
 */
using System;
using System.Runtime.InteropServices;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Dual like IPicardDataWriter, with a fixed Guid of its own so that clients keep binding.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("C812FC70-D4D2-41BA-8445-C35A04C05A54")]
    public interface IBaseDataWriter
    {
        /// <summary>
        /// Creates the data folder, copies the scan schema into it and writes empty contents.
        /// </summary>
        void CreateDataFile(string dataFileName, string schemaFile, bool bOverwrite);

        /// <summary>
        /// As CreateDataFile, and copies the instrument-specific scan schema too.
        /// </summary>
        void CreateDataFile(string dataFileName, string schemaFile, string msscanXSpecificSchemaFileName, bool bOverwrite);

        /// <summary>
        /// Creates a data folder that holds no MS scans.
        /// </summary>
        void CreateDataFileForNonMSTranslation(string dataFileName, bool bOverwrite);

        /// <summary>
        /// Rewrites the contents file; taken only right after the data file is created.
        /// </summary>
        void BeginStoringData(Contents contentsInfo);

        /// <summary>
        /// Closes every file the writer still holds open.
        /// </summary>
        void EndStoringData();

        /// <summary>
        /// Writes the scan header; it comes before BeginWritingData.
        /// </summary>
        void WriteScanHeader(ScanHeader scanheaderInfo);

        /// <summary>
        /// Writes the device and starts taking scans.
        /// </summary>
        void BeginWritingData(Device msdevices);

        /// <summary>
        /// Ends taking scans and closes the scan files.
        /// </summary>
        void EndWritingData();

        /// <summary>
        /// Writes each scan's spectra and its scan record.
        /// </summary>
        void WriteData(BinaryFileInfo[] fileData, ScanDetails[] scanRecord);

        /// <summary>
        /// As WriteData, with each scan's instrument-specific items.
        /// </summary>
        void WriteData(BinaryFileInfo[] fileData, ScanDetails[] scanRecords, ICoreList<MSScan_XSpecific[]> msscanXSpecificData);

        /// <summary>
        /// As WriteData, with each scan's actuals and runtime calibration; either may be null.
        /// </summary>
        void WriteData(BinaryFileInfo[] fileData, ScanDetails[] scanRecords, ICoreList<MSActualInfo[]> scanActuals, RunTimeCalibCoeff[] runtimeCalibration);

        /// <summary>
        /// Writes the actual definitions read from an XML file.
        /// </summary>
        void WriteActualDefinitions(string actualDefintionsXmlFile);

        /// <summary>
        /// Writes the actual definitions.
        /// </summary>
        void WriteActualDefinitions(MSActualDef[] actualDefintions);

        /// <summary>
        /// Adds a default calibration and returns its id, 1 for the first.
        /// </summary>
        int WriteDefaultCalibration(DefaultCalibCoeff calCoeff);

        /// <summary>
        /// Appends one record per periodic actual.
        /// </summary>
        void WritePeriodicActuals(MSActualInfo[] actualDefintions);

        /// <summary>
        /// Writes the sample that was run.
        /// </summary>
        void WriteSample(Sample sampleInfo);

        /// <summary>
        /// Replaces the instrument-specific time segment data.
        /// </summary>
        void WriteTimeSegmentXSpecificData(MSTS_XSpecific[] mstsXSpecificData);

        /// <summary>
        /// Replaces the time segments.
        /// </summary>
        void WriteTimeSegments(MSTimeSegments msTimeSegments);

        /// <summary>
        /// Whether a checksum file is made.
        /// </summary>
        bool GenerateChecksum { get; set; }

        /// <summary>
        /// Whether an icon file is made.
        /// </summary>
        bool GenerateIconFile { get; set; }
    }
}
