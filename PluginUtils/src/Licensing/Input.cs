using System;

namespace SharedLicensing
{
    /// <summary>
    /// What the licence file holds and what Check sends to the licence server.
    /// </summary>
    public class Input
    {
        public string AppName { get; set; }
        public DateTime LastCheckTime { get; set; }
        public bool LastTimeOk { get; set; }
        public int LicenseType { get; set; }
        public bool Pro { get; set; }
        public DateTime SignUpDate { get; set; }
    }
}
