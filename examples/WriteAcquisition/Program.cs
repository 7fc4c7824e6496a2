/*
 * Writes a small acquisition through IPicardDataWriter, as an acquisition program would: it opens
 * <folder>/Example.d, begins writing, writes five scans with made-up spectra in one time segment,
 * writes the actual definitions that ship beside it and two periodic actuals, closes the data file
 * and prints each file that AcqData then holds with its size.
 */
using System;
using System.IO;
using Agilent.MassSpectrometry.DataAnalysis;

namespace WriteAcquisition
{
    /// <summary>
    /// Usage: WriteAcquisition folder
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: WriteAcquisition <folder>");
                return 2;
            }
            string dataFile = Path.Combine(args[0], "Example.d");
            using (PicardDataWriter picardWriter = new PicardDataWriter())
            {
                IPicardDataWriter writer = picardWriter;
                writer.OpenDataFile(dataFile, Path.Combine(AppContext.BaseDirectory, "MSScan.xsd"));
                writer.BeginWritingData(new Device { Name = "TOF", SerialNumber = "0001" }, new ScanHeader { ScanType = "MS1", MinMass = 100, MaxMass = 1700 }, false);
                writer.AddTimeSegment(new Timesegment { TimeSegmentID = 1, Starttime = 0 });
                Random random = new Random(1);
                for (int scanID = 1; scanID <= 5; scanID++)
                {
                    BinaryFileInfo spectra = new BinaryFileInfo { ProfileData = new byte[400], PeakData = new byte[40] };
                    random.NextBytes(spectra.ProfileData);
                    random.NextBytes(spectra.PeakData);
                    writer.WriteData(spectra, new ScanDetails { ScanID = scanID, ScanTime = scanID * 0.01 });
                }
                writer.EndTimeSegment(1, 5, 0.05, IRMStatus.Success);

                int[] periodicIDs, scanIDs;
                writer.WriteActualDefinitions(Path.Combine(AppContext.BaseDirectory, "ActualDefinitions.xml"), out periodicIDs, out scanIDs);
                MSActualInfo1[] actuals = { new MSActualInfo1 { ActualId = periodicIDs[0], Time = 0.05, Value = 325.0 }, new MSActualInfo1 { ActualId = periodicIDs[1], Time = 0.05, Value = 3500 } };
                writer.WritePeriodicActuals(actuals, actuals.Length);
                writer.CloseDataFile();
            }

            string[] files = Directory.GetFiles(Path.Combine(dataFile, "AcqData"));
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string file in files)
            {
                Console.WriteLine("{0,-24} {1,8} bytes", Path.GetFileName(file), new FileInfo(file).Length);
            }
            return 0;
        }
    }
}
