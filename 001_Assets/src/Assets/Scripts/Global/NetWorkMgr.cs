/*
 * Creates one shared CNetWorkGlobal on first access and forwards its state changes to GameClient
 * when one exists. LateUpdate pumps the connection each frame so received messages are dispatched.
 */
using UnityEngine;
using TorteVia_Mobile_NETLIB;

/// <summary>
/// 游戏服务器的网络连接：全局唯一连接，连接状态通知GameClient，每帧派发收到的消息
/// </summary>
public class NetWorkMgr : MonoBehaviour
{
    private static CNetWorkGlobal m_kNetWork = null;

    public static CNetWorkGlobal NetWork
    {
        get
        {
            if (m_kNetWork == null)
            {
                m_kNetWork = new CNetWorkGlobal(true);
                m_kNetWork.RegisterNetWorkStateLister(new dNetWorkStateCallBack(OnNetWorkState));
            }
            return m_kNetWork;
        }
    }

    private static void OnNetWorkState(EClientNetWorkState eState, string ip, ushort port)
    {
        if (GameClient.Instance != null)
        {
            GameClient.Instance.OnNetWorkState(eState, ip, port);
        }
    }

    void LateUpdate()
    {
        // Nothing is pumped until NetWork has been read at least once.
        if (m_kNetWork != null)
        {
            m_kNetWork.Update();
        }
    }
}
