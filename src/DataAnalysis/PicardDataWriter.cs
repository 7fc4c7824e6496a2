/*
 * Writes a mass-spectrometer acquisition into a data folder. A public COM-visible facade takes one
 * lock around each call and forwards it to an internal wrapper that extends the shared base
 * writer. The expected order is OpenDataFile, then BeginWritingData, then scans, time segments,
 * actual definitions and periodic actuals, and CloseDataFile last, which resets all per-file
 * state. When IRM information is announced, scans that arrive during a write are held, sorted by
 * spectrum ID, until WriteDelayedRuntimeIRMCoefficients supplies their coefficients or
 * EndTimeSegment flushes them with the last coefficients received. Time segment metadata is
 * rewritten while an exclusive handle on the contents file keeps other handles from opening it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;


namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Exposed to COM with no generated class interface, so COM clients reach it only through the
    /// interfaces it implements; each member is an explicit implementation that takes m_lock, so
    /// calls from several threads reach the wrapper one at a time.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("17D731C4-2A77-4545-B1C3-4389579F60DF")]
    public class PicardDataWriter : DisposableBase, IPicardDataWriter, IBaseDataWriter
    {
        #region variables

        /// <summary>
        /// Holds all per-file state; it is created with the object and set to null in Cleanup, so
        /// no member may be called after disposal.
        /// </summary>
        private PicardDataWriterWrapper  m_Wrapper = new PicardDataWriterWrapper();

        #endregion

        #region Constructor
        public PicardDataWriter()
        {
        }
        #endregion

        #region Destructor & Cleanup
        /// <summary>
        /// Closes the data file before dropping the wrapper; base cleanup runs in finally, so it
        /// happens even if closing throws.
        /// </summary>
        protected override void Cleanup()
        {
            try
            {
                Close();
                m_Wrapper = null;
            }
            finally
            {
                base.Cleanup();
            }
        }
        #endregion

        #region Private members

        /// <summary>
        /// Guards every forwarded call, including CloseDataFile; the GenerateChecksum and
        /// GenerateIconFile getters read the wrapper without it.
        /// </summary>
        object m_lock = new object();

        #endregion

        #region Helper Methods
        /// <summary>
        /// Shared by Cleanup and CloseDataFile; it resets the wrapper's state and releases the
        /// contents-file handle and the periodic actuals writer.
        /// </summary>
        protected void Close()
        {
            m_Wrapper.CloseWrapper();
        }

        #region IBaseDataWriter Members

        void IBaseDataWriter.WriteData(BinaryFileInfo[] fileData, ScanDetails[] scanRecord)
        {
            lock (m_lock)
            {
                try
                {
                    // Passes no actuals and no runtime calibration, so only spectra and scan
                    // records are written.
                    m_Wrapper.WriteDataWrapper(fileData, scanRecord, null, null);
                }
                finally
                {
                    //noop
                }
            }

        }

        void IBaseDataWriter.WriteData(BinaryFileInfo[] fileData, ScanDetails[] scanRecords, ICoreList<MSScan_XSpecific[]> msscanXSpecificData)
        {
            lock (m_lock)
            {
                try
                {
                    // Routes instrument-specific scan data through the wrapper overload that sets
                    // the same writing flag.
                    m_Wrapper.WriteDataWrapper(fileData, scanRecords, msscanXSpecificData);
                }
                finally
                {
                    //noop
                }
            }
        }

        void IBaseDataWriter.WriteData(BinaryFileInfo[] fileData, ScanDetails[] scanRecords, ICoreList<MSActualInfo[]> scanActuals, RunTimeCalibCoeff[] runtimeCalibration)
        {
            lock (m_lock)
            {
                try
                {
                    m_Wrapper.WriteDataWrapper(fileData, scanRecords, scanActuals, runtimeCalibration);
                }
                finally
                {
                    //noop
                }
            }
        }

        void IBaseDataWriter.BeginStoringData(Contents contentsInfo)
        {
            lock (m_lock)
            {
                try
                {
                    m_Wrapper.BeginStoringData(contentsInfo);
                }
                finally
                {
                    //noop
                }
            }
        }

        void IBaseDataWriter.BeginWritingData(Device msdevices)
        {
            lock (m_lock)
            {
                try
                {
                    m_Wrapper.BeginWritingData(msdevices);
                }
                finally
                {
                    //noop
                }
            }
        }

        void IBaseDataWriter.CreateDataFile(string dataFileName, string schemaFile, string msscanXSpecificSchemaFileName, bool bOverwrite)
        {
            lock (m_lock)
            {
                try
                {
                    m_Wrapper.CreateDataFile(dataFileName, schemaFile, msscanXSpecificSchemaFileName, bOverwrite);
                }
                finally
                {
                    //noop
                }
            }
        }

        void IBaseDataWriter.CreateDataFile(string dataFileName, string schemaFile, bool bOverwrite)
        {
            lock (m_lock)
            {
                try
                {
                    m_Wrapper.CreateDataFile(dataFileName, schemaFile, bOverwrite);
                }
                finally
                {
                    //noop
                }
            }
        }

        void IBaseDataWriter.CreateDataFileForNonMSTranslation(string dataFileName, bool bOverwrite)
        {
            lock (m_lock)
            {
                try
                {
                    m_Wrapper.CreateDataFileForNonMSTranslation(dataFileName, bOverwrite);
                }
                finally
                {
                    //noop
                }
            }

        }

        void IBaseDataWriter.EndStoringData()
        {
            lock (m_lock)
            {
                try
                {
                    m_Wrapper.EndStoringData();
                }
                finally
                {
                    //noop
                }
            }

        }

        void IBaseDataWriter.EndWritingData()
        {
            lock (m_lock)
            {
                try
                {
                    m_Wrapper.EndWritingData();
                }
                finally
                {
                    //noop
                }
            }
        }

        void IBaseDataWriter.WriteActualDefinitions(MSActualDef[] actualDefintions)
        {
            lock (m_lock)
            {
                try
                {
                    m_Wrapper.WriteActualDefinitions(actualDefintions);
                }
                finally
                {
                    //noop
                }
            }
        }

        void IBaseDataWriter.WriteActualDefinitions(string actualDefintionsXmlFile)
        {
            lock (m_lock)
            {
                try
                {
                    m_Wrapper.WriteActualDefinitions(actualDefintionsXmlFile);
                }
                finally
                {
                    //noop
                }
            }
        }

        int IBaseDataWriter.WriteDefaultCalibration(DefaultCalibCoeff calCoeff)
        {
            lock (m_lock)
            {
                try
                {
                    // Returns whatever result the base writer gives for the default calibration;
                    // the lock is released as the return leaves the block.
                    return m_Wrapper.WriteDefaultCalibration(calCoeff);
                }
                finally
                {
                    //noop
                }
            }
        }

        void IBaseDataWriter.WritePeriodicActuals(MSActualInfo[] actualDefintions)
        {
            lock (m_lock)
            {
                try
                {
                    m_Wrapper.WritePeriodicActuals(actualDefintions);
                }
                finally
                {
                    //noop
                }
            }
        }

        void IBaseDataWriter.WriteSample(Sample sampleInfo)
        {
            lock (m_lock)
            {
                try
                {
                    m_Wrapper.WriteSample(sampleInfo);
                }
                finally
                {
                    //noop
                }
            }
        }

        void IBaseDataWriter.WriteScanHeader(ScanHeader scanheaderInfo)
        {
            lock (m_lock)
            {
                try
                {
                    m_Wrapper.WriteScanHeader(scanheaderInfo);
                }
                finally
                {
                    //noop
                }
            }
        }

        void IBaseDataWriter.WriteTimeSegmentXSpecificData(MSTS_XSpecific[] mstsXSpecificData)
        {
            lock (m_lock)
            {
                try
                {
                    m_Wrapper.WriteTimeSegmentXSpecificData(mstsXSpecificData);
                }
                finally
                {
                    //noop
                }
            }
        }

        void IBaseDataWriter.WriteTimeSegments(MSTimeSegments msTimeSegments)
        {
            lock (m_lock)
            {
                try
                {
                    m_Wrapper.WriteTimeSegments(msTimeSegments);
                }
                finally
                {
                    //noop
                }
            }
        }

        bool IBaseDataWriter.GenerateChecksum
        {
            get { return m_Wrapper.GenerateChecksum; }
            set {} // setter is obsolete
        }

        bool IBaseDataWriter.GenerateIconFile
        {
            get { return m_Wrapper.GenerateIconFile; }
            set { } // setter is obsolete
        }

        #endregion

        #region IPicardDataWriter Members

        void IPicardDataWriter.OpenDataFile(string dataFileName, string schemaFile)
        {
            lock (m_lock)
            {
                try
                {
                    m_Wrapper.OpenDataFile(dataFileName, schemaFile);
                }
                finally
                {
                    //noop
                }
            }
        }

        void IPicardDataWriter.CloseDataFile()
        {
            lock (m_lock)
            {
                try
                {
                    // Goes through the same reset as Cleanup but keeps the wrapper, so a new
                    // OpenDataFile can follow.
                    Close();
                }
                finally
                {
                    //noop
                }
            }
        }

        void IPicardDataWriter.BeginWritingData(Device msdevices, ScanHeader scanheaderInfo, bool bIRMInfoPresent)
        {
            lock (m_lock)
            {
                try
                {
                    m_Wrapper.BeginWritingData(msdevices, scanheaderInfo, bIRMInfoPresent);
                }
                finally
                {
                    //noop
                }
            }
        }

        void IPicardDataWriter.WriteData(BinaryFileInfo fileData, ScanDetails scanRecord)
        {
            lock (m_lock)
            {
                try
                {
                    m_Wrapper.WriteData(fileData, scanRecord);
                }
                finally
                {
                    //noop
                }
            }
        }

        void IPicardDataWriter.WriteDelayedRuntimeIRMCoefficients(int spectraID, DefaultCalibCoeff runtimeIRMCoeff)
        {
            lock (m_lock)
            {
                        try
                        {
                            // Must run under the lock because it reads and changes the held scan
                            // list that WriteData fills.
                            m_Wrapper.WriteDelayedRuntimeIRMCoefficients(spectraID, runtimeIRMCoeff);
                        }
                        finally
                        {
                            //noop
                        }
            }
        }

        void IPicardDataWriter.AddTimeSegment(Timesegment timesegment)
        {
            lock (m_lock)
            {
                try
                {
                    m_Wrapper.AddTimeSegment(timesegment);
                }
                finally
                {
                    //noop
                }
            }
        }

        void IPicardDataWriter.UpdateTimeSegment(int timeSegmentID, int numberOfScans, double endtime, IRMStatus irmStatus)
        {
            lock (m_lock)
            {
                try
                {
                    m_Wrapper.UpdateTimeSegment(timeSegmentID,numberOfScans,endtime,irmStatus);
                }
                finally
                {
                    //noop
                }
            }
        }

        void IPicardDataWriter.EndTimeSegment(int timeSegmentID, int numberOfScans, double endtime, IRMStatus irmStatus)
        {
            lock (m_lock)
            {
                try
                {
                   m_Wrapper.EndTimeSegment(timeSegmentID,numberOfScans,endtime,irmStatus);
                }
                finally
                {
                    //noop
                }
            }
        }

        void IPicardDataWriter.WriteActualDefinitions(string actualDefintionsXmlFile, out Int32[] lPeriodicActualIDs, out Int32[] lScanActualIDs)
        {
            lock (m_lock)
            {
                try
                {
                   m_Wrapper.WriteActualDefinitions(actualDefintionsXmlFile,out lPeriodicActualIDs, out lScanActualIDs);
                }
                finally
                {
                    //noop
                }
            }
        }

        void IPicardDataWriter.WritePeriodicActuals(MSActualInfo1[] actualsInfo, int numberOfValuesToWrite)
        {
            lock (m_lock)
            {
                try
                {
                    m_Wrapper.WritePeriodicActuals(actualsInfo,numberOfValuesToWrite);
                }
                finally
                {
                    //noop
                }
            }
        }
        #endregion

        #endregion
    }

    /// <summary>
    /// Adds a per-file session to the base writer: it opens the folder, holds scans until their
    /// delayed calibration arrives and tracks time segments by ID.
    /// </summary>
    internal class PicardDataWriterWrapper : BaseDataWriter
    {
        #region Data Members

        /// <summary>
        /// Non-null only while a data file is open; OpenDataFile closes the previous file first
        /// when it is set.
        /// </summary>
        private String m_DataFile;

        /// <summary>
        /// Set by BeginWritingData; when true, scans written during a WriteData call are held
        /// instead of written.
        /// </summary>
        private Boolean m_bIRMPresent;

        /// <summary>
        /// Copies of the segments given to AddTimeSegment, keyed by ID; every update rewrites all
        /// of them.
        /// </summary>
        private Dictionary<Int32, Timesegment> m_TimeSegmentList = new Dictionary<Int32, Timesegment>();

        //this collection is ordered by SpectraId
        private SortedDictionary<Int32, ScanDetails> m_ScanRecordList = new SortedDictionary<Int32, ScanDetails>();

        /// <summary>
        /// True only inside WriteDataWrapper; the flush paths clear it before each WriteScanRecord,
        /// so a flushed scan is written rather than held again.
        /// </summary>
        private Boolean m_bWritingDataCurrently;

        /// <summary>
        /// Scans actually written since the last AddTimeSegment; UpdateTimeSegment and
        /// EndTimeSegment trust it over the caller's count.
        /// </summary>
        private int m_ScanCountPerPeriod;

        /// <summary>
        /// Reused buffer laid out as A, To, MinFlightTime, MaxFlightTime, then the polynomial
        /// terms; its size is set on the first call from that call's coefficient count.
        /// </summary>
        private Double[] m_TempIRMCoeffArray;

        /// <summary>
        /// Copy of the last coefficients delivered, used by FlushIRMScanRecords for held scans
        /// whose own coefficients never came.
        /// </summary>
        private Double[] m_PrevIRMCoeffArray;

        /// <summary>
        /// Path of the contents file that AcquireLock opens as its lock target.
        /// </summary>
        String m_ContentsFileName;

        /// <summary>
        /// Non-null while the exclusive handle on the contents file is held.
        /// </summary>
        FileStream m_ContentsFileStream;

        #endregion

        #region Constructor
        public PicardDataWriterWrapper()
            : base()
        {
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Resets every per-file field, dropping any held scans without writing them, then releases
        /// the contents-file lock and lets the base writer close its files.
        /// </summary>
        public void CloseWrapper()
        {
            m_DataFile = null;
            m_bIRMPresent = false;
            m_TimeSegmentList.Clear();
            m_ScanRecordList.Clear();
            this.m_bWritingDataCurrently = false;
            this.m_ScanCountPerPeriod = 0;
            this.m_TempIRMCoeffArray = null;
            this.m_PrevIRMCoeffArray = null;
            ReleaseLock();
            this.m_ContentsFileName = null;
            base.Close();
        }

        /// <summary>
        /// Creates the data folder and its AcqData subfolder, leaving existing folders as they are;
        /// it refuses an empty name and refuses to run once the step has reached DATAFILECREATED,
        /// so it works once per file.
        /// </summary>
        protected override void CreateArcherDataFile(string dataFileName, bool bOverwrite)
        {
            //Validate input parameters
            if (dataFileName.Equals(String.Empty))
                throw new ArgumentException();

            //Operations
            if (this.m_CurrentStep >= DATAFILECREATED)
                throw new InvalidOperationException();
            try
            {
                if (!Directory.Exists(dataFileName))
                    Directory.CreateDirectory(dataFileName);

                // For example, a data file name of C:\Run1.d gives C:\Run1.d\AcqData.
                String sDirectory = dataFileName + Path.DirectorySeparatorChar + SharedMSStrings.AcqData_Dir;
                if (!Directory.Exists(sDirectory))
                    Directory.CreateDirectory(sDirectory);

                // The step advances only after both folders exist, so a failure leaves it
                // unchanged and the call can be retried.
                m_CurrentStep = DATAFILECREATED;
            }
            catch (Exception )
            {                
               throw ;
            }
        }

        /// <summary>
        /// A held scan is stored as a clone rather than as the caller's object, and
        /// SortedDictionary.Add throws on a repeated ScanID.
        /// </summary>
        protected override void WriteScanRecord(ScanDetails scanRecord)
        {
            if ((this.m_bIRMPresent == true) && (this.m_bWritingDataCurrently == true))
            {
                //store the scan record in order to reset retention time after we get IRM coefficients
                //reset for relative ms timestamp for initial storing the sRec and total ion current from the scanheader, 
                //so that it isn't readjusted again when flushing the ScanRecords
                m_ScanRecordList.Add(scanRecord.ScanID, scanRecord.Clone());
            }
            else
            {
                base.WriteScanRecord(scanRecord);
                // Counted only when actually written, so held scans are counted later, when they
                // are flushed.
                this.m_ScanCountPerPeriod++;
            }
        }

        /// <summary>
        /// Always overwrites an existing data file of that name, then sets the step straight to
        /// storing data, or to non-MS writing when the base writer reports non-MS only.
        /// </summary>
        public void OpenDataFile(String dataFileName, String schemaFile)
        {
            if (this.m_DataFile != null)
            {
                CloseWrapper();
            }
            // call base directly not through wrapper
            base.CreateDataFile(dataFileName, schemaFile, true);
            if (!m_OnlyNONMS)
            {
                this.m_CurrentStep = BEGINSTORIGNDATA;
            }
            else
            {
                this.m_CurrentStep = WRITINGNONMSDATA;
            }
            
            
            this.m_DataFile = dataFileName;

            //reset for each data file
            this.m_bIRMPresent = false;
            this.m_TimeSegmentList.Clear();
            this.m_ScanRecordList.Clear();
            this.m_bWritingDataCurrently = false;
            this.m_ScanCountPerPeriod = 0;
            this.m_TempIRMCoeffArray = null;
            this.m_PrevIRMCoeffArray = null;

            // Plain concatenation, so m_AcqDataPath as set by the base writer must already end
            // with a directory separator.
            this.m_ContentsFileName = this.m_AcqDataPath + SharedMSStrings.Contents_FileName;
        }

        /// <summary>
        /// IRM holding starts only after the header and device are written, and lasts for the rest
        /// of the file.
        /// </summary>
        public void BeginWritingData(Device msdevices, ScanHeader scanheaderInfo, bool bIRMInfoPresent)
        {
            //Ensure ScanHeader is written before Device
            base.WriteScanHeader(scanheaderInfo);
            base.BeginWritingData(msdevices);
            this.m_bIRMPresent = bIRMInfoPresent;
        }

        public void WriteData(BinaryFileInfo fileData, ScanDetails scanRecord)
        {
            // Wraps one scan in one-element arrays and sends it down the same path as batch
            // writes, with no actuals or calibration.
            BinaryFileInfo[] fileDataArray = new BinaryFileInfo[] { fileData };
            ScanDetails[] scanRecordArray = new ScanDetails[] { scanRecord };

            WriteDataWrapper(fileDataArray, scanRecordArray, null, null);

        }

        /// <summary>
        /// Marks writing as active and raises the thread priority for the length of the base write;
        /// finally restores both even when the write throws, so the hold decision in
        /// WriteScanRecord applies only during this call.
        /// </summary>
        public void WriteDataWrapper(BinaryFileInfo[] fileDataArray, ScanDetails[] scanRecordArray, ICoreList<MSActualInfo[]> scanActuals, RunTimeCalibCoeff[] runtimeCalibArray)
        {
            // Workaround for an asynchronous hang in POCE.
            //   There is a vague suspicion that the CG and fragmentation
            //   writing tasks do not yield often enough -- the Wait call
            //   finds CG writing has 6 instances with 0 to 10 elements -- it
            //   spends a lot of time polling.  Setting the thread priority
            //   higher explicitly may help it; and decreasing the priority
            //   on the data task threads may also help.
            ThreadPriority savePriority = Thread.CurrentThread.Priority;
            try
            {
                Thread.CurrentThread.Priority = ThreadPriority.AboveNormal;

                this.m_bWritingDataCurrently = true;
                base.WriteData(fileDataArray, scanRecordArray, scanActuals, runtimeCalibArray);
            } catch ( Exception )
            {
                throw;
            }
            finally
            {
                this.m_bWritingDataCurrently = false;
                Thread.CurrentThread.Priority = savePriority;
            }
        }

        /// <summary>
        /// Same as the other overload but carries instrument-specific scan data instead of actuals
        /// and calibration.
        /// </summary>
        public void WriteDataWrapper(BinaryFileInfo[] fileData, ScanDetails[] scanRecords, ICoreList<MSScan_XSpecific[]> msscanXSpecificData)
        {
            ThreadPriority savePriority = Thread.CurrentThread.Priority;
            try
            {
                Thread.CurrentThread.Priority = ThreadPriority.AboveNormal;

                this.m_bWritingDataCurrently = true;
                base.WriteData(fileData, scanRecords, msscanXSpecificData);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                this.m_bWritingDataCurrently = false;
                Thread.CurrentThread.Priority = savePriority;
            }
        }

        /// <summary>
        /// Takes the coefficients for one held scan, writes every earlier held scan with them, then
        /// that scan, and keeps a copy as the fallback for later flushes; an ID that is not held
        /// throws before anything is written.
        /// </summary>
        public void WriteDelayedRuntimeIRMCoefficients(int spectraID, DefaultCalibCoeff runtimeIRMCoeff)
        {
            try
            {
                //get the corresponding scan record from the list
                ScanDetails sRecord;
                if (!this.m_ScanRecordList.TryGetValue(spectraID, out sRecord))
                {
                    throw new InvalidOperationException("Spectra id not found in the list. Invalid spectrum");
                }
                //create the corresponding runtime calib object                
                Double[] calibArr = runtimeIRMCoeff.PolynomialCoeff;
                if (calibArr == null)
                    throw new ArgumentNullException("CalibCoeff Array");
                int count = calibArr.Length;
                // Four fixed values precede the polynomial terms; with three polynomial
                // coefficients the array is 7 long and the terms go to indexes 4 to 6.
                int tempCoeffCount = count + 4;
                if (this.m_TempIRMCoeffArray == null)
                {
                    this.m_TempIRMCoeffArray = new Double[tempCoeffCount];
                }
                this.m_TempIRMCoeffArray[0] = runtimeIRMCoeff.A;
                this.m_TempIRMCoeffArray[1] = runtimeIRMCoeff.To;
                this.m_TempIRMCoeffArray[2] = runtimeIRMCoeff.MinFlightTime;
                this.m_TempIRMCoeffArray[3] = runtimeIRMCoeff.MaxFlightTime;
                for (int iter = 0; iter < count; iter++)
                {
                    this.m_TempIRMCoeffArray[4 + iter] = calibArr[iter];
                }
                RunTimeCalibCoeff runtimecalibobject = new RunTimeCalibCoeff();
                // The object refers to the shared buffer, which the next call overwrites.
                runtimecalibobject.CalibCoeff = this.m_TempIRMCoeffArray;

                // we need to flush any scanrecords which were received before we got the current scanrecord, but which didn't get the IRM coefficients
                this.FlushIRMScanRecordsTillCurrentScanRecord(spectraID, runtimecalibobject);

                //write the mscal data 
                base.WriteRunTimeCalibCoeff(runtimecalibobject, ref sRecord);
                // Cleared so that WriteScanRecord writes the scan rather than holding it again.
                this.m_bWritingDataCurrently = false;

                //write the scan record                
                WriteScanRecord(sRecord);

                //delete from the list
                if (!this.m_ScanRecordList.Remove(spectraID))
                {
                    throw new InvalidOperationException("spectra was not removed");
                }         

                // Copied rather than shared, so FlushIRMScanRecords keeps these values after the
                // buffer is reused.
                if (this.m_PrevIRMCoeffArray == null)
                {
                    this.m_PrevIRMCoeffArray = new Double[this.m_TempIRMCoeffArray.Length];
                }
                this.m_TempIRMCoeffArray.CopyTo(this.m_PrevIRMCoeffArray, 0);
            }
            catch (Exception)            
            {
                throw;
            }
        }

        /// <summary>
        /// Stores a copy of the segment under its ID and restarts the scan count for the new
        /// period; Dictionary.Add throws if the ID was already added.
        /// </summary>
        public void AddTimeSegment(Timesegment timesegment)
        {
            //In this case, create a copy of the Timesegment export and add this Timesegment to the meta data.                      
            Timesegment timeSego = new Timesegment();
            timeSego.TimeSegmentID = timesegment.TimeSegmentID;
            timeSego.Starttime = timesegment.Starttime;
            timeSego.Endtime = timesegment.Endtime;
            timeSego.FixedCycleLength = timesegment.FixedCycleLength;
            timeSego.NumberOfScans = timesegment.NumberOfScans;
            m_TimeSegmentList.Add(timesegment.TimeSegmentID, timeSego);
            this.m_ScanCountPerPeriod = 0;            
        }

        /// <summary>
        /// Records the counted scans and the new end time in the stored segment, then rewrites the
        /// whole segment set with the IRM status while holding the contents-file lock; an unknown
        /// ID throws without writing.
        /// </summary>
        public void UpdateTimeSegment(int timeSegmentID, int numberOfScans, double endtime, IRMStatus irmStatus)
        {
            //When called, Add a new timesegment to the meta data with updated info.
            Timesegment timeSego = null;
            if (this.m_TimeSegmentList.TryGetValue(timeSegmentID, out timeSego))
            {
                // The counter wins: if the caller says 100 but 97 scans were written, 97 is
                // stored.
                if (this.m_ScanCountPerPeriod != numberOfScans)
                {
                    numberOfScans = this.m_ScanCountPerPeriod;
                }
                timeSego.NumberOfScans = numberOfScans;
                timeSego.Endtime = endtime;
                // Snapshot of every stored segment, so each write replaces the segment file with
                // the full current set.
                Timesegment[] timeSegArray = new Timesegment[m_TimeSegmentList.Count];
                m_TimeSegmentList.Values.CopyTo(timeSegArray, 0);
                try
                {
                    AcquireLock();
                    MSTimeSegments timeSegments = new MSTimeSegments();
                    timeSegments.TimeSegments = timeSegArray;
                    timeSegments.StatusForIRM = irmStatus;
                    base.WriteTimeSegments(timeSegments);
                }
                finally
                {
                    ReleaseLock();
                }
            }
            else
            {
                throw new ArgumentOutOfRangeException("Time segment id is not present");
            }            
        }

        /// <summary>
        /// Like UpdateTimeSegment, but first writes out any scans still held, using the last
        /// coefficients received.
        /// </summary>
        public void EndTimeSegment(int timeSegmentID, int numberOfScans, double endtime, IRMStatus irmStatus)
        {
            //When End is called, 
            //1) Flush the IRM Records
            //2) Add a new timesegment to the meta data with updated info.
            Timesegment timeSego = null;
            if (this.m_TimeSegmentList.TryGetValue(timeSegmentID, out timeSego))
            {
                // Flushing also counts the flushed scans: with 97 written, 3 held and a caller
                // count of 100, the flush writes 3 and the counter reaches 100 before it is
                // stored.
                if ((this.m_ScanCountPerPeriod != numberOfScans) || (this.m_ScanRecordList.Count != 0))
                {
                    // Throws if scans are held but no coefficients were ever delivered.
                    FlushIRMScanRecords();
                    numberOfScans = this.m_ScanCountPerPeriod;
                }
                timeSego.NumberOfScans = numberOfScans;
                timeSego.Endtime = endtime;
                Timesegment[] timeSegArray = new Timesegment[m_TimeSegmentList.Count];
                m_TimeSegmentList.Values.CopyTo(timeSegArray, 0);
                try
                {
                    AcquireLock();
                    MSTimeSegments timeSegments = new MSTimeSegments();
                    timeSegments.TimeSegments = timeSegArray;
                    timeSegments.StatusForIRM = irmStatus;
                    base.WriteTimeSegments(timeSegments);
                }
                finally
                {
                    ReleaseLock();
                }
            }
            else
            {
                throw new ArgumentOutOfRangeException("Time segment id is not present");
            }   
        }

        public void WriteActualDefinitions(string actualDefintionsXmlFile, out Int32[] lPeriodicActualIDs, out Int32[] lScanActualIDs)
        {            
            // The base call fills the periodic and scan actual ID lists; these are then copied
            // into new arrays for the caller.
            base.WriteActualDefinitions(actualDefintionsXmlFile);

            lPeriodicActualIDs = new int[this.m_PeriodicActualIDList.Count];
            this.m_PeriodicActualIDList.CopyTo(lPeriodicActualIDs);

            lScanActualIDs = new int[this.m_ScanActualIDList.Count];
            this.m_ScanActualIDList.CopyTo(lScanActualIDs);
        }
        

        #endregion

        #region Private Members

        /// <summary>
        /// Writes every held scan, in ascending spectrum ID, with the last coefficients delivered;
        /// with nothing held it does nothing, but with scans held and no coefficients yet it throws
        /// before writing any.
        /// </summary>
        internal void FlushIRMScanRecords()
        {
            RunTimeCalibCoeff runtimeCoeffObject = null;
            ScanDetails sRecord;
            foreach (KeyValuePair<Int32, ScanDetails> scanDetails in m_ScanRecordList)
            {
                sRecord = scanDetails.Value;
                if (this.m_PrevIRMCoeffArray == null)
                {
                    throw new ArgumentNullException("m_PrevIRMCoeffArray. WriterIRMCoefficients not called earlier");      
                }
                if (runtimeCoeffObject == null)
                {
                    // One calibration object is shared by all scans in this flush.
                    runtimeCoeffObject = new RunTimeCalibCoeff();
                    runtimeCoeffObject.CalibCoeff = this.m_PrevIRMCoeffArray;
                }
                base.WriteRunTimeCalibCoeff(runtimeCoeffObject, ref sRecord);
                this.m_bWritingDataCurrently = false;
                WriteScanRecord(sRecord);
            }
            // Cleared after the loop because a SortedDictionary cannot be changed while it is
            // being enumerated.
            this.m_ScanRecordList.Clear();
            runtimeCoeffObject = null;
        }

        /// <summary>
        /// Writes, with the new coefficients, the held scans whose IDs come before spectraID,
        /// leaving that scan and any later ones held; with 10, 11 and 12 held and spectraID 12, it
        /// writes 10 and 11.
        /// </summary>
        internal void FlushIRMScanRecordsTillCurrentScanRecord(int spectraID, RunTimeCalibCoeff runtimeCalib)
        {
            ScanDetails sRecord;
            List<Int32> writtenIDs = new List<Int32>();
            foreach (KeyValuePair<Int32, ScanDetails> scanDetails in m_ScanRecordList)
            {
                sRecord = scanDetails.Value;
                if (scanDetails.Key == spectraID)
                {
                    // when we reach the current spectraid, we break and keep it in the queue
                    break;
                }

                base.WriteRunTimeCalibCoeff(runtimeCalib, ref sRecord);
                this.m_bWritingDataCurrently = false;
                WriteScanRecord(sRecord);
                writtenIDs.Add(scanDetails.Key);
            }

            //delete from the list
            foreach (Int32 writtenID in writtenIDs)
            {
                // Removal waits until enumeration ends, since changing the dictionary inside the
                // loop would throw.
                if (!this.m_ScanRecordList.Remove(writtenID))
                {
                    throw new InvalidOperationException("spectra was not removed");
                }
            }
        }

        /// <summary>
        /// Uses an exclusive read handle on the contents file as a lock, so no other handle can
        /// open the file while time segments are written; it tries up to 5 times, sleeping 100 ms
        /// after each IOException, about half a second in all, and returns false if every try
        /// fails.
        /// </summary>
        bool AcquireLock()
        {
            bool gotLock = false;
            int maxTry = 5;
            int iter = 0;
            int sleepTimems = 100;
            while ((gotLock == false) && (iter < maxTry))
            {
                iter++;
                try
                {
                    if (this.m_ContentsFileStream != null)
                    {
                        // Closes any handle still held so that this writer's own handle does not
                        // cause the open below to be refused.
                        ReleaseLock();
                    }
                    this.m_ContentsFileStream = new FileStream(this.m_ContentsFileName, FileMode.Open, FileAccess.Read, FileShare.None);
                    gotLock = true;
                } 
                catch (IOException )
                {
                    System.Threading.Thread.Sleep(sleepTimems);
                }
                catch (Exception)
                {                    
                    // Any error other than IOException ends the retries at once and is rethrown.
                    gotLock = false;
                    ReleaseLock();
                    throw;
                }
            }
            return gotLock;
        }

        /// <summary>
        /// Does nothing when no handle is held; called by CloseWrapper and after each segment
        /// write.
        /// </summary>
        void ReleaseLock()
        {
            if (this.m_ContentsFileStream != null)
            {
                this.m_ContentsFileStream.Close();
                this.m_ContentsFileStream = null;
            }
        }


        #endregion
    }
}
