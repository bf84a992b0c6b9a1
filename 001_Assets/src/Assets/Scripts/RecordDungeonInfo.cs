/*
 * Keeps one shared record of dungeon-related client state: drawing items, kill counts by monster
 * id, the player's level before and on entering a dungeon, and an item guid. It also sends a
 * first-click button request and parses the button ids recorded in the player's buttoneffectrecord
 * attribute.
 */
using System;
using System.Collections.Generic;

namespace AssemblyCSharp
{
    class RecordDungeonInfo
    {
        private static RecordDungeonInfo _singleton = null;
        public static RecordDungeonInfo instance
        {
            get
            {
                // Created on first access; every later call returns the same object.
                if (_singleton == null)
                {
                    _singleton = new RecordDungeonInfo();
                }

                return _singleton;
            }
        }

        List<Item> m_DrawingList = new List<Item>();
        Dictionary<uint, uint> m_CurrentDungeonKillMonsterIDs = new Dictionary<uint, uint>();

        uint m_playerbeforeLevel = 0;   
        uint m_EnterDungeonLevel =0;


        public ulong m_lItemGuid;

        /// <summary>
        /// Zeroing the before level makes the level-up check after loading skip; the enter level,
        /// kill dictionary and item guid keep their values.
        /// </summary>
        public void ResetInfo()
        {
            m_DrawingList.Clear();
            m_playerbeforeLevel = 0;   
        }

        public Dictionary<uint, uint> CurrentDungeonKillMonsterIds { get { return m_CurrentDungeonKillMonsterIDs; } set { m_CurrentDungeonKillMonsterIDs = value; } }
        public List<Item> DrawingList { get {return m_DrawingList;} set {m_DrawingList = value;}}
        public uint PlayerBeforeLvl { get { return m_playerbeforeLevel; }  set { m_playerbeforeLevel = value; } }
        public uint EnterDungeonLvl { get { return m_EnterDungeonLevel; }  set { m_EnterDungeonLevel = value; } }

        public void SendRecordSysInfoRequest(uint systemID) //发送记录系统信息请求
        {
            vallerel.C2S_FirstClickButton_Request req = new vallerel.C2S_FirstClickButton_Request();
            req.uButtonId = systemID;
            NetWorkMgr.NetWork.SendNetMessage(req);
        }

        public List<uint> GetSysOpenInfo()
        {
            List<uint> res = new List<uint>();

            // With no attribute the result is an empty list, not null.
            if (GameClient.Instance.SelfPlayer.Data.GetAttribute("buttoneffectrecord") == null)
            {
                return res;
            }
            string strSysOpenInfo = GameClient.Instance.SelfPlayer.Data.GetAttribute("buttoneffectrecord").AttributeValue.AsString();
            // For example "3,,7" yields 3 and 7, since empty entries are dropped; a non-numeric
            // entry makes uint.Parse throw.
            string[] strArray = strSysOpenInfo.Split(new char[] {','}, StringSplitOptions.RemoveEmptyEntries);
            foreach (string id in strArray)
            {
                uint resID = uint.Parse(id);
                res.Add(resID);
            }
            return res;
        }
    }
}
