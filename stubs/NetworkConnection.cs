// Stand-in for the station's network connector: the image server's shared folder is the host's
// appSettings "ServerPath".
using System;
using System.Configuration;

namespace NovelGeneralAcqActivityNS.NovelNetConnector
{
    public static class NetworkConnection
    {
        public static String GetServerPath()
        {
            return ConfigurationManager.AppSettings["ServerPath"];
        }
    }
}
