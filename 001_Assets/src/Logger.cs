/*
 * Routes log messages through a level mask and an optional filter tag, then formats them with a
 * timestamp, the level and stack text. Each message goes to an optional debug-console delegate and
 * to a shared LogWriter, which appends it to a rolling text file on a thread-pool thread. Unity's
 * own log output comes in through the callback that LoggerBehaviour registers; it is mapped onto
 * these levels, and exceptions are also sent to the server with device details. The static
 * constructor sets the default mask and creates the single writer that every static method uses,
 * and the writer opens its file only on the first write.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.Reflection;
using UnityEngine;
using LogType = UnityEngine.LogType;
using Debug = UnityEngine.Debug;
using System.IO;
using AssemblyCSharp;
using vallerel;

namespace ZalvaRia
{
    public class Logger
    {
        /// <summary>
        /// Bit mask of enabled levels, built with | and tested with &amp;; each public wrapper
        /// checks its own bit before calling Log.
        /// </summary>
        static LogLevel m_eCurLogLevels;

        /// <summary>
        /// When not empty, Log drops every message whose sFilter differs; it starts empty, which
        /// lets all messages through.
        /// </summary>
        static string m_sFilterStr;
        static LogWriter m_klogWriter;

        public delegate void DgeLogToDebugConsole(LogLevel eLogLevel, string sMsg);
        /// <summary>
        /// Optional sink set by SetDgeDebugConsole; Log calls it with the formatted text before any
        /// file write, whether or not bIsWriteFile is set.
        /// </summary>
        static DgeLogToDebugConsole m_dgeLogToDebugConsole = null;
        /// <summary>
        /// Runs once before Logger is first used: it enables DEBUG, WARNING, EXCEPT and CRITICAL,
        /// leaving the INFO and ERROR bits off, then creates the shared writer.
        /// </summary>
        static Logger()
        {
            m_eCurLogLevels = LogLevel.DEBUG | LogLevel.WARNING | LogLevel.EXCEPT | LogLevel.CRITICAL;
            m_sFilterStr = string.Empty;
            m_klogWriter = null;

            Init();
        }

        public static void Destroy()
        {
            m_klogWriter.Destroy();
        }

        /// <summary>
        /// Replaces the whole mask rather than adding bits; for example, passing LogLevel.INFO
        /// alone silences LogDebug, LogWarning, LogExcept and LogCritical.
        /// </summary>
        public static void SetCurLogLevels(LogLevel eLogLevels)
        {
            m_eCurLogLevels = eLogLevels;
        }
        
        public static void SetDgeDebugConsole(DgeLogToDebugConsole dgeLogTo)
        {
            m_dgeLogToDebugConsole = dgeLogTo;
        }

        public static void UploadLogFile()
        {
            m_klogWriter.UploadLogFile();
        }

        public static void LogDebug(string sMsg, bool bIsShowStack = true, bool bIsWriteFile = true, string sFilter = "")
        {
            // 该此输出日志类型不受实时设置
            if ((m_eCurLogLevels & LogLevel.DEBUG) != LogLevel.DEBUG)
                return;

            Log(LogLevel.DEBUG, sMsg, bIsShowStack, bIsWriteFile, sFilter);
        }

        public static void LogInfo(string sMsg, bool bIsShowStack = true, bool bIsWriteFile = true, string sFilter = "")
        {
            // 该此输出日志类型不受实时设置
            if ((m_eCurLogLevels & LogLevel.INFO) != LogLevel.INFO)
                return;

            Log(LogLevel.INFO, sMsg, bIsShowStack, bIsWriteFile, sFilter);
        }

        public static void LogWarning(string sMsg, bool bIsShowStack = true, bool bIsWriteFile = true, string sFilter = "")
        {
            // 该此输出日志类型不受实时设置
            if ((m_eCurLogLevels & LogLevel.WARNING) != LogLevel.WARNING)
                return;

            Log(LogLevel.WARNING, sMsg, bIsShowStack, bIsWriteFile, sFilter);
        }

        /// <summary>
        /// Unlike the other wrappers, this does not consult the mask, so its errors are written
        /// even though the default mask lacks ERROR.
        /// </summary>
        public static void LogError(string sMsg, bool bIsShowStack = true, bool bIsWriteFile = true, string sFilter = "")
        {
            Log(LogLevel.ERROR, sMsg, bIsShowStack, bIsWriteFile, sFilter);
        }

        public static void LogCritical(string sMsg, bool bIsShowStack = true, bool bIsWriteFile = true, string sFilter = "")
        {
            // 该此输出日志类型不受实时设置
            if ((m_eCurLogLevels & LogLevel.CRITICAL) != LogLevel.CRITICAL)
                return;

            Log(LogLevel.CRITICAL, sMsg, bIsShowStack, bIsWriteFile, sFilter);
        }

        public static void LogExcept(Exception ex, string sMsg = "", bool bIsShowStack = false, bool bIsWriteFile = true, string sFilter = "")
        {
            // 该此输出日志类型不受实时设置
            if ((m_eCurLogLevels & LogLevel.EXCEPT) != LogLevel.EXCEPT)
                return;

            // Keeps the outer exception's message, but the loop then moves ex to the innermost
            // exception, so only that innermost stack trace is appended; Log gets false for the
            // stack flag because the trace is already in the text.
            string sFullMsg = sMsg + "\n" + new string(' ', 36) + "[ExceptionInfo:]  " + ex.Message + ";  ";
            for (; ex.InnerException != null; ex = ex.InnerException) { }
            sFullMsg += ex.StackTrace;
            Log(LogLevel.EXCEPT, sFullMsg, false, bIsWriteFile, sFilter);
        }

        // 处理 Unity 反馈的日志
        public static void ProcessUnityLogReport(string sMsg, string sStackTrace, LogType eUnityLogType)
        {
            LogLevel bLevel = LogLevel.DEBUG;
            switch (eUnityLogType)
            {
                case LogType.Assert:
                    bLevel = LogLevel.DEBUG;
                    break;
                case LogType.Error:
                    bLevel = LogLevel.ERROR;
                    break;
                case LogType.Exception:
                    bLevel = LogLevel.EXCEPT;
                    break;
                case LogType.Log:
                    bLevel = LogLevel.DEBUG;
                    break;
                case LogType.Warning:
                    bLevel = LogLevel.WARNING;
                    break;
                default:
                    break;
            }

            // 仅处理过的日志类型 && 该此输出日志类型不受实时设置
            if ((bLevel & m_eCurLogLevels) != bLevel)
                return;
            // Reached only when the mapped level's bit is enabled, so with the default mask Unity
            // Error reports, mapped to ERROR, are dropped before this point.
            string sFullMsg = "[UnityLogSys] : " + sMsg;
            sFullMsg = sFullMsg + "\n" + new string(' ', 36) + sStackTrace;
            // Passes bWriteToUnityEditor as false so the writer does not echo the text through
            // Debug.Log, which would fire this same callback again for the message.
            Log(bLevel, sFullMsg, false, true, string.Empty, false);
            // Only EXCEPT (and a level value of 0) is reported to the server; the LogInfo type
            // builds the payload, and an empty string skips sending.
            if (bLevel == LogLevel.EXCEPT || bLevel == 0)
            {
                LogInfo info = new LogInfo(sMsg, sStackTrace, bLevel);
                string str = info.LogToString();
                if (!string.IsNullOrEmpty(str))
                    SendToServer(str, bLevel);
            }
        }

        /// <summary>
        /// Packs the text, the level as a uint and a device summary (model, GPU, CPU, OS, memory
        /// size) into a C2S_LogError and sends it through the shared network manager.
        /// </summary>
        private static void SendToServer(string strLogInfo, LogLevel type)
        {
            C2S_LogError stError = new C2S_LogError();
            stError.strLog = strLogInfo;
            stError.uType = (uint)type;
            stError.strSystemInfo = string.Format("device:{0};graphics:{1};processor:{2};system:{3};memmory:{4}", SystemInfo.deviceModel, SystemInfo.graphicsDeviceName,
                SystemInfo.processorType, SystemInfo.operatingSystem, SystemInfo.systemMemorySize);
            NetWorkMgr.NetWork.SendNetMessage(stError);
        }
        // 日志输出算法都涉及到可读性高消耗资源和可读性低节省资源的折中问题，
        // 例如：-- 资源上倾向于利用哈希表做lable查找，但调用栈lable就不可读了
        //       -- 算法简洁性上倾向于利用堆栈结构输出报表，但一装箱就消耗性能了..
        private static void Log(LogLevel eLogLevel, string sMsg, bool bIsShowStack, bool bIsWriteFile, string sFilter, bool bWriteToUnityEditor = true)
        {
            // 过滤
            if (m_sFilterStr != string.Empty && sFilter != m_sFilterStr)
                return;

            // DEBUG, WARNING and INFO get one method name as stack text, ERROR, EXCEPT and
            // CRITICAL get the full trace, and any other level gets an empty string.
            string sStackInfo = string.Empty;
            if (bIsShowStack)
            {
                switch (eLogLevel)
                {
                    case LogLevel.DEBUG:
                    case LogLevel.WARNING:
                    case LogLevel.INFO:
                        sStackInfo = GetCallStackInfo();
                        break;
                    case LogLevel.ERROR:
                    case LogLevel.EXCEPT:
                    case LogLevel.CRITICAL:
                        sStackInfo = GetStacksInfo();
                        break;
                    default:
                        break;
                }
            }

            // Result shape: "[time]  [LEVEL]  message", plus a newline, 36 spaces and the stack
            // text when bIsShowStack is set; the time uses the current culture's DateTime format.
            string sFullMsg = "[" + System.DateTime.Now.ToString() + "]  ";
            sFullMsg += "[" + eLogLevel.ToString() + "]  ";
            sFullMsg += sMsg;
            sFullMsg += bIsShowStack ? "\n" + (new string(' ', 36) + sStackInfo) : string.Empty;
            if (m_dgeLogToDebugConsole != null)
                m_dgeLogToDebugConsole.Invoke(eLogLevel, sFullMsg);
            // The file write is queued asynchronously, so this returns before the text reaches
            // disk.
            if (bIsWriteFile)
                m_klogWriter.WriteLogFile(sFullMsg, eLogLevel, bWriteToUnityEditor);
        }

        /// <summary>
        /// Lists the whole current stack, one frame per line, including Logger's own frames at the
        /// top.
        /// </summary>
        private static string GetStacksInfo()
        {
            StringBuilder sFullMsg = new StringBuilder();
            StackFrame[] arrCallStackInfo = new StackTrace().GetFrames();
            for (int i = 0; i < arrCallStackInfo.Length; i++)
                sFullMsg.AppendLine(arrCallStackInfo[i].ToString());
            return sFullMsg.ToString();
        }

        private static string GetCallStackInfo()
        {
            // Frame 0 is this method and frame 1 is Log, so index 2 is whichever method called
            // Log; only its type name and method name are kept.
            StackFrame kHitStackInfo = new StackTrace().GetFrame(2);
            MethodBase kMethodInfo = kHitStackInfo.GetMethod();
            string sFullMsg = string.Format("{0}.{1}(): ", kMethodInfo.ReflectedType.Name, kMethodInfo.Name);
            return sFullMsg;
        }

        /// <summary>
        /// Called only from the static constructor; the writer binds its write delegate here.
        /// </summary>
        private static void Init()
        {
            m_klogWriter = new LogWriter();
            m_klogWriter.Init();
        }
    }

    /// <summary>
    /// Appends formatted log lines to a file under persistentDataPath/log/, creating the file on
    /// the first write and starting a new one once the size limit is passed.
    /// </summary>
    public class LogWriter
    {
        FileInfo m_kFileInfo;
        FileStream m_kFileStream;
        StreamWriter m_kStreamWriter;
        /// <summary>
        /// Points at ToWriteFile once Init has run; WriteLogFile depends on Init having been called
        /// first.
        /// </summary>
        Action<string, LogLevel, bool> m_actLogWriter;
        public LogWriter()
        {
        }

        /// <summary>
        /// Static, so all LogWriter instances share one lock; it makes ToWriteFile calls from pool
        /// threads and Destroy run one at a time.
        /// </summary>
        private static readonly object m_kLocker = new object();
               
        readonly string m_sLogFileDirectory = Application.persistentDataPath + "/log/";
        
        string m_sCurLogFilePath = string.Empty;
        /// <summary>
        /// Format string whose {0} receives the adjusted timestamp in GenerateLogFilePath.
        /// </summary>
        readonly string m_sCurLogFileName = "log_{0}.txt";

        public void Init()
        {
            m_actLogWriter = this.ToWriteFile;
        }

        /// <summary>
        /// Closes the writer and stream under the lock, so no write is in progress while they
        /// close.
        /// </summary>
        public void Destroy()
        {
            lock (m_kLocker)
            {
                ReleaseFile();
            }

        }

        public void UploadLogFile()
        {

        }

        #region 同步写日志 / 异步写日志
        public void WriteLogFile(string sMsg, LogLevel eLogLevel, bool bWriteToUnityEditor)
        {
            // BeginInvoke runs ToWriteFile on a thread-pool thread; the lock keeps writes one at a
            // time, but queued messages may reach the file in a different order than they were
            // logged.
            m_actLogWriter.BeginInvoke(sMsg, eLogLevel, bWriteToUnityEditor, null, null);
        }
        #endregion

        /// <summary>
        /// Closing the StreamWriter also closes its FileStream, so the second Close has nothing
        /// left to do.
        /// </summary>
        void ReleaseFile()
        {
            if (m_kStreamWriter != null)
            {
                m_kStreamWriter.Close();
                m_kStreamWriter.Dispose();
            }
            if (m_kFileStream != null)
            {
                m_kFileStream.Close();
                m_kFileStream.Dispose();
            }
        }

        /// <summary>
        /// 生成一唯一日志文件路径
        /// </summary>
        void GenerateLogFilePath()
        {
            // 避免CreateFile抛出异常（当目标文件夹不存在的情况下）
            if (!Directory.Exists(m_sLogFileDirectory))
                Directory.CreateDirectory(m_sLogFileDirectory);

            // 文件名时间戳的分隔符不能是冒号，替换为下划线
            string m_sNowTime = System.DateTime.Now.ToString();
            // Swaps date separators, colons and spaces so the timestamp is valid in a file name;
            // two files created within the same second get the same path.
            m_sNowTime = m_sNowTime.Replace('/', '_').Replace(':', '_').Replace(' ', '-');
            string sFileName = m_sCurLogFileName;
            sFileName = string.Format(sFileName, m_sNowTime);
            m_sCurLogFilePath = m_sLogFileDirectory + sFileName;
        }

        void CreateLogFile()
        {
            //先释放之前的writer，有未写入的，终止写入，直接释放。
            ReleaseFile();

            // 文件路径生成 
            GenerateLogFilePath();

            // FileShare.ReadWrite lets other processes open the file while it is being written.
            m_kFileStream = new FileStream(m_sCurLogFilePath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite);
            m_kStreamWriter = new StreamWriter(m_kFileStream);

            // Kept so ToWriteFile can check the file size; a null value means no file has been
            // opened yet.
            m_kFileInfo = new FileInfo(m_sCurLogFilePath);
        }

        /// <summary>
        /// log系统中输出文件的函数。
        /// </summary>
        /// <param name="sMsg">将要写入文件的字符串</param>
        void ToWriteFile(string sMsg, LogLevel eLogLevel, bool bWriteToUnityEditor)
        {
            lock (m_kLocker)
            {
                try
                {
                    // unity编辑器输出
                    if (bWriteToUnityEditor)
                    {
                        // Maps each level to the Unity console call of matching severity; this
                        // runs inside the try, so console failures are caught too.
                        switch (eLogLevel)
                        {
                            case LogLevel.DEBUG:
                            case LogLevel.INFO:
                                Debug.Log(sMsg);
                                break;
                            case LogLevel.WARNING:
                                Debug.LogWarning(sMsg);
                                break;
                            case LogLevel.ERROR:
                            case LogLevel.EXCEPT:
                            case LogLevel.CRITICAL:
                                Debug.LogError(sMsg);
                                break;
                            default:
                                break;
                        }
                    }

                    if (m_kFileInfo == null)
                        CreateLogFile();

                    // Refresh is needed because FileInfo caches Length; past 500 * 1024 * 1024 =
                    // 524,288,000 bytes, a new timestamped file replaces the current one.
                    m_kFileInfo.Refresh();
                    if (m_kFileInfo.Length > 500 * 1024 * 1024)
                        CreateLogFile();

                    m_kStreamWriter.WriteLine(sMsg);
                    // Flushing after each line keeps the file current if the app stops, at the
                    // cost of one disk write per message.
                    m_kStreamWriter.Flush();
                }
                catch (Exception ex)
                {
                    // Failures are only reported to the Unity console and the message is lost; the
                    // lock is still released when the block exits.
                    Debug.LogError(ex.Message);
                }
            }
        }
    }

    /// <summary>
    /// Attach to a scene object so Unity's log output flows into Logger while the object lives.
    /// </summary>
    public class LoggerBehaviour : MonoBehaviour
    {
        void Start()
        {
            Application.RegisterLogCallback(Logger.ProcessUnityLogReport);
        }

        void OnDestroy()
        {
            // Passing null removes the callback, so Unity stops calling Logger once this object is
            // gone.
            Application.RegisterLogCallback(null);
        }
    }

}
