/*
 * Holds the device that acquired the data; the writer stores it in Devices.xml.
 */
using System;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// The instrument, written with XmlSerializer.
    /// </summary>
    public class Device
    {
        public int DeviceID { get; set; }

        public string Name { get; set; }

        public string SerialNumber { get; set; }
    }
}
