/*
 * Holds the binary writer for the data folder's binary files. Each file opens with a header of
 * two Int32 values, its FileType and its format version, before any record.
 */
using System;
using System.IO;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// A BinaryWriter that owns the stream it is given and closes it with itself.
    /// </summary>
    public class ArcherBinaryWriter : BinaryWriter
    {
        #region Constructor

        /// <summary>
        /// Writes the header at the stream's current position, which is its start for a new file.
        /// </summary>
        public ArcherBinaryWriter(ref FileStream fileStream, FileType fileType, int version)
            : base(fileStream)
        {
            Write((int)fileType);
            Write(version);
        }

        #endregion
    }
}
