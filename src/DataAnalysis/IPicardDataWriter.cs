/*
 * Declares the dual COM contract that acquisition code calls to write results into a data file,
 * extending IBaseDataWriter. Its methods cover opening and closing the file, starting a write pass
 * with device and scan-header information, writing each scan with its binary data, adding and
 * finishing time segments, and recording periodic actuals. WriteActualDefinitions hands back
 * arrays of actual ids through out parameters, and MSActualInfo1 is the element type for writing
 * periodic actual values. The interface only declares these calls and enforces no calling order;
 * any ordering belongs to the classes that implement it.
 */
using System;
using Agilent.MassSpectrometry.DataAnalysis;
using System.Runtime.InteropServices;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// InterfaceIsDual exposes the methods both through a vtable and through IDispatch, so
    /// early-bound and script-style late-bound COM clients can call them. The fixed Guid keeps the
    /// interface identity the same from one build to the next, so clients that registered against
    /// it keep binding.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("CDE15C18-5EAB-4a98-980D-B0CD82F21872")]
    public interface IPicardDataWriter : IBaseDataWriter
    {
        /// <summary>
        /// Opens the datafile
        /// </summary>
        /// <param name="dataFileName"></param>
        /// <param name="schemaFile"></param>
        void OpenDataFile(string dataFileName, string schemaFile);

        /// <summary>
        /// Closes the datafile.
        /// </summary>
        void CloseDataFile();

        /// <summary>
        /// This notifies dtaa writer about two things. 
        /// 1. ABC Voltages to be written in device table. This will be written when bIRMInfoPresent is false
        /// 2. If IRMInformation is to be updated when fileData is available thru writedata method.
        /// </summary>
        /// <param name="msdevices"></param>
        /// <param name="scanheaderInfo"></param>
        /// <param name="bIRMInfoPresent"></param>
        void BeginWritingData(Device msdevices, ScanHeader scanheaderInfo, Boolean bIRMInfoPresent);

        /// <summary>
        /// writes the scancord data n to the file,.
        /// </summary>
        /// <param name="fileData"></param>
        /// <param name="scanRecord"></param>
        void WriteData(BinaryFileInfo fileData, ScanDetails scanRecord);

        /// <summary>
        /// WDW version 3.2 is case of Delayed runtime IRM coeffecient to be written to DB files
        /// </summary>
        /// <param name="spectraID"></param>
        /// <param name="runtimeIRMCoeff"></param>
        void WriteDelayedRuntimeIRMCoefficients(int spectraID, DefaultCalibCoeff runtimeIRMCoeff);

        /// <summary>
        /// Adds timeSegment to a database.
        /// </summary>
        /// <param name="timesegment"></param>
        void AddTimeSegment(Timesegment timesegment);

        /// <summary>
        /// Input: TimeSegmentId Output: Updates the time segment in database with number of scans and irm status.
        /// </summary>
        /// <param name="timeSegmentID"></param>
        /// <param name="numberOfScans"></param>
        /// <param name="endtime"></param>
        /// <param name="irmStatus"></param>
        void UpdateTimeSegment(Int32 timeSegmentID, Int32 numberOfScans, double endtime, IRMStatus irmStatus);

        /// <summary>
        /// Input: TimeSegmentId Output: Updates the time segment in database with number of scans and irm status.
        /// </summary>
        /// <param name="timeSegmentID"></param>
        /// <param name="numberOfScans"></param>
        /// <param name="endtime"></param>
        /// <param name="irmStatus"></param>
        void EndTimeSegment(Int32 timeSegmentID, Int32 numberOfScans, double endtime, IRMStatus irmStatus);


        /// <summary>
        /// Writes definitions of ScanActuals and PeriodicActuals to database. 
        /// If the acquisition is already started PeriodicActual and ScanActual data is written to database.
        /// </summary>
        /// <param name="actualDefintionsXmlFile">The path of the ActualDefinitions* file.</param>
        /// <param name="lPeriodicActualIDs">An output array of ActualIDs for the PeriodicActuals to record</param>
        /// <param name="lScanActualIDs">An output array of ActualIDs for the ScanActuals to record</param>
        void WriteActualDefinitions(string actualDefintionsXmlFile, out int[] lPeriodicActualIDs, out int[] lScanActualIDs);

        /// <summary>
        /// The number of values to write is passed separately from the array, so it can differ from
        /// the array's length. Each element's ActualId is documented as a key into the actual
        /// definitions, the kind of id WriteActualDefinitions returns.
        /// </summary>
        void WritePeriodicActuals(MSActualInfo1[] actualsInfo, int numberOfValuesToWrite);
    } // end interface IPicardDataWriter

} // end namespace
