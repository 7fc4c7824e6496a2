/*
 * Holds one periodic actual reading (its id, timestamp and value) for passing through COM to a
 * data writer. The setters check their input on assignment, and Validate checks the id and value
 * again for code in the same assembly. The extra check is needed because a newly made holder has
 * no id or value until they are assigned.
 */
using System;
using System.Runtime.InteropServices;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// A helper class to hold data for writing one actual value to the PeriodicActuals table.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual), ProgId("PicardDataWriter.MSActualInfo1"), Guid("F614EF93-3218-4d13-81E4-A0E8A353672C")]

    public class MSActualInfo1
    {
        private double m_Time;
        private object m_Value;
        /// <summary>
        /// Starts at 0, so a holder whose ActualId is never assigned fails the positive-id rule
        /// in Validate.
        /// </summary>
        private int m_ActualId;

        /// <summary>
        /// Create an actuals data holder object.
        /// </summary>
        public MSActualInfo1()
        {
        }

        /// <summary>
        /// The ActualID identifying the periodic actual. Foreign key to ActualDefinitions.
        /// </summary>
        public int ActualId
        {
            get
            {
                return m_ActualId;
            }
            set
            {
                // Zero and negative ids throw and leave the stored id unchanged; for example,
                // assigning 0 keeps the previous id, while assigning 1 stores it.
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException("Actuals ID");
                }
                m_ActualId = value;
            }
        }

        /// <summary>
        /// The sample record timestamp for the periodic actuals entry. MS Acquisition does not use this field.
        /// </summary>
        public double Time
        {
            get
            {
                return m_Time;
            }
            set
            {
                m_Time = value;
            }
        }

        /// <summary>
        /// The data value. This will be scalar, N-dimensional, table or bitmap. (ref: ActualDefinitions.ActualValueType) MS Acquisition does not use this field.
        /// </summary>
        public object Value
        {
            get
            {
                return m_Value;
            }
            set
            {
                // Rejecting null here means that once a value is assigned it can never be null
                // again, so only a never-assigned holder has a null value.
                if (value == null)
                {
                    throw new ArgumentNullException("Actual value");
                }
                m_Value = value;
            }
        }

        /// <summary>
        /// Throws the same exceptions as the setters, catching the cases they cannot: a holder
        /// whose ActualId or Value was never assigned.
        /// </summary>
        internal void Validate()
        {
            if (m_ActualId <= 0)
            {
                throw new ArgumentOutOfRangeException("Actuals ID");
            }
            if (m_Value == null)
            {
                throw new ArgumentNullException("Actual value");
            }
        }
    } // end class MSActualInfo1
}
