/*
 * Tests writing scans through PicardDataWriter: the scan header and device, spectra and scan
 * records, runtime calibration, instrument-specific scan data, scans held for delayed IRM
 * coefficients, the end of writing, and the refusals of each.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Agilent.MassSpectrometry.DataAnalysis;
using Xunit;

namespace DataWriterTests
{
    /// <summary>
    /// These tests drive scans through both interfaces of one writer, reading MSScan.bin with
    /// ReadScanRecords and the other binary files directly.
    /// </summary>
    public class ScanTests : WriterTestBase
    {
        [Fact]
        public void BeginWritingData_WritesDeviceAndScanHeader()
        {
            string acqData = BeginRun(false);
            // Closing right after BeginRun shows that BeginWritingData alone writes the device and
            // the scan header, with no scan needed.
            Picard.CloseDataFile();

            Assert.Equal("TOF", ReadXml<Device>(Path.Combine(acqData, "Devices.xml")).Name);
            using (BinaryReader reader = OpenBinary(Path.Combine(acqData, "MSScan.bin"), FileType.PicardMS_ScanBinaryFile))
            {
                // After its file header, MSScan.bin begins with ScanType, MinMass and MaxMass as
                // BeginRun gave them.
                Assert.Equal("Scan", reader.ReadString());
                Assert.Equal(50, reader.ReadDouble());
                Assert.Equal(1700, reader.ReadDouble());
            }
        }

        [Fact]
        public void WriteData_RecordsPointAtEachScansOwnBytes()
        {
            string acqData = BeginRun(false);
            // Single-scan Picard calls and one batch Base call are mixed, with profiles of 3, 1,
            // 2, 4 and 1 bytes, so an offset that ignored earlier scans would land on the wrong
            // bytes.
            Picard.WriteData(Spectra(1, 2, 3), Scan(1));
            Picard.WriteData(Spectra(4), Scan(2));
            Picard.WriteData(Spectra(5, 6), Scan(3));
            Base.WriteData(new[] { Spectra(7, 8, 9, 10), Spectra(11) }, new[] { Scan(4), Scan(5) });
            Picard.CloseDataFile();

            List<ScanDetails> records = ReadScanRecords(acqData);
            byte[] profile = File.ReadAllBytes(Path.Combine(acqData, "MSProfile.bin"));
            byte[] peak = File.ReadAllBytes(Path.Combine(acqData, "MSPeak.bin"));
            byte[][] expected = { new byte[] { 1, 2, 3 }, new byte[] { 4 }, new byte[] { 5, 6 }, new byte[] { 7, 8, 9, 10 }, new byte[] { 11 } };
            Assert.Equal(5, records.Count);
            for (int i = 0; i < 5; i++)
            {
                Assert.Equal(i + 1, records[i].ScanID);
                Assert.Equal((i + 1) / 10.0, records[i].ScanTime);
                // Offsets index the whole file, header included: the slice of the raw file bytes
                // at ProfileOffset and ProfileLength must be exactly that scan's profile.
                Assert.Equal(expected[i], new ArraySegment<byte>(profile, (int)records[i].ProfileOffset, records[i].ProfileLength).ToArray());
                // Spectra makes each peak one byte, the first profile byte plus 100; scan 4's peak
                // is therefore 107.
                Assert.Equal(new[] { (byte)(expected[i][0] + 100) }, new ArraySegment<byte>(peak, (int)records[i].PeakOffset, records[i].PeakLength).ToArray());
                // No calibration was given for any scan, so every record holds -1.
                Assert.Equal(-1, records[i].CalibrationOffset);
            }
        }

        [Fact]
        public void WriteData_PointsOnlyTheCalibratedScanAtItsCoefficients()
        {
            string acqData = BeginRun(false);
            RunTimeCalibCoeff calib = new RunTimeCalibCoeff { CalibCoeff = new[] { 0.5, 1.5, 2.5 } };
            // The calibration list is indexed like the scans: null for scan 1 and calib for scan
            // 2. The actuals argument is null.
            Base.WriteData(new[] { Spectra(1), Spectra(2) }, new[] { Scan(1), Scan(2) }, null, new[] { null, calib });
            Picard.CloseDataFile();

            List<ScanDetails> records = ReadScanRecords(acqData);
            Assert.Equal(-1, records[0].CalibrationOffset);
            // ReadCalibration reads a count and then that many Doubles at the offset, so this
            // checks all three values and their order.
            Assert.Equal(calib.CalibCoeff, ReadCalibration(acqData, records[1].CalibrationOffset));
        }

        [Fact]
        public void WriteData_WritesXSpecificItemsWithTheirScanID()
        {
            string acqData = BeginRun(false);
            CoreList<MSScan_XSpecific[]> items = new CoreList<MSScan_XSpecific[]>();
            items.Add(new[] { new MSScan_XSpecific { Name = "Fragmentor", Value = 175 } });
            items.Add(new[] { new MSScan_XSpecific { Name = "Skimmer", Value = 65 }, new MSScan_XSpecific { Name = "Oct", Value = 750 } });
            // The item list is indexed like the scans. Scan 8 has two items, and each item is
            // written with its scan's ID, so 8 appears twice.
            Base.WriteData(new[] { Spectra(1), Spectra(2) }, new[] { Scan(7), Scan(8) }, items);
            Picard.CloseDataFile();

            // The items leave the scan records alone: two scans give two records.
            Assert.Equal(2, ReadScanRecords(acqData).Count);
            using (BinaryReader reader = OpenBinary(Path.Combine(acqData, "MSScan_XSpecific.bin"), FileType.PicardMS_ScanXSpecificBinaryFile))
            {
                foreach (Tuple<int, string, double> item in new[] { Tuple.Create(7, "Fragmentor", 175.0), Tuple.Create(8, "Skimmer", 65.0), Tuple.Create(8, "Oct", 750.0) })
                {
                    Assert.Equal(item, Tuple.Create(reader.ReadInt32(), reader.ReadString(), reader.ReadDouble()));
                }
                Assert.Equal(reader.BaseStream.Length, reader.BaseStream.Position);
            }
        }

        [Fact]
        public void DelayedIRMCoefficients_WriteHeldScansInOrder()
        {
            // With IRM on, scans are held until coefficients arrive. Here scan 12 is written
            // before scans 10 and 11.
            string acqData = BeginRun(true);
            Picard.AddTimeSegment(new Timesegment { TimeSegmentID = 1 });
            Picard.WriteData(Spectra(12), Scan(12));
            Base.WriteData(new[] { Spectra(10), Spectra(11) }, new[] { Scan(10), Scan(11) });
            // No held scan has ID 9, so coefficients for it are refused.
            Assert.Throws<InvalidOperationException>(() => Picard.WriteDelayedRuntimeIRMCoefficients(9, Coefficients(1)));

            // Coefficients given for scan 11 end up on all three held scans, scan 12 included, and
            // the records come out sorted by ScanID.
            Picard.WriteDelayedRuntimeIRMCoefficients(11, Coefficients(1));
            Picard.EndTimeSegment(1, 3, 1.0, IRMStatus.Success);
            Picard.CloseDataFile();

            List<ScanDetails> records = ReadScanRecords(acqData);
            Assert.Equal(new[] { 10, 11, 12 }, records.ConvertAll(r => r.ScanID));
            foreach (ScanDetails record in records)
            {
                // Coefficients(1) gives A 1, To 2, MinFlightTime 3, MaxFlightTime 4 and polynomial
                // 5 and 6, so the stored order is those four fields, then the polynomial.
                Assert.Equal(new[] { 1.0, 2.0, 3.0, 4.0, 5.0, 6.0 }, ReadCalibration(acqData, record.CalibrationOffset));
            }
            // NumberOfScans counts the held scans too, 3 in all.
            Assert.Equal(3, ReadXml<MSTimeSegments>(Path.Combine(acqData, "MSTS.xml")).TimeSegments[0].NumberOfScans);
        }

        [Fact]
        public void EndTimeSegment_WithHeldScansAndNoCoefficientsThrows()
        {
            BeginRun(true);
            Picard.AddTimeSegment(new Timesegment { TimeSegmentID = 1 });
            Picard.WriteData(Spectra(1), Scan(1));
            // A held scan that never got coefficients makes EndTimeSegment throw
            // ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => Picard.EndTimeSegment(1, 1, 1.0, IRMStatus.Success));
        }

        [Fact]
        public void EndWritingData_ClosesTheScanFilesAndRefusesLaterScans()
        {
            string acqData = Path.Combine(m_Dir, "Run.d", "AcqData");
            // The IBaseDataWriter path works without OpenDataFile: create the file, write the scan
            // header, then begin writing.
            Base.CreateDataFile(Path.Combine(m_Dir, "Run.d"), m_Schema, false);
            Base.WriteScanHeader(new ScanHeader());
            Base.BeginWritingData(new Device());
            Base.WriteData(new[] { Spectra(1) }, new[] { Scan(1) });
            // EndWritingData flushes the record without closing the data file, and any WriteData
            // after it is refused.
            Base.EndWritingData();

            Assert.Single(ReadScanRecords(acqData));
            Assert.Throws<InvalidOperationException>(() => Base.WriteData(new[] { Spectra(2) }, new[] { Scan(2) }));
        }

        [Fact]
        public void ScansAreRefusedOutsideWriting()
        {
            // Three refusals in turn: a scan header before any file, WriteData before writing
            // began, and BeginWritingData before a scan header.
            Assert.Throws<InvalidOperationException>(() => Base.WriteScanHeader(new ScanHeader()));
            OpenRun();
            Assert.Throws<InvalidOperationException>(() => Base.WriteData(new[] { Spectra(1) }, new[] { Scan(1) }));
            Assert.Throws<InvalidOperationException>(() => Base.BeginWritingData(new Device()));
            Picard.CloseDataFile();

            // A file created for non-MS translation refuses Picard.BeginWritingData.
            Base.CreateDataFileForNonMSTranslation(Path.Combine(m_Dir, "NonMS.d"), false);
            Assert.Throws<InvalidOperationException>(() => Picard.BeginWritingData(new Device(), new ScanHeader(), false));
        }

        private static DefaultCalibCoeff Coefficients(double first)
        {
            // Each field gets a distinct value counted up from first, so the stored order can be
            // read off the file.
            return new DefaultCalibCoeff { A = first, To = first + 1, MinFlightTime = first + 2, MaxFlightTime = first + 3, PolynomialCoeff = new[] { first + 4, first + 5 } };
        }
    }
}
