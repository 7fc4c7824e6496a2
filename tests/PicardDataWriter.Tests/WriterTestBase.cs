/*
 * Holds what the writer tests share: a fresh folder per test, the shipped scan schema, and readers
 * for the files that the writer leaves in AcqData.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Agilent.MassSpectrometry.DataAnalysis;
using Xunit;

namespace DataWriterTests
{
    /// <summary>
    /// Each test gets its own writer and folder; Dispose removes both.
    /// </summary>
    public abstract class WriterTestBase : IDisposable
    {
        protected readonly string m_Dir = Path.Combine(Path.GetTempPath(), "pdw-" + Guid.NewGuid().ToString("N"));
        protected readonly string m_Schema = Path.Combine(AppContext.BaseDirectory, "MSScan.xsd");
        protected readonly PicardDataWriter m_Writer = new PicardDataWriter();

        protected WriterTestBase()
        {
            Directory.CreateDirectory(m_Dir);
        }

        public void Dispose()
        {
            m_Writer.Dispose();
            Directory.Delete(m_Dir, true);
        }

        protected IPicardDataWriter Picard
        {
            get { return m_Writer; }
        }

        protected IBaseDataWriter Base
        {
            get { return m_Writer; }
        }

        /// <summary>
        /// Opens Run.d through IPicardDataWriter and returns its AcqData folder.
        /// </summary>
        protected string OpenRun()
        {
            Picard.OpenDataFile(Path.Combine(m_Dir, "Run.d"), m_Schema);
            return Path.Combine(m_Dir, "Run.d", "AcqData");
        }

        /// <summary>
        /// Opens Run.d and begins writing, with or without IRM information.
        /// </summary>
        protected string BeginRun(bool irm)
        {
            string acqData = OpenRun();
            Picard.BeginWritingData(new Device { Name = "TOF" }, new ScanHeader { ScanType = "Scan", MinMass = 50, MaxMass = 1700 }, irm);
            return acqData;
        }

        protected static BinaryFileInfo Spectra(params byte[] profile)
        {
            return new BinaryFileInfo { ProfileData = profile, PeakData = new byte[] { (byte)(profile[0] + 100) } };
        }

        protected static ScanDetails Scan(int id)
        {
            return new ScanDetails { ScanID = id, ScanTime = id / 10.0 };
        }

        protected static T ReadXml<T>(string path)
        {
            using (FileStream stream = File.OpenRead(path))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }

        /// <summary>
        /// Opens a binary file past its header, after checking that the header names fileType.
        /// </summary>
        protected static BinaryReader OpenBinary(string path, FileType fileType)
        {
            BinaryReader reader = new BinaryReader(File.OpenRead(path));
            Assert.Equal((int)fileType, reader.ReadInt32());
            Assert.Equal(1, reader.ReadInt32());
            return reader;
        }

        /// <summary>
        /// The records of MSScan.bin, after its scan header.
        /// </summary>
        protected static List<ScanDetails> ReadScanRecords(string acqData)
        {
            List<ScanDetails> records = new List<ScanDetails>();
            using (BinaryReader reader = OpenBinary(Path.Combine(acqData, "MSScan.bin"), FileType.PicardMS_ScanBinaryFile))
            {
                reader.ReadString();
                reader.ReadDouble();
                reader.ReadDouble();
                while (reader.BaseStream.Position < reader.BaseStream.Length)
                {
                    records.Add(new ScanDetails
                    {
                        ScanID = reader.ReadInt32(),
                        ScanTime = reader.ReadDouble(),
                        ProfileOffset = reader.ReadInt64(),
                        ProfileLength = reader.ReadInt32(),
                        PeakOffset = reader.ReadInt64(),
                        PeakLength = reader.ReadInt32(),
                        CalibrationOffset = reader.ReadInt64()
                    });
                }
            }
            return records;
        }

        /// <summary>
        /// The coefficients that a scan record's CalibrationOffset points at in MSMassCal.bin.
        /// </summary>
        protected static double[] ReadCalibration(string acqData, long offset)
        {
            using (BinaryReader reader = OpenBinary(Path.Combine(acqData, "MSMassCal.bin"), FileType.PicardMS_MassCalBinaryFile))
            {
                reader.BaseStream.Position = offset;
                double[] coeff = new double[reader.ReadInt32()];
                for (int i = 0; i < coeff.Length; i++)
                {
                    coeff[i] = reader.ReadDouble();
                }
                return coeff;
            }
        }
    }
}
