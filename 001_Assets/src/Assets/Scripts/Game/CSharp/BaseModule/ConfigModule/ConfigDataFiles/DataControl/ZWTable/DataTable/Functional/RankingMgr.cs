/*
 * Caches ranking lists per ranking type and serves them from memory before asking the server.
 * SaveAndAddRankingMassage adds one RankingMsgData entry for each new ranking ID, and an existing
 * entry for that ID is kept as it is. SendRefreshRankingRequestMsg forwards a cached entry to the
 * open UIPaiHangBang panel, or sends a C2S_Refresh_RankingList_Request when the ID is not cached.
 * Update adds up frame time, and every 1800 seconds it compares the day with the one recorded at
 * the previous check. When the day has changed, Destroy drops the whole cache so the next request
 * goes to the server again.
 */
using System;
using System.Collections.Generic;

namespace AssemblyCSharp
{
//排行榜回顶部或设置排行榜消息数据管理类

public class RankingMsgData
{
    //行榜服务器下发时候返回的错误码,  0－为成功
    public uint m_uRetCode;

    //具体排行榜的ID，目前包含挑战、军团、天梯三种排行榜， 见RankingType结构说明定义
    public vallerel.RankingType m_uRankingID;

    //当前帧有效的记录数
    public uint m_uNumber;

    //排行榜信息缓存链表
    public List<vallerel.RankingRole> m_kRankingRoles;

    //排行榜消息传递参数辅助类
    public RankingMsgData(uint uRetCode, vallerel.RankingType uRankingID, uint uNumber, List<vallerel.RankingRole> kRankingRoles)
    {
        // The list is stored by reference, so a RankingMsgData built from a cached entry and sent
        // to the panel shares that same list object with the cache.
        m_uRetCode = uRetCode;
        m_uRankingID = uRankingID;
        m_uNumber = uNumber;
        m_kRankingRoles = kRankingRoles;
    }
}

//排行榜管理类
public class RankingMgr
{
    //是否对当前排行榜的具体数据各进行了更新
    private bool m_bIsRefreshMsg;

    //是否已经保存了当前排行榜的具体数据信息
    private bool m_bIsSaveMsg;

    //返回顶部提示的一段隔时间
    private float m_fHalfHour = 0;

    //排行榜信息缓存数组
    private List<RankingMsgData> m_kRankingMsgList;

    //服务器过点时候本地时间的记录
    private DateTime m_dRecordLastSystemTime = new DateTime(1970, 1, 1, 0, 0, 0);

    //构造函数拉
    public RankingMgr() { }

    //根据当前的排行榜类型发送请求
    public void SendRefreshRankingRequestMsg(uint uRankingID)
    {
        //如果排行榜信息缓存链表里面不为空
        if (m_kRankingMsgList != null)
        {
            //遍历排行榜的信息缓存链表对象
            for (int i = 0; i < m_kRankingMsgList.Count; i++)
            {
                //如果缓存链表列表中有该排行榜信息
                uint uRankingType = (uint)m_kRankingMsgList[i].m_uRankingID;
                // The enum is cast to uint to compare with the requested ID. With IDs 1 and 3
                // cached, a request for 3 misses index 0 and matches index 1, so the flag ends
                // true and no request is sent. A request for 2 misses both, so the flag ends false
                // and the server is asked. On a hit with the ranking panel closed, nothing is sent
                // anywhere.
                if (uRankingType == uRankingID)
                {
                    //将排行榜的错误码缓存信息赋给局部变量
                    uint uRetCode=m_kRankingMsgList[i].m_uRetCode;

                    //将排行榜的类型赋给局部变量
                    vallerel.RankingType uType=m_kRankingMsgList[i].m_uRankingID;

                    //将排行榜有效数量信息赋给局部变量
                    uint uNum=m_kRankingMsgList[i].m_uNumber;

                    //将排行榜信息存储链表赋给局部变量
                    List<vallerel.RankingRole> kRankingRole=m_kRankingMsgList[i].m_kRankingRoles;

                    //是否排行榜界面存在
                    if (UIMgr.instance.IsOpen<UIPaiHangBang>())
                    {
                        //存储排行榜返回数据
                        RankingMsgData msg = new RankingMsgData(uRetCode, uType, uNum, kRankingRole);

                        //发消息
				        UIMgr.instance.SendMessage<UIPaiHangBang, RankingMsgData>("ShowRankingMessage", msg);
                    }

                    //当前排行榜具体数据信息已经刷新拉
                    m_bIsRefreshMsg = true;

                    //循环跳出退出
                    break;
                } 

                //当前排行榜的具体数根没有进行刷新
                m_bIsRefreshMsg = false;
            }
        }

        //如果缓存链表为空 或者 当前的排行类型的具体数据没有刷新
        if (m_kRankingMsgList == null || m_bIsRefreshMsg == false)
        {
            //创建请求排行榜数据类
            vallerel.C2S_Refresh_RankingList_Request h = new vallerel.C2S_Refresh_RankingList_Request();
            
            //排行榜ID
            h.uRankingID = (vallerel.RankingType)uRankingID;

            //当前排行榜的请求ID
            h.uRequesterID = 1;

            //发送请求
            NetWorkMgr.NetWork.SendNetMessage<vallerel.C2S_Refresh_RankingList_Request>(h);
        } 
    }

    //存储或添加排行榜的信息
    public void SaveAndAddRankingMassage(uint uRetCode, vallerel.RankingType uRankingID, uint uNumber, List<vallerel.RankingRole> rankingRoles)
    {
        //如果当前的排行榜存储的信息缓存链表为空
        if (m_kRankingMsgList == null)
        {
            //new 一个
            m_kRankingMsgList = new List<RankingMsgData>();
        }

        //遍历排行榜信息缓存数组
        for (int i = 0; i < m_kRankingMsgList.Count; i++)
        {
            //如果缓存信息存储类中含有当前的排行的数据
            if (m_kRankingMsgList[i].m_uRankingID == uRankingID)
            {
                //当前的排行榜信息已经缓存
                m_bIsSaveMsg = true;

                //退出当前循环
                break;
            }

            //当前的排行榜信息没有缓存
            m_bIsSaveMsg = false;
        }

        //如果排行榜缓存链表为空 或者 排行榜类型信息没有存储
        if (m_kRankingMsgList == null || m_bIsSaveMsg == false)
        {
            //new 一个排行榜缓存数据
            RankingMsgData msg = new RankingMsgData(uRetCode, uRankingID, uNumber, rankingRoles);

            //往缓存链表里面添加
            m_kRankingMsgList.Add(msg);
        }
    }

    //update 为了实现每半小时会返回顶部就写的
    public void Update(float fDeltaTime) 
    {
        //半小时
        m_fHalfHour += fDeltaTime;

        //如果当前的时间大于半小时
        if (m_fHalfHour >= 1800)
        {
            //半小时间隔时间到了  重置
            m_fHalfHour = 0;

            //创建当前的本地时间
            DateTime dRealLocalTime = BtDateTime.GetNowDateTime();

            //刷新时候重置  不是第一次进游戏 并且不是过点的前一时刻
            if (m_dRecordLastSystemTime != new DateTime(1970, 1, 1, 0, 0, 0) && m_dRecordLastSystemTime.Day != dRealLocalTime.Day)
            {
                //返回顶部
                Destroy();
            }

            //记录当前的服务器时间
            m_dRecordLastSystemTime = dRealLocalTime;
        } 
    }

    //排行榜销毁  新的一天返回顶部  排行榜每日更新下数据  在UIRanking:ShowUI()的时候请求
    public void Destroy() 
    {
        //当前排行榜的类型需要刷新
        m_bIsRefreshMsg = false;

        //当前排行榜的类型已经保存
        m_bIsSaveMsg = false;

        //返回顶部
        if (m_kRankingMsgList != null)
        {
            //返回顶部销毁链表中的数据
            m_kRankingMsgList.Clear();

            //销毁链表数组
            m_kRankingMsgList = null;
        }
    }
}
}
