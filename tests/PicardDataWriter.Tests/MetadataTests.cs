/*
 * Tests the XML files of a data folder through PicardDataWriter: time segments, instrument-specific
 * time segment data, contents, sample and default calibrations, and their refusals.
 */
using System;
using System.IO;
using Agilent.MassSpectrometry.DataAnalysis;
using Xunit;

namespace DataWriterTests
{
    /// <summary>
    /// Each test opens or creates Run.d and reads the written XML back with XmlSerializer.
    /// </summary>
    public class MetadataTests : WriterTestBase
    {
        [Fact]
        public void TimeSegments_StoreTheWrittenScanCountsAndLastStatus()
        {
            string acqData = BeginRun(false);
            // Segment 1 gets scans 1 and 2 and segment 2 gets scan 3. The counts passed to
            // UpdateTimeSegment and EndTimeSegment (5 and 2, then 1 and 9) are not what the file
            // ends up holding.
            Picard.AddTimeSegment(new Timesegment { TimeSegmentID = 1, Starttime = 0 });
            Picard.WriteData(Spectra(1), Scan(1));
            Picard.WriteData(Spectra(2), Scan(2));
            Picard.UpdateTimeSegment(1, 5, 0.5, IRMStatus.Success);
            Picard.EndTimeSegment(1, 2, 1.0, IRMStatus.Success);
            Picard.AddTimeSegment(new Timesegment { TimeSegmentID = 2, Starttime = 1.0 });
            Picard.WriteData(Spectra(3), Scan(3));
            Picard.UpdateTimeSegment(2, 1, 1.5, IRMStatus.SomeIonsMissed);
            Picard.EndTimeSegment(2, 9, 2.0, IRMStatus.AllIonsMissed);

            string msts = Path.Combine(acqData, "MSTS.xml");
            MSTimeSegments segments = ReadXml<MSTimeSegments>(msts);
            // StatusForIRM holds the status of the last call, AllIonsMissed, not one gathered
            // across segments.
            Assert.Equal(IRMStatus.AllIonsMissed, segments.StatusForIRM);
            Assert.Equal(new[] { 1, 2 }, Array.ConvertAll(segments.TimeSegments, s => s.TimeSegmentID));
            // NumberOfScans counts the WriteData calls made while each segment was open, 2 and
            // then 1, and Endtime comes from EndTimeSegment.
            Assert.Equal(new[] { 2, 1 }, Array.ConvertAll(segments.TimeSegments, s => s.NumberOfScans));
            Assert.Equal(new[] { 1.0, 2.0 }, Array.ConvertAll(segments.TimeSegments, s => s.Endtime));

            string before = File.ReadAllText(msts);
            // Segment 3 was never added, so the update is refused and MSTS.xml keeps its exact
            // text.
            Assert.Throws<ArgumentOutOfRangeException>(() => Picard.UpdateTimeSegment(3, 1, 3.0, IRMStatus.Success));
            Assert.Equal(before, File.ReadAllText(msts));
        }

        [Fact]
        public void WriteTimeSegmentXSpecificData_ReplacesTheFile()
        {
            string acqData = OpenRun();
            Base.WriteTimeSegmentXSpecificData(new[] { new MSTS_XSpecific { TimeSegmentID = 1, Name = "Gas", Value = "8" } });
            // The second call replaces the file rather than adding to it, so only segment 2's item
            // is left.
            Base.WriteTimeSegmentXSpecificData(new[] { new MSTS_XSpecific { TimeSegmentID = 2, Name = "Vcap", Value = "3500" } });

            MSTS_XSpecific item = Assert.Single(ReadXml<MSTS_XSpecific[]>(Path.Combine(acqData, "MSTS_XSpecific.xml")));
            Assert.Equal((2, "Vcap", "3500"), (item.TimeSegmentID, item.Name, item.Value));
        }

        [Fact]
        public void BeginStoringData_WritesContentsOnceAfterCreation()
        {
            string run = Path.Combine(m_Dir, "Run.d");
            // BeginStoringData writes the given Contents to Contents.xml, and a second call on the
            // same file is refused.
            Base.CreateDataFile(run, m_Schema, false);
            Base.BeginStoringData(new Contents { InstrumentName = "QTOF" });
            Assert.Equal("QTOF", ReadXml<Contents>(Path.Combine(run, "AcqData", "Contents.xml")).InstrumentName);
            Assert.Throws<InvalidOperationException>(() => Base.BeginStoringData(new Contents()));

            // Storing began, so scans may follow; ending it closes them.
            Base.WriteScanHeader(new ScanHeader());
            // The scan header is written before BeginWritingData, in the same order the
            // IBaseDataWriter path uses in ScanTests.
            Base.BeginWritingData(new Device());
            Base.WriteData(new[] { Spectra(1) }, new[] { Scan(1) });
            // EndStoringData alone ends the writing, so the scan record is readable without
            // CloseDataFile.
            Base.EndStoringData();
            Assert.Single(ReadScanRecords(Path.Combine(run, "AcqData")));
        }

        [Fact]
        public void WriteSample_WritesWorklist()
        {
            string acqData = OpenRun();
            // Both fields reach Worklist.xml exactly as given.
            Base.WriteSample(new Sample { SampleName = "Blank", SamplePosition = "P1-A1" });

            Sample sample = ReadXml<Sample>(Path.Combine(acqData, "Worklist.xml"));
            Assert.Equal(("Blank", "P1-A1"), (sample.SampleName, sample.SamplePosition));
        }

        [Fact]
        public void WriteDefaultCalibration_ListsEachWithItsID()
        {
            string acqData = OpenRun();
            // IDs are numbered from 1 in call order; each is returned and also stored as the
            // item's CalibrationID. The second item has no PolynomialCoeff.
            Assert.Equal(1, Base.WriteDefaultCalibration(new DefaultCalibCoeff { A = 1.5, PolynomialCoeff = new[] { 0.1 } }));
            Assert.Equal(2, Base.WriteDefaultCalibration(new DefaultCalibCoeff { A = 2.5 }));

            DefaultCalibCoeff[] list = ReadXml<DefaultCalibCoeff[]>(Path.Combine(acqData, "DefaultMassCal.xml"));
            Assert.Equal(new[] { 1, 2 }, Array.ConvertAll(list, c => c.CalibrationID));
            Assert.Equal(new[] { 1.5, 2.5 }, Array.ConvertAll(list, c => c.A));
            // The first item's polynomial survives the round trip through DefaultMassCal.xml.
            Assert.Equal(new[] { 0.1 }, list[0].PolynomialCoeff);
        }

        [Fact]
        public void MetadataIsRefusedBeforeADataFile()
        {
            // The writer is fresh here, so no data file is open and each metadata call is refused
            // with InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => Base.WriteTimeSegments(new MSTimeSegments()));
            Assert.Throws<InvalidOperationException>(() => Base.WriteSample(new Sample()));
            Assert.Throws<InvalidOperationException>(() => Base.WriteDefaultCalibration(new DefaultCalibCoeff()));
            Assert.Throws<InvalidOperationException>(() => Base.BeginStoringData(new Contents()));
        }
    }
}
