/*
 * Gathers one player's item and attribute gains between Update calls and shows them as pickup
 * toasts. Event handlers attached by OnPlayerDataInitialized add gains to a shared pending list,
 * merging entries with the same display name. Update drains that list whenever it is non-empty,
 * but shows it only when notices are on, the world is a town that is not generating its scene, and
 * no one-shot suppression is pending. Release detaches the same handlers. The constructor runs
 * Init, which loads the format string that Update applies to each entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
    public class GainNoticeHelper
    {
        //获得物品的样式结构
        public class GainItemData
        {
            /// <summary>
            /// Display name including its color tags. Entries are merged when this string matches
            /// exactly.
            /// </summary>
            public string Name;         //物品的名称
            /// <summary>
            /// Running total for this name since the last Update.
            /// </summary>
            public uint Count;          //物品的数量
        };

        /// <summary>
        /// Pending gains since the last Update. Every Update that finds this list non-empty clears
        /// it, whether or not the toasts were shown.
        /// </summary>
        private List<GainItemData> m_CurGainList;   //保存已经当前获得的物品列表
        /// <summary>
        /// Composite format string that takes the name as {0} and the count as {1}.
        /// </summary>
        private string m_strNoticeFormat;

        //获得物品的角色
        private Player m_player;

        //控制是否播放飘出字体的开关
        private bool m_bNotice;
        /// <summary>
        /// One-shot suppression. While notices are on, the next non-empty batch is dropped;
        /// otherwise the flag expires once the wait time passes 3.0.
        /// </summary>
        private bool m_bNextNoNotice;

        /// <summary>
        /// Sum of DeltaTime values since NextNoNotice was last set to true. It grows only while the
        /// flag is on.
        /// </summary>
        public float m_fNextNoNoticeWaitTime = 0f;

        //属性构造函数
        public GainNoticeHelper( Player player )
        {
            // Starts with notices on and no suppression. Event handlers are not attached here,
            // only in OnPlayerDataInitialized.
            m_player = player;
            m_CurGainList = new List<GainItemData>();
            m_bNotice = true;
            m_bNextNoNotice = false;
            Init();
        }

        //控制飘字开关的属性访问器
        public bool Notice
        {
            // With this off, Update discards batches instead of keeping them for later.
            get { return m_bNotice; }
            set { m_bNotice = value; }
        }

        //控制下次飘字开关的属性访问器
        public bool NextNoNotice
        {
            get { return m_bNextNoNotice; }
            set 
            { 
                m_bNextNoNotice = value;
                // Setting the flag to true restarts the timeout. Setting it to false leaves the
                // timer as it is.
                if (m_bNextNoNotice)
                {
                    m_fNextNoNoticeWaitTime = 0f;
                }
            }
        }

        //初始化
        public void Init()
        {
            // Also drops any pending gains, so calling Init again loses anything not yet shown.
            m_CurGainList.Clear();

            StringTable stringTable = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
            m_strNoticeFormat = stringTable.GetString("GAIN_NOTICE_FORMAT");
        }

        //更新函数
        public void Update()
        {
            if (m_CurGainList.Count > 0)
            {
                // The while loop serves as a breakable block. Every path ends in break, so the
                // body runs at most once per Update.
                while (true == Notice)
                { 
                    //开启下次飘字开关
                    if( true == NextNoNotice )
                    {
                        // The first non-empty batch met while notices are on uses up the
                        // suppression and is thrown away.
                        NextNoNotice = false;
                        break;
                    }

                    //不在战斗中
                    if (GameClient.Instance.p_kWorld == null)
                    {
                        // With no world, a non-town world, or a world still generating its scene,
                        // display is skipped. The batch is still cleared below, so those gains are
                        // never shown.
                        break;
                    }

                    if (GameClient.Instance.p_eWorldType != WorldType.TOWN)
                    {
                        break;
                    }

                    if (GameClient.Instance.p_kWorld.p_eGameStateType == AssemblyCSharp.GameStateType.GENERATING_SCENE)
                    {
                        break;
                    }

                    //处理显示这些物品

                    string strTotal = string.Empty;
                    // Each entry becomes its own toast. strTotal is overwritten for each entry,
                    // not added to.
                    for (int i = 0; i < m_CurGainList.Count; ++i)
                    {
                        //物品名称的格式化显示
                        strTotal = string.Format(m_strNoticeFormat, m_CurGainList[i].Name, m_CurGainList[i].Count);
                        UIMgr.instance.ShowGetItemToast(strTotal);
                    }
                    break;
                }

                //清除记录
                m_CurGainList.Clear();
            }

            // Timeout: with a DeltaTime of 0.5 per call, the sum reaches 3.0 on the sixth call
            // (not past 3.0) and 3.5 on the seventh, so the flag clears on the seventh call.
            if( NextNoNotice )
            { 
                m_fNextNoNoticeWaitTime += BtDateTime.DeltaTime;
                if (m_fNextNoNoticeWaitTime > 3.0f)
                {
                    NextNoNotice = false;
                }
            }
        }

        //处理玩家数据释放的问题
        public void Release()
        {
            // Detaches the three handlers added by OnPlayerDataInitialized. Nothing is detached
            // when Data is null.
            if (m_player.Data != null)
            {
                m_player.Data.KitBagSys.OnObtainItem -= OnObtainItem;
                m_player.Data.KitBagSys.OnUpdateItem -= OnUpdateItem;
                m_player.Data.OnAttributeChanged -= OnPlayerAttributeChanged;
            }
        }

        /// <summary>
        /// Must be called after Data exists. Each call attaches the handlers again, so a second
        /// call without Release would count every gain twice.
        /// </summary>
        public void OnPlayerDataInitialized()
        {
            m_player.Data.KitBagSys.OnObtainItem +=OnObtainItem;
            m_player.Data.KitBagSys.OnUpdateItem += OnUpdateItem;
            m_player.Data.OnAttributeChanged += OnPlayerAttributeChanged;
        }


        //处理获得物品
        public void OnObtainItem( Item item )
        {
            //坐骑不需要飘字
            int itemType = item.GetAttribute("itemtype").AttributeValue.AsInt();
            // Mount and equip items are skipped here, while OnUpdateItem skips only mounts.
            if (itemType == (int)ItemType.MOUNT)
            {
                return;
            }

            //不需要飘文字剑灵
            if (itemType == (int)ItemType.EQUIP)
            {
                return;
            }

            string strName = item.GetAttribute("name").AttributeValue.AsString();
            uint uiCount = item.GetAttribute("itemcurcount").AttributeValue.AsUInt();

            //这个物品的颜色
            ItemColor quality = ItemColor.WHITE;

            //掉下来的是铭刚的话，那么颜色取铭钢系统的颜色
            int _nItemType = item.GetAttribute("itemtype").AttributeValue.AsInt();
            // MINGGANG items take their color from mgquality. Other items use itemcolor when that
            // attribute exists and stay WHITE when it does not.
            if (_nItemType == (int)ItemType.MINGGANG)
            {
                quality = (ItemColor)item.GetAttribute("mgquality").AttributeValue.AsInt();
            }
            else
            {
                //只有普通物品有统一的字符串
                DynamicAttribute itemColorAttribute = item.GetAttribute("itemcolor");
                if (itemColorAttribute != null)
                {
                    quality = (ItemColor)itemColorAttribute.AttributeValue.AsInt();
                }
            }

            string strColor = QualityColorValue.GetQualityColorValue(quality);
            // The name is wrapped in bracketed color tags, and this wrapped string is the merge
            // key, so one item in two qualities gets two rows.
            strName = string.Format("[{0}]{1}[-]", strColor, strName);		

            // Merging example: obtaining 2 and then 3 of the same item before an Update leaves one
            // entry with Count 5.
            for (int i = 0; i < m_CurGainList.Count; ++i)
            {
                if (strName == m_CurGainList[i].Name)
                {
                    m_CurGainList[i].Count += uiCount;
                    return;
                }
            }

            //否则此记录未加过
            GainItemData cGainItemData = new GainItemData();
			
            cGainItemData.Count = uiCount;
            cGainItemData.Name = strName;
            m_CurGainList.Add(cGainItemData);
        }

        //处理飘物品
        public void OnUpdateItem( Item item, Item oldItem )
        {
            //坐骑不需要飘字
            int itemType = item.GetAttribute("itemtype").AttributeValue.AsInt();
            if (itemType == (int)ItemType.MOUNT)
            {
                return;
            }

            //当前的物品的瓶数
            int curCount = (int)item.GetAttribute("itemcurcount").AttributeValue.AsUInt();
            // Only growth of a stack counts: the new itemcurcount minus the old one. A drop or no
            // change returns early, and going from 4 to 7 adds 3.
            int preCount = (int)oldItem.GetAttribute("itemcurcount").AttributeValue.AsUInt();

            //计算增加了多少
            curCount = curCount - preCount;

            //如果没有增加，不处理
            if (curCount <= 0)
            {
                return;
            }

            //处理渐增物品
            ItemColor quality = ItemColor.WHITE;

            //掉下来的是铭刚的话，那么颜色取铭钢系统的颜色
            int _itemType = item.GetAttribute("itemtype").AttributeValue.AsInt();
            if (_itemType == (int)ItemType.MINGGANG)
            {
                quality = (ItemColor)item.GetAttribute("mgquality").AttributeValue.AsInt();
            }
            else
            {
                //只有普通物品有统一的字符串
                DynamicAttribute itemColorAttribute = item.GetAttribute("itemcolor");
                if (itemColorAttribute != null)
                {
                    quality = (ItemColor)itemColorAttribute.AttributeValue.AsInt();
                }
            }

            string strColor = QualityColorValue.GetQualityColorValue(quality);
            string strName = item.GetAttribute("name").AttributeValue.AsString();
            strName = string.Format("[{0}]{1}[-]", strColor, strName);		
			
            // The positive difference is merged under the same colored-name key as in
            // OnObtainItem, so a new item and a grown stack of it between two Updates share one
            // row.
            uint strCount = (uint)curCount;
            for (int i = 0; i < m_CurGainList.Count; ++i)
            {
                if (strName == m_CurGainList[i].Name)
                {
                    m_CurGainList[i].Count += strCount;
                    return;
                }
            }

            //否则此记录未加过
            GainItemData cGainItemData = new GainItemData();
            cGainItemData.Count = strCount;
            cGainItemData.Name = strName;
            m_CurGainList.Add(cGainItemData);
            
        }

        //处理单一属性的变化
        public void OnPlayerAttributeChanged( DynamicAttribute attribute, Variable preVariable )
        {
            // Only these seven attributes produce notices. Changes to any other attribute are
            // ignored.
            if (attribute.GetAttributeName() == "gold" ||
                attribute.GetAttributeName() == "silver" ||
                attribute.GetAttributeName() == "money" ||
                attribute.GetAttributeName() == "skillpoint" ||
                attribute.GetAttributeName() == "tire" || 
                attribute.GetAttributeName() == "exp" || 
                attribute.GetAttributeName() == "curmp")
            {
                // Both values are read as unsigned and cast to int before subtracting. The check
                // that follows skips differences below 2, so a gain of exactly 1 is not shown.
                // Gold going from 100 to 250 adds 150.
                int curCount = (int)attribute.AttributeValue.AsUInt();
                int preCount = (int)preVariable.AsUInt();

                //计算增加了多少
                curCount = curCount - preCount;

                //如果没有增加，不处理
                if (curCount <= 1)
                {
                    return;
                }

                // The GetPropertyHelp text, with no color tags, serves as both the label and the
                // merge key, so attribute rows never merge with item rows.
                string strName = attribute.GetPropertyHelp();
                uint uiCount = (uint)curCount;
                for (int i = 0; i < m_CurGainList.Count; ++i)
                {
                    if (strName == m_CurGainList[i].Name)
                    {
                        m_CurGainList[i].Count += uiCount;
                        return;
                    }
                }

                //否则此记录未加过
                GainItemData cGainItemData = new GainItemData();
                cGainItemData.Count = uiCount;
                cGainItemData.Name = strName;
                m_CurGainList.Add(cGainItemData);
            }
        }
    }
}
