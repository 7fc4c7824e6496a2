/*
 * Holds the base data writer. It creates a data folder's AcqData, writes its XML files with
 * XmlSerializer and its binary files through ArcherBinaryWriter, and keeps the step that one data
 * file has reached, from creation to Close. The binary files are MSScan.bin (the scan header's
 * fields, then one fixed-size record per scan), MSProfile.bin and MSPeak.bin (the spectra's
 * bytes), MSMassCal.bin (runtime calibrations), MSScan_XSpecific.bin, MSScanActuals.bin and
 * MSPeriodicActuals.bin. Derived writers make the folders and may hold scan records back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Each call checks the step it needs and throws InvalidOperationException at any other; a new
    /// or closed writer is at NOFILE.
    /// </summary>
    public abstract class BaseDataWriter
    {
        #region Steps

        protected const int NOFILE = 0;
        protected const int DATAFILECREATED = 1;
        protected const int BEGINSTORIGNDATA = 2;
        protected const int SCANHEADERWRITTEN = 3;
        protected const int WRITINGDATA = 4;
        protected const int ENDWRITINGDATA = 5;
        protected const int WRITINGNONMSDATA = 6;
        protected const int ENDSTORINGDATA = 7;

        /// <summary>
        /// The version written into the header of every binary file.
        /// </summary>
        private const int BINARYFILEVERSION = 1;

        /// <summary>
        /// The CalibrationOffset of a scan record with no runtime calibration.
        /// </summary>
        private const long NOCALIBRATION = -1;

        #endregion

        #region Data Members

        protected int m_CurrentStep = NOFILE;

        /// <summary>
        /// Set for a data file that holds no MS scans.
        /// </summary>
        protected bool m_OnlyNONMS;

        /// <summary>
        /// The AcqData folder of the current data file, ending with a directory separator.
        /// </summary>
        protected String m_AcqDataPath;

        /// <summary>
        /// IDs of the periodic and per-scan actual definitions last written.
        /// </summary>
        protected List<int> m_PeriodicActualIDList = new List<int>();
        protected List<int> m_ScanActualIDList = new List<int>();

        /// <summary>
        /// Opened by the first periodic actuals write and kept open until the data file is closed.
        /// </summary>
        private ArcherBinaryWriter m_PeriodicActualBinaryWriter;

        private List<DefaultCalibCoeff> m_DefaultCalibList = new List<DefaultCalibCoeff>();

        /// <summary>
        /// The scan files, each opened by its first write.
        /// </summary>
        private ArcherBinaryWriter m_ScanWriter;
        private ArcherBinaryWriter m_ProfileWriter;
        private ArcherBinaryWriter m_PeakWriter;
        private ArcherBinaryWriter m_MassCalWriter;
        private ArcherBinaryWriter m_ScanXSpecificWriter;
        private ArcherBinaryWriter m_ScanActualWriter;

        #endregion

        #region Data File

        public void CreateDataFile(string dataFileName, string schemaFile, bool bOverwrite)
        {
            CreateDataFile(dataFileName, schemaFile, null, bOverwrite);
        }

        /// <summary>
        /// Copies the schemas into AcqData as MSScan.xsd and MSScan_XSpecific.xsd.
        /// </summary>
        public void CreateDataFile(string dataFileName, string schemaFile, string msscanXSpecificSchemaFileName, bool bOverwrite)
        {
            CreateDataFolder(dataFileName, bOverwrite, false);
            File.Copy(schemaFile, m_AcqDataPath + SharedMSStrings.MSScan_SchemaFileName, true);
            if (msscanXSpecificSchemaFileName != null)
            {
                File.Copy(msscanXSpecificSchemaFileName, m_AcqDataPath + SharedMSStrings.MSScan_XSpecific_SchemaFileName, true);
            }
        }

        public void CreateDataFileForNonMSTranslation(string dataFileName, bool bOverwrite)
        {
            CreateDataFolder(dataFileName, bOverwrite, true);
        }

        /// <summary>
        /// Makes the data folder and its AcqData folder, and sets the step to DATAFILECREATED.
        /// </summary>
        protected abstract void CreateArcherDataFile(string dataFileName, bool bOverwrite);

        /// <summary>
        /// An existing folder is refused unless bOverwrite; Contents.xml is written at once, so the
        /// folder holds it from the start.
        /// </summary>
        private void CreateDataFolder(string dataFileName, bool bOverwrite, bool onlyNonMS)
        {
            if (!bOverwrite && Directory.Exists(dataFileName))
            {
                throw new IOException("Data file already exists: " + dataFileName);
            }
            CreateArcherDataFile(dataFileName, bOverwrite);
            m_OnlyNONMS = onlyNonMS;
            m_AcqDataPath = dataFileName + Path.DirectorySeparatorChar + SharedMSStrings.AcqData_Dir + Path.DirectorySeparatorChar;
            WriteXmlFile(SharedMSStrings.Contents_FileName, new Contents());
        }

        /// <summary>
        /// Taken only right after the data file is created.
        /// </summary>
        public void BeginStoringData(Contents contentsInfo)
        {
            CheckStep(m_CurrentStep == DATAFILECREATED);
            WriteXmlFile(SharedMSStrings.Contents_FileName, contentsInfo);
            m_CurrentStep = m_OnlyNONMS ? WRITINGNONMSDATA : BEGINSTORIGNDATA;
        }

        public void EndStoringData()
        {
            CheckStep(m_CurrentStep >= DATAFILECREATED);
            CloseFiles();
            m_CurrentStep = ENDSTORINGDATA;
        }

        /// <summary>
        /// Closes every file and forgets the data file, so that a new one can be created.
        /// </summary>
        public void Close()
        {
            CloseFiles();
            m_PeriodicActualIDList.Clear();
            m_ScanActualIDList.Clear();
            m_DefaultCalibList.Clear();
            m_OnlyNONMS = false;
            m_AcqDataPath = null;
            m_CurrentStep = NOFILE;
        }

        /// <summary>
        /// The writer makes no checksum file.
        /// </summary>
        public bool GenerateChecksum
        {
            get { return false; }
        }

        /// <summary>
        /// The writer makes no icon file.
        /// </summary>
        public bool GenerateIconFile
        {
            get { return false; }
        }

        #endregion

        #region Metadata

        public void WriteSample(Sample sampleInfo)
        {
            CheckStep(m_CurrentStep >= DATAFILECREATED);
            WriteXmlFile(SharedMSStrings.Worklist_FileName, sampleInfo);
        }

        /// <summary>
        /// Replaces MSTS.xml; it does not open Contents.xml, which a derived writer may hold locked.
        /// </summary>
        public void WriteTimeSegments(MSTimeSegments msTimeSegments)
        {
            CheckStep(m_CurrentStep >= DATAFILECREATED);
            WriteXmlFile(SharedMSStrings.MSTimeSegments_FileName, msTimeSegments);
        }

        public void WriteTimeSegmentXSpecificData(MSTS_XSpecific[] mstsXSpecificData)
        {
            CheckStep(m_CurrentStep >= DATAFILECREATED);
            WriteXmlFile(SharedMSStrings.MSTS_XSpecific_FileName, mstsXSpecificData);
        }

        /// <summary>
        /// Adds the calibration to DefaultMassCal.xml, which lists all written to this data file,
        /// and returns its id.
        /// </summary>
        public int WriteDefaultCalibration(DefaultCalibCoeff calCoeff)
        {
            CheckStep(m_CurrentStep >= DATAFILECREATED);
            calCoeff.CalibrationID = m_DefaultCalibList.Count + 1;
            m_DefaultCalibList.Add(calCoeff);
            WriteXmlFile(SharedMSStrings.DefaultCalib_FileName, m_DefaultCalibList.ToArray());
            return calCoeff.CalibrationID;
        }

        /// <summary>
        /// Reads a file written as MSActualDefs.xml is; a missing file throws FileNotFoundException.
        /// </summary>
        public void WriteActualDefinitions(string actualDefintionsXmlFile)
        {
            using (FileStream stream = File.OpenRead(actualDefintionsXmlFile))
            {
                WriteActualDefinitions((MSActualDef[])new XmlSerializer(typeof(MSActualDef[])).Deserialize(stream));
            }
        }

        /// <summary>
        /// Writes MSActualDefs.xml and refills the periodic and per-scan ID lists.
        /// </summary>
        public void WriteActualDefinitions(MSActualDef[] actualDefintions)
        {
            CheckStep(m_CurrentStep >= DATAFILECREATED);
            WriteXmlFile(SharedMSStrings.MSActualsDefinition_FileName, actualDefintions);
            m_PeriodicActualIDList.Clear();
            m_ScanActualIDList.Clear();
            foreach (MSActualDef actualDef in actualDefintions)
            {
                (actualDef.PerScan ? m_ScanActualIDList : m_PeriodicActualIDList).Add(actualDef.ActualID);
            }
        }

        #endregion

        #region Scans

        /// <summary>
        /// Starts MSScan.bin with the header's fields; MS scans are refused in a non-MS data file.
        /// </summary>
        public void WriteScanHeader(ScanHeader scanheaderInfo)
        {
            CheckStep(!m_OnlyNONMS && (m_CurrentStep == DATAFILECREATED || m_CurrentStep == BEGINSTORIGNDATA));
            ArcherBinaryWriter writer = OpenBinaryFile(ref m_ScanWriter, SharedMSStrings.MSScan_BinaryFileName, FileType.PicardMS_ScanBinaryFile);
            writer.Write(scanheaderInfo.ScanType ?? String.Empty);
            writer.Write(scanheaderInfo.MinMass);
            writer.Write(scanheaderInfo.MaxMass);
            m_CurrentStep = SCANHEADERWRITTEN;
        }

        /// <summary>
        /// Writes Devices.xml and starts taking scans; the scan header comes first.
        /// </summary>
        public void BeginWritingData(Device msdevices)
        {
            CheckStep(m_CurrentStep == SCANHEADERWRITTEN);
            WriteXmlFile(SharedMSStrings.Devices_FileName, msdevices);
            m_CurrentStep = WRITINGDATA;
        }

        public void EndWritingData()
        {
            CheckStep(m_CurrentStep == WRITINGDATA);
            CloseScanFiles();
            m_CurrentStep = ENDWRITINGDATA;
        }

        /// <summary>
        /// For each scan, appends its spectra and records where they lie, writes its actuals and
        /// runtime calibration where given, then hands the record to WriteScanRecord.
        /// </summary>
        public void WriteData(BinaryFileInfo[] fileData, ScanDetails[] scanRecords, ICoreList<MSActualInfo[]> scanActuals, RunTimeCalibCoeff[] runtimeCalibration)
        {
            CheckStep(m_CurrentStep == WRITINGDATA);
            for (int i = 0; i < scanRecords.Length; i++)
            {
                ArcherBinaryWriter profileWriter = OpenBinaryFile(ref m_ProfileWriter, SharedMSStrings.MSProfile_DataFileName, FileType.PicardMS_ProfileBinaryFile);
                ArcherBinaryWriter peakWriter = OpenBinaryFile(ref m_PeakWriter, SharedMSStrings.MSPeak_DataFileName, FileType.PicardMS_PeakBinaryFile);
                byte[] profileData = fileData[i].ProfileData ?? new byte[0];
                byte[] peakData = fileData[i].PeakData ?? new byte[0];
                scanRecords[i].ProfileOffset = profileWriter.BaseStream.Position;
                scanRecords[i].ProfileLength = profileData.Length;
                profileWriter.Write(profileData);
                scanRecords[i].PeakOffset = peakWriter.BaseStream.Position;
                scanRecords[i].PeakLength = peakData.Length;
                peakWriter.Write(peakData);
                scanRecords[i].CalibrationOffset = NOCALIBRATION;
                if (scanActuals != null && scanActuals[i] != null)
                {
                    WriteScanActuals(scanRecords[i].ScanID, scanActuals[i]);
                }
                if (runtimeCalibration != null && runtimeCalibration[i] != null)
                {
                    WriteRunTimeCalibCoeff(runtimeCalibration[i], ref scanRecords[i]);
                }
                WriteScanRecord(scanRecords[i]);
            }
        }

        /// <summary>
        /// Writes the scans, then each scan's items to MSScan_XSpecific.bin, each as the scan's
        /// ScanID, the item's Name and its Value.
        /// </summary>
        public void WriteData(BinaryFileInfo[] fileData, ScanDetails[] scanRecords, ICoreList<MSScan_XSpecific[]> msscanXSpecificData)
        {
            WriteData(fileData, scanRecords, null, null);
            ArcherBinaryWriter writer = OpenBinaryFile(ref m_ScanXSpecificWriter, SharedMSStrings.MSScan_XSpecific_FileName, FileType.PicardMS_ScanXSpecificBinaryFile);
            for (int i = 0; i < scanRecords.Length; i++)
            {
                foreach (MSScan_XSpecific xSpecific in msscanXSpecificData[i] ?? new MSScan_XSpecific[0])
                {
                    writer.Write(scanRecords[i].ScanID);
                    writer.Write(xSpecific.Name ?? String.Empty);
                    writer.Write(xSpecific.Value);
                }
            }
        }

        /// <summary>
        /// Appends one record to MSScan.bin: ScanID (Int32), ScanTime (Double), ProfileOffset
        /// (Int64), ProfileLength (Int32), PeakOffset (Int64), PeakLength (Int32) and
        /// CalibrationOffset (Int64), 44 bytes in all.
        /// </summary>
        protected virtual void WriteScanRecord(ScanDetails scanRecord)
        {
            m_ScanWriter.Write(scanRecord.ScanID);
            m_ScanWriter.Write(scanRecord.ScanTime);
            m_ScanWriter.Write(scanRecord.ProfileOffset);
            m_ScanWriter.Write(scanRecord.ProfileLength);
            m_ScanWriter.Write(scanRecord.PeakOffset);
            m_ScanWriter.Write(scanRecord.PeakLength);
            m_ScanWriter.Write(scanRecord.CalibrationOffset);
        }

        /// <summary>
        /// Appends the coefficients to MSMassCal.bin, their count (Int32) then the values (Double),
        /// and points the record's CalibrationOffset at them.
        /// </summary>
        protected void WriteRunTimeCalibCoeff(RunTimeCalibCoeff runtimeCalib, ref ScanDetails scanRecord)
        {
            ArcherBinaryWriter writer = OpenBinaryFile(ref m_MassCalWriter, SharedMSStrings.MSCalibration_FileName, FileType.PicardMS_MassCalBinaryFile);
            scanRecord.CalibrationOffset = writer.BaseStream.Position;
            writer.Write(runtimeCalib.CalibCoeff.Length);
            foreach (double coeff in runtimeCalib.CalibCoeff)
            {
                writer.Write(coeff);
            }
        }

        #endregion

        #region Actuals

        /// <summary>
        /// Appends each actual to MSScanActuals.bin as the ScanID, the ActualID and an 8-byte value;
        /// only IDs of per-scan definitions are taken.
        /// </summary>
        private void WriteScanActuals(int scanID, MSActualInfo[] actuals)
        {
            ArcherBinaryWriter writer = OpenBinaryFile(ref m_ScanActualWriter, SharedMSStrings.MSScanActuals_FileName, FileType.PicardMS_ScanActualBinaryFile);
            foreach (MSActualInfo actual in actuals)
            {
                actual.Validate();
                if (!m_ScanActualIDList.Contains(actual.ActualId))
                {
                    throw new ArgumentOutOfRangeException("Actual id is not defined");
                }
                Byte[] temp = ConvertToActualBytes(actual.Value);
                writer.Write(scanID);
                writer.Write(actual.ActualId);
                writer.Write(temp);
            }
        }

        public void WritePeriodicActuals(MSActualInfo[] actualsInfo)
        {
            WritePeriodicActuals(actualsInfo, actualsInfo.Length);
        }

        /// <summary>
        /// Appends the first numberOfValuesToWrite records, each as ID, time and an 8-byte value;
        /// an empty array or a count of zero or less returns without creating the file.
        /// </summary>
        public void WritePeriodicActuals(MSActualInfo1[] actualsInfo, int numberOfValuesToWrite)
        {
            if (actualsInfo.Length <= 0)
            {
                return;
            }
            if (numberOfValuesToWrite <= 0)
            {
                return;
            }
            // Only the first call per file creates it, and later calls append through the open
            // writer.
            OpenBinaryFile(ref m_PeriodicActualBinaryWriter, SharedMSStrings.MSPeriodicActuals_FileName, FileType.PicardMS_PeriodicActualBinaryFile);
            for (int ictr = 0; ictr < numberOfValuesToWrite; ictr++)
            {
                //validate my goodies are good
                actualsInfo[ictr].Validate();

                //DOnt write actuals with unknown ids
                Int32 actualID = actualsInfo[ictr].ActualId;
                // Only IDs from the periodic list filled by WriteActualDefinitions are accepted; a
                // failure stops the batch after earlier records were already passed to the writer.
                if (!this.m_PeriodicActualIDList.Contains(actualID))
                {
                    throw new ArgumentOutOfRangeException("Actual id is not defined");
                }

                //write actual by converting into a byte array of 8. so it can be read out correctly 
                //by other which dont have idea of the type of the actual (such as a marshaller in POCE)
                // Converted before any part of the record is written, so a value of another type
                // leaves the file as it was.
                Byte[] temp = ConvertToActualBytes(actualsInfo[ictr].Value);

                //write actual id
                this.m_PeriodicActualBinaryWriter.Write(actualID);

                //Write time
                this.m_PeriodicActualBinaryWriter.Write(actualsInfo[ictr].Time);

                this.m_PeriodicActualBinaryWriter.Write(temp);                

            }

            // Flushed once per batch, not per record.
            this.m_PeriodicActualBinaryWriter.Flush();
        }

        /// <summary>
        /// The 8-byte form in which periodic and scan actual values are written.
        /// </summary>
        protected static Byte[] ConvertToActualBytes(Object value)
        {
            Byte[] temp = new byte[8];
            Type type = value.GetType();
            Byte[] convertToBytes = null;

            // Chooses by type name; any other type, such as Decimal or Byte, throws
            // NotSupportedException.
            switch (type.Name)
            {
                case "Int16":
                    convertToBytes = BitConverter.GetBytes((Int16)value);
                    break;
                case "Int32":
                    convertToBytes = BitConverter.GetBytes((Int32)value);
                    break;
                case "Int64":
                    convertToBytes = BitConverter.GetBytes((Int64)value);
                    break;
                case "Single":
                    convertToBytes = BitConverter.GetBytes((Single)value);
                    break;
                case "Double":
                    convertToBytes = BitConverter.GetBytes((Double)value);
                    break;
                case "Char":
                    convertToBytes = BitConverter.GetBytes((Char)value);
                    break;
                case "Boolean":
                    convertToBytes = BitConverter.GetBytes((Boolean)value);
                    break;
                default:
                    throw new NotSupportedException(type.ToString());
            }

            // Shorter values sit at the start and the rest stays zero: an Int32 fills 4 bytes
            // and leaves 4 zero, a Char fills 2 and a Boolean 1; BitConverter uses the
            // machine's byte order.
            Array.Copy(convertToBytes, temp, convertToBytes.Length);                
            return temp;
        }

        #endregion

        #region Private Members

        private void CheckStep(bool allowed)
        {
            if (!allowed)
            {
                throw new InvalidOperationException("Not allowed at data file step " + m_CurrentStep);
            }
        }

        /// <summary>
        /// Opens the binary file on the first call for this data file, replacing any file there.
        /// </summary>
        private ArcherBinaryWriter OpenBinaryFile(ref ArcherBinaryWriter writer, String fileName, FileType fileType)
        {
            if (writer == null)
            {
                FileStream fileStream = new FileStream(m_AcqDataPath + fileName, FileMode.Create);
                writer = new ArcherBinaryWriter(ref fileStream, fileType, BINARYFILEVERSION);
            }
            return writer;
        }

        private void WriteXmlFile<T>(String fileName, T data)
        {
            using (StreamWriter writer = new StreamWriter(m_AcqDataPath + fileName))
            {
                new XmlSerializer(typeof(T)).Serialize(writer, data);
            }
        }

        private static void CloseWriter(ref ArcherBinaryWriter writer)
        {
            if (writer != null)
            {
                writer.Close();
                writer = null;
            }
        }

        private void CloseScanFiles()
        {
            CloseWriter(ref m_ScanWriter);
            CloseWriter(ref m_ProfileWriter);
            CloseWriter(ref m_PeakWriter);
            CloseWriter(ref m_MassCalWriter);
            CloseWriter(ref m_ScanXSpecificWriter);
            CloseWriter(ref m_ScanActualWriter);
        }

        private void CloseFiles()
        {
            CloseScanFiles();
            CloseWriter(ref m_PeriodicActualBinaryWriter);
        }

        #endregion
    }
}
