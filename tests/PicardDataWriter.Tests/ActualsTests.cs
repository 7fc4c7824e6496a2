/*
 * Tests actual definitions, periodic actuals and scan actuals through PicardDataWriter, and the
 * refusals of values that are not defined, not set or of an unsupported type.
 */
using System;
using System.IO;
using Agilent.MassSpectrometry.DataAnalysis;
using Xunit;

namespace DataWriterTests
{
    /// <summary>
    /// Each test opens Run.d without IRM and hands the writer DEFINITIONS before writing actuals.
    /// It then reads back the binary file it targets and checks that the file ends exactly after
    /// the expected records.
    /// </summary>
    public class ActualsTests : WriterTestBase
    {
        /// <summary>
        /// Two periodic actuals, 1 and 2, and one per-scan actual, 3.
        /// </summary>
        private const string DEFINITIONS =
            "<ArrayOfMSActualDef>" +
            "<MSActualDef><ActualID>1</ActualID><Name>Gas Temp</Name><PerScan>false</PerScan></MSActualDef>" +
            "<MSActualDef><ActualID>2</ActualID><Name>Vcap</Name><PerScan>false</PerScan></MSActualDef>" +
            "<MSActualDef><ActualID>3</ActualID><Name>TIC</Name><PerScan>true</PerScan></MSActualDef>" +
            "</ArrayOfMSActualDef>";

        /// <summary>
        /// Begins writing on Run.d, then feeds DEFINITIONS from a file in the test folder, not in
        /// AcqData; the IDs come back split into periodic and per-scan.
        /// </summary>
        private string OpenWithDefinitions(out int[] periodicIDs, out int[] scanIDs)
        {
            string acqData = BeginRun(false);
            string file = Path.Combine(m_Dir, "ActualDefinitions.xml");
            File.WriteAllText(file, DEFINITIONS);
            Picard.WriteActualDefinitions(file, out periodicIDs, out scanIDs);
            return acqData;
        }

        [Fact]
        public void WriteActualDefinitions_SortsIDsAndWritesTheDefinitions()
        {
            int[] periodicIDs, scanIDs;
            string acqData = OpenWithDefinitions(out periodicIDs, out scanIDs);

            // The split follows PerScan: the two false entries go to periodicIDs and the one true
            // entry goes to scanIDs.
            Assert.Equal(new[] { 1, 2 }, periodicIDs);
            Assert.Equal(new[] { 3 }, scanIDs);
            // MSActualDefs.xml in AcqData keeps all three definitions, periodic and per-scan
            // together, in the order of the given file.
            MSActualDef[] written = ReadXml<MSActualDef[]>(Path.Combine(acqData, "MSActualDefs.xml"));
            Assert.Equal(new[] { "Gas Temp", "Vcap", "TIC" }, Array.ConvertAll(written, d => d.Name));
            // A missing definitions file raises FileNotFoundException, even after an earlier call
            // on the same writer succeeded.
            Assert.Throws<FileNotFoundException>(() => Picard.WriteActualDefinitions(Path.Combine(m_Dir, "none.xml"), out periodicIDs, out scanIDs));
        }

        [Fact]
        public void WritePeriodicActuals_WritesTheFirstNRecords()
        {
            int[] periodicIDs, scanIDs;
            string acqData = OpenWithDefinitions(out periodicIDs, out scanIDs);
            MSActualInfo1[] actuals = { Actual(1, 0.5, 325), Actual(2, 0.6, 3500.5), Actual(1, 0.7, 1) };
            // The count 2 limits the write to actuals[0] and actuals[1], so the third record must
            // not reach the file; the end-of-stream check proves it.
            Picard.WritePeriodicActuals(actuals, 2);
            Picard.CloseDataFile();

            using (BinaryReader reader = OpenBinary(Path.Combine(acqData, "MSPeriodicActuals.bin"), FileType.PicardMS_PeriodicActualBinaryFile))
            {
                // A periodic record is ActualID (Int32), then Time (Double), then the value in its
                // own width: the boxed int 325 comes back as an Int64 and the double 3500.5 as a
                // Double.
                Assert.Equal((1, 0.5, 325L), (reader.ReadInt32(), reader.ReadDouble(), reader.ReadInt64()));
                Assert.Equal((2, 0.6, 3500.5), (reader.ReadInt32(), reader.ReadDouble(), reader.ReadDouble()));
                Assert.Equal(reader.BaseStream.Length, reader.BaseStream.Position);
            }
        }

        [Fact]
        public void WritePeriodicActuals_RefusesBadActualsAndLeavesNoPartRecord()
        {
            int[] periodicIDs, scanIDs;
            string acqData = OpenWithDefinitions(out periodicIDs, out scanIDs);
            // Four refusals in turn: ID 3 is per-scan, Value is null, ActualId is 0 which no
            // definition has, and a decimal value has no stored type.
            Assert.Throws<ArgumentOutOfRangeException>(() => Base.WritePeriodicActuals(new[] { Actual(3, 0, 1) }));
            Assert.Throws<ArgumentNullException>(() => Base.WritePeriodicActuals(new[] { new MSActualInfo { ActualId = 1 } }));
            Assert.Throws<ArgumentOutOfRangeException>(() => Picard.WritePeriodicActuals(new MSActualInfo1[] { new MSActualInfo1 { Value = 2.5 } }, 1));
            Assert.Throws<NotSupportedException>(() => Base.WritePeriodicActuals(new[] { Actual(1, 0, 1.5m) }));
            // After the four refusals one good actual is written, and the file holds only its
            // record, so no refused call left bytes behind.
            Base.WritePeriodicActuals(new[] { Actual(2, 0.5, 7.5) });
            Picard.CloseDataFile();

            using (BinaryReader reader = OpenBinary(Path.Combine(acqData, "MSPeriodicActuals.bin"), FileType.PicardMS_PeriodicActualBinaryFile))
            {
                Assert.Equal((2, 0.5, 7.5), (reader.ReadInt32(), reader.ReadDouble(), reader.ReadDouble()));
                Assert.Equal(reader.BaseStream.Length, reader.BaseStream.Position);
            }
        }

        [Fact]
        public void WriteData_WritesPerScanActualsWithTheirScanID()
        {
            int[] periodicIDs, scanIDs;
            string acqData = OpenWithDefinitions(out periodicIDs, out scanIDs);
            CoreList<MSActualInfo[]> scanActuals = new CoreList<MSActualInfo[]>();
            scanActuals.Add(new[] { Actual(3, 0, 1000) });
            // A null element means scan 22 has no actuals, and it gets no record in
            // MSScanActuals.bin.
            scanActuals.Add(null);
            scanActuals.Add(new[] { Actual(3, 0, 2500.25) });
            Base.WriteData(new[] { Spectra(1), Spectra(2), Spectra(3) }, new[] { Scan(21), Scan(22), Scan(23) }, scanActuals, null);
            // Periodic ID 1 in a per-scan position is refused, and the end check shows that
            // nothing from scan 24 reached the file.
            scanActuals[0] = new[] { Actual(1, 0, 1) };
            Assert.Throws<ArgumentOutOfRangeException>(() => Base.WriteData(new[] { Spectra(4) }, new[] { Scan(24) }, scanActuals, null));
            Picard.CloseDataFile();

            using (BinaryReader reader = OpenBinary(Path.Combine(acqData, "MSScanActuals.bin"), FileType.PicardMS_ScanActualBinaryFile))
            {
                // A scan actual record is ScanID and ActualID (both Int32), then the value; unlike
                // a periodic record it carries no time.
                Assert.Equal((21, 3, 1000L), (reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt64()));
                Assert.Equal((23, 3, 2500.25), (reader.ReadInt32(), reader.ReadInt32(), reader.ReadDouble()));
                Assert.Equal(reader.BaseStream.Length, reader.BaseStream.Position);
            }
        }

        /// <summary>
        /// Value is an object, so each test picks the stored type through the boxed type it passes:
        /// int, double or decimal.
        /// </summary>
        private static MSActualInfo Actual(int id, double time, object value)
        {
            return new MSActualInfo { ActualId = id, Time = time, Value = value };
        }
    }
}
