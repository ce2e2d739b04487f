// Stand-in for the station's log library: hands each line on to log4net, which the host configures.
using log4net;
using log4net.Core;
using System;

namespace NovelLogManagement
{
    public enum Log4NetLevel
    {
        DEBUG,
        INFO,
        WARN,
        ERROR,
        FATAL
    }

    public static class NovelLog
    {
        private static readonly Level[] s_Levels = { Level.Debug, Level.Info, Level.Warn, Level.Error, Level.Fatal };

        public static void WriteLog(Log4NetLevel level, String strApp, String strModule, String strFormat, params object[] args)
        {
            LogManager.GetLogger(typeof(NovelLog).Assembly, strApp + "." + strModule).Logger
                      .Log(typeof(NovelLog), s_Levels[(int)level], String.Format(strFormat, args), null);
        }
    }
}
