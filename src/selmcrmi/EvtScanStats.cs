using System.Collections.Generic;
using System.Xml.Serialization;

namespace selmcrmi.EvtScanStats
{
    /// <summary>
    /// The time of the last event scanned in one log of a computer, in Unix seconds.
    /// </summary>
    public class ScanInfo
    {
        [XmlAttribute] public string Computer { get; set; }
        [XmlAttribute] public string Log { get; set; }
        [XmlAttribute] public uint LastEventTime { get; set; }
    }

    public class EvtScanStatsManager
    {
        private ConfigurationFile m_config = ConfigurationFile.Load();

        /// <summary>
        /// The last event time of each log scanned on the computer; empty when it was never
        /// scanned.
        /// </summary>
        public Dictionary<string, uint> GetScanInfosForComputer(string name)
        {
            Dictionary<string, uint> result = new Dictionary<string, uint>();
            foreach (ScanInfo info in m_config.ScanInfos.FindAll(scan => scan.Computer == name))
                result[info.Log] = info.LastEventTime;
            return result;
        }
    }
}
