/*
 * Holds the list type that the batch WriteData calls take, one element (an array of items) per
 * scan, and CoreList, the list that callers create to hand one in.
 */
using System;
using System.Collections.Generic;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// A list indexed like the scan records it goes with: element i belongs to scan i.
    /// </summary>
    public interface ICoreList<T> : IList<T>
    {
    }

    /// <summary>
    /// The list callers create for ICoreList; List does all the work.
    /// </summary>
    public class CoreList<T> : List<T>, ICoreList<T>
    {
    }
}
