/*
 * Holds the outcome of the IRM (internal reference mass) correction that is stored with the time
 * segments.
 */
using System;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// How well the reference masses were found while the segments were acquired.
    /// </summary>
    public enum IRMStatus
    {
        Success = 0,
        SomeIonsMissed = 1,
        AllIonsMissed = 2
    }
}
