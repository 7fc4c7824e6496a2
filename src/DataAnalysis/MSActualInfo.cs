/*
 * Holds one actual value as the base writer takes it, for periodic and scan actuals alike. It is
 * the same holder as MSActualInfo1, with the same checks.
 */
using System;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Time is written for periodic actuals only.
    /// </summary>
    public class MSActualInfo : MSActualInfo1
    {
    }
}
