/*
 * Wraps a native license library. The constructor fills an ExData record from the key, first with
 * the current decoder and, if that result is invalid, with the older one; the read-only properties
 * then expose that record. Any exception leaves the defaults from InitializeResult, so a failed
 * check reads as an invalid, expired evaluation license with no features.
 */
using System.Runtime.InteropServices;

  
namespace General
{
    class LicenseValidator
    {

        [DllImport("plmodlop.dll")]
        private static extern int ProcessDataEx ([MarshalAs(UnmanagedType.LPStr)] string p_strSerial, ref ExData exData);

        [DllImport("plmodlop.dll")]
        private static extern int ProcessDataExOld([MarshalAs(UnmanagedType.LPStr)] string p_strSerial, ref ExData exData);

        [DllImport("plmodlop.dll")]
        public static extern int Initialize([MarshalAs(UnmanagedType.LPStr)] string p_strSerial);

        [DllImport("plmodlop.dll")]
        public static extern void Uninitialize(int p_handle);


        private ExData exData;
        /// <summary>
        /// Passed by ref to the native calls, so field order and types must keep matching the
        /// native layout. In a struct, bool fields marshal as 4-byte Win32 BOOL by default.
        /// </summary>
        private struct ExData
        {
            public bool IsValid;
            public bool IsExpired;
            public bool IsEvaluation;
            public bool IsUnlimited;
            public int EvaluationDays;
            public int ComputersAllowed;
            public int DaysPassed;
            public bool HasConnector;
            public bool HasW3CLogs;
            public bool HasSyslog;
            public bool HasReportPack;
            public bool HasPCI;
        }

        public LicenseValidator(string key)
        {
            ValidateLicense(key);
        }

        /// <summary>
        /// Sets the fallback values: invalid, expired, evaluation, every feature off and -1 for the
        /// counts.
        /// </summary>
        private void InitializeResult( ref ExData data)
        {
            data = new ExData();
            data.IsValid = false;
            data.IsExpired = true;
            data.IsEvaluation = true;
            data.IsUnlimited = false;
            data.EvaluationDays = -1;
            data.ComputersAllowed = -1;
            data.DaysPassed = -1;
            data.HasConnector = false;
            data.HasW3CLogs = false;
            data.HasSyslog = false;
            data.HasReportPack = false;
            data.HasPCI = false;
        }

        private void ValidateLicense(string key)
        {
            // initialize the exData result
            InitializeResult(ref exData);

            try
            {
                // The native return code is ignored; only IsValid in the filled record decides
                // whether the older decoder is tried.
                ProcessDataEx(key, ref exData);
                if (!exData.IsValid)
                {
                    // The older decoder writes into a separate record, so a failed fallback leaves
                    // exData exactly as the first decoder produced it.
                    ExData data = new ExData();
                    InitializeResult(ref data);
                    ProcessDataExOld(key, ref data);
                    if (data.IsValid)
                    {
                        // For keys accepted only by the older decoder, the PCI flag also turns on
                        // the report pack, syslog, W3C log and connector features.
                        if (data.HasPCI)
                        {
                            data.HasReportPack = true;
                            data.HasSyslog = true;
                            data.HasW3CLogs = true;
                            data.HasConnector = true;
                        }
                        exData = data;
                    }
                }
            }
            catch
            {
                // do nothing, everything is set for the LicenseValidator to be invalid
            }
        }

        public int EvaluationDays { get { return exData.EvaluationDays; } }
        public bool IsExpired { get { return exData.IsExpired; } }
        public bool IsValid { get { return exData.IsValid; } }
        public bool IsEvaluation { get { return exData.IsEvaluation; } }
        public bool IsUnlimited { get { return exData.IsUnlimited; } }
        public int ComputersAllowed { get { return exData.ComputersAllowed; } }
        public int DaysPassed { get { return exData.DaysPassed; } }
        public bool HasConnector { get { return exData.HasConnector; } }
        public bool HasW3CLogs { get { return exData.HasW3CLogs; } }
        public bool HasSyslog { get { return exData.HasSyslog; } }
        public bool HasReportPack { get { return exData.HasReportPack; } }
        public bool HasPCI { get { return exData.HasPCI; } }
    }
}
