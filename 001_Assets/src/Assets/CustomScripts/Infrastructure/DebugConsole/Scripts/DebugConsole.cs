/*
 * The static log helpers pass straight to UnityEngine.Debug. A scene instance pumps WatchVarMng
 * each frame and draws the registered watch variables as label lines in a fixed window.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
    /// <summary>
    /// 调试控制台：日志转到 UnityEngine.Debug，保存监视变量表和调试开关；挂在场景的 Debug Console 上时更新并画出监视变量表
    /// </summary>
    public class DebugConsole : MonoBehaviour
    {
        private static DebugConsole s_kInstance;

        /// <summary>
        /// 打印主角的移动目标
        /// </summary>
        public bool m_bLogMoveTo;

        /// <summary>
        /// 显示碰撞体
        /// </summary>
        public bool bDebugCollid;

        /// <summary>
        /// Maps a name to its watch variable; GetValue is read on every GUI pass.
        /// </summary>
        private Dictionary<string, WatchVar> m_kWatchVarTable = new Dictionary<string, WatchVar>();

        public static DebugConsole Instance
        {
            get
            {
                if (s_kInstance == null)
                {
                    s_kInstance = new DebugConsole();
                }
                return s_kInstance;
            }
        }

        void Awake()
        {
            // Awake overwrites the static field, so the last awakened scene object becomes
            // Instance.
            s_kInstance = this;
        }

        void Update()
        {
            WatchVarMng.Instance.Update(Time.deltaTime);
        }

        void OnGUI()
        {
            // The window size follows the screen: a third of its width and half its height, e.g.
            // 640 by 540 on a 1920 by 1080 screen.
            GUI.Window(-1111, new Rect(0, 0, Screen.width / 3, Screen.height / 2), DrawWatchVarTable, "Debug Console");
        }

        void DrawWatchVarTable(int nWindowID)
        {
            foreach (KeyValuePair<string, WatchVar> kPair in m_kWatchVarTable)
            {
                GUILayout.Label(kPair.Key + " : " + kPair.Value.GetValue());
            }
        }

        public void AddWatchVarToTable(string sName, WatchVar kWatchVar)
        {
            // Indexer assignment replaces an existing watch of the same name instead of throwing.
            m_kWatchVarTable[sName] = kWatchVar;
        }

        public static void Log(object kMessage)
        {
            Debug.Log(kMessage);
        }

        public static void LogWarning(object kMessage)
        {
            Debug.LogWarning(kMessage);
        }

        public static void LogError(object kMessage)
        {
            Debug.LogError(kMessage);
        }
    }
}
