/*
 * Tests the data file's life: open, close, open again, open over an open file, dispose, and the
 * refusals of CreateDataFile.
 */
using System;
using System.IO;
using Agilent.MassSpectrometry.DataAnalysis;
using Xunit;

namespace DataWriterTests
{
    /// <summary>
    /// These tests use one writer across several runs, so each open must end the file before it.
    /// </summary>
    public class DataFileTests : WriterTestBase
    {
        [Fact]
        public void OpenDataFile_MakesAcqDataAndClosesTheFileBeforeIt()
        {
            string run1 = Path.Combine(m_Dir, "Run1.d");
            Picard.OpenDataFile(run1, m_Schema);
            // OpenDataFile copies the given schema unchanged into AcqData as MSScan.xsd, and
            // writes a Contents.xml that deserializes.
            Assert.Equal(File.ReadAllText(m_Schema), File.ReadAllText(Path.Combine(run1, "AcqData", "MSScan.xsd")));
            Assert.NotNull(ReadXml<Contents>(Path.Combine(run1, "AcqData", "Contents.xml")));
            Picard.CloseDataFile();

            string run2 = Path.Combine(m_Dir, "Run2.d");
            Picard.OpenDataFile(run2, m_Schema);
            Picard.BeginWritingData(new Device(), new ScanHeader(), false);
            Picard.WriteData(Spectra(1), Scan(1));
            // Opening Run3.d closes Run2.d, so its buffered scan record reaches the file.
            Picard.OpenDataFile(Path.Combine(m_Dir, "Run3.d"), m_Schema);
            Assert.Equal(1, ReadScanRecords(Path.Combine(run2, "AcqData"))[0].ScanID);

            Picard.BeginWritingData(new Device(), new ScanHeader(), false);
            Picard.WriteData(Spectra(2), Scan(2));
            // Disposing the writer closes Run3.d the same way, so its one record can be read; the
            // base class Dispose then disposes the writer a second time.
            m_Writer.Dispose();
            Assert.Equal(2, ReadScanRecords(Path.Combine(m_Dir, "Run3.d", "AcqData"))[0].ScanID);
        }

        [Fact]
        public void CreateDataFile_RefusesAnExistingFolderAndASecondFile()
        {
            string run = Path.Combine(m_Dir, "Run.d");
            Directory.CreateDirectory(run);
            File.WriteAllText(Path.Combine(run, "keep.txt"), "x");
            // A folder that exists and has content is refused with IOException when overwrite is
            // false, and keep.txt is left as its only entry.
            Assert.Throws<IOException>(() => Base.CreateDataFile(run, m_Schema, false));
            Assert.Equal(new[] { Path.Combine(run, "keep.txt") }, Directory.GetFileSystemEntries(run));

            Base.CreateDataFile(run, m_Schema, true);
            // With overwrite true the same folder is accepted, and while it is open a second
            // CreateDataFile is refused with InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => Base.CreateDataFile(Path.Combine(m_Dir, "Other.d"), m_Schema, false));
        }
    }
}
