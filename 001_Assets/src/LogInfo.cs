/*
 * Each entry records a message, stack trace, level and the local creation time, and formats them
 * on request. A static set shared by every instance stores message-plus-trace keys. LogToString
 * therefore returns the formatted text only the first time a given pair is formatted in the
 * process. Later calls for the same pair, from any instance, get an empty string.
 */
using System;
using System.Collections.Generic;

namespace ZalvaRia
{
    /// <summary>
    /// 要上报服务器的一条错误日志；同一条错误（内容与堆栈相同）每次运行只上报一次
    /// </summary>
    public class LogInfo
    {
        private static HashSet<string> s_kReportedLogs = new HashSet<string>();

        private string m_sMsg;
        private string m_sStackTrace;
        private LogLevel m_eLevel;
        private DateTime m_kTime;

        public LogInfo(string sMsg, string sStackTrace, LogLevel eLevel)
        {
            m_sMsg = sMsg == null ? string.Empty : sMsg;
            m_sStackTrace = sStackTrace == null ? string.Empty : sStackTrace;
            m_eLevel = eLevel;
            m_kTime = DateTime.Now;
        }

        /// <summary>
        /// 上报用的文本；已上报过的错误返回空串
        /// </summary>
        public string LogToString()
        {
            if (!s_kReportedLogs.Add(m_sMsg + "\n" + m_sStackTrace))
            {
                return string.Empty;
            }
            return string.Format("[{0}] [{1}] {2}\n{3}", m_kTime.ToString("yyyy-MM-dd HH:mm:ss"), m_eLevel, m_sMsg, m_sStackTrace);
        }
    }
}
