// Stands in for the SmartFoxServer 2X client API (Sfs2X.Util): connection settings.
namespace Sfs2X.Util
{
    public class ConfigData
    {
        public ConfigData()
        {
            Host = "127.0.0.1";
            Port = 9933;
        }

        public string Host { get; set; }
        public int Port { get; set; }
        public string Zone { get; set; }
        public bool Debug { get; set; }
    }
}
