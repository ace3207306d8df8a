// Stand-in for the RenviTro event-tracker SDK (namespaces MobileEventTracker and ru.brileren.RenviTro):
// it posts nothing; EventTracker keeps its configuration and every event sent, in order.
// The SDK's interface MobileEventTracker.IConfigurable lives in src/, which the stand-ins cannot see,
// so EventTracker does not declare that it implements it.
using System.Collections.Generic;

namespace MobileEventTracker
{
    public class Configuration
    {
        public Configuration(string appId, string version, int sessionDuration, int maxPackageSize,
            bool useSyncWebRequests, string packetUrl, string singleUrl, bool isDebug)
        {
            AppId = appId;
            Version = version;
            SessionDuration = sessionDuration;
            MaxPackageSize = maxPackageSize;
            UseSyncWebRequests = useSyncWebRequests;
            PacketUrl = packetUrl;
            SingleUrl = singleUrl;
            IsDebug = isDebug;
        }

        public string AppId { get; private set; }
        public string Version { get; private set; }
        public int SessionDuration { get; set; }
        public int MaxPackageSize { get; set; }
        public bool UseSyncWebRequests { get; set; }
        public string PacketUrl { get; set; }
        public string SingleUrl { get; set; }
        public bool IsDebug { get; set; }
    }
}

namespace ru.brileren.RenviTro
{
    public class EventTracker
    {
        private static readonly EventTracker _instance = new EventTracker();

        public static EventTracker Instance { get { return _instance; } }

        public MobileEventTracker.Configuration Configuration { get; set; }

        /// Stand-in only: every JSON event given to Send, in order.
        public readonly List<string> Sent = new List<string>();

        public void Send(string json) { Sent.Add(json); }
    }
}
