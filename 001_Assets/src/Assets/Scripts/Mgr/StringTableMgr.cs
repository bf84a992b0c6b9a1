/*
 * Loads display text from an XML document whose root holds String elements with Key and Value
 * children, and serves lookups by enum or by string key. Init puts keys that parse as
 * LocalStringIndex into a fixed array and all other keys into a dictionary, while LoadStringTable
 * adds entries to the dictionary only. GetString(string) tries the array first and then the
 * dictionary, and the level and numeral helpers build display text on top of it.
 */
using System.Collections.Generic;
using System;
using System.Security;
using System.Xml;
using UnityEngine;
using AssemblyCSharp;

namespace AssemblyCSharp
{   
    public class StringTable : DataTableBase
    {
        private static StringTable _singleton;

        /// <summary>
        /// Fetches the table from DataTableMgr on first access and caches it; if that lookup yields
        /// null, the next access asks again.
        /// </summary>
        public static StringTable instance
        {
            get
            {
                if (_singleton == null)
                {
                   _singleton = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
                }
                return _singleton;
            }
        }

        /// <summary>
        /// Sized to LocalStringIndex.MAX by Init; slots with no matching String element stay null.
        /// </summary>
        private string[] m_stringArray;
        private Dictionary<string, string> m_SourceStringTable = new Dictionary<string, string>();
        public Dictionary<string, string> SourceStringTable
        {
            get { return m_SourceStringTable; }
        }

        public StringTable()
        {
        }

        public override void Init(string content)
        {
            XmlDocument kXmlDoc = new XmlDocument();
            kXmlDoc.LoadXml(content);
            XmlElement kRootElement = kXmlDoc.DocumentElement;

            // Reallocated on every Init, so earlier enum-keyed entries are dropped while the
            // dictionary keeps its contents.
            m_stringArray = new string[(int)LocalStringIndex.MAX];

            for (int i = 0, iMax = kRootElement.ChildNodes.Count; i < iMax; ++i)
            {
                XmlNode kNode = kRootElement.ChildNodes[i];

                // Comment nodes and elements with other names among the root's children are
                // skipped.
                if (!kNode.Name.Equals("String"))
                {
                    continue;
                }

                try
                {
                    // Enum.Parse also accepts numeric strings, so a key like "3" lands in slot 3;
                    // any failure here, including an index outside the array, sends the node to
                    // the catch branch.
                    LocalStringIndex eID = (LocalStringIndex)Enum.Parse(typeof(LocalStringIndex), kNode["Key"].InnerText);
                    string szStr = kNode["Value"].InnerText;
                    m_stringArray[(int)eID] = szStr.Replace("\\n", "\n");
                }
               
                catch
                {
                    string szStr = kNode["Value"].InnerText;
                    // Dictionary.Add throws on a repeated key, and because this runs inside the
                    // catch, that exception leaves Init.
                    m_SourceStringTable.Add(kNode["Key"].InnerText, szStr.Replace("\\n", "\n"));
                }
            }
        }

        public void LoadStringTable(string content)
        {
            XmlDocument kXmlDoc = new XmlDocument();
            kXmlDoc.LoadXml(content);
            XmlElement kRootElement = kXmlDoc.DocumentElement;

            for (int i = 0, iMax = kRootElement.ChildNodes.Count; i < iMax; ++i)
            {
                XmlNode kNode = kRootElement.ChildNodes[i];

                if (!kNode.Name.Equals("String"))
                {
                    continue;
                }

                string szStr = kNode["Value"].InnerText;
                // Unlike Init, the literal backslash-n pair is removed rather than turned into a
                // newline, and every key goes to the dictionary, though GetString(string) only
                // reaches an entry when its key does not parse as LocalStringIndex.
                m_SourceStringTable.Add(kNode["Key"].InnerText , szStr.Replace("\\n", string.Empty));
            }
        }

        public string GetString(string key)
        {
            string str;
            // Exceptions from parsing or from the array lookup are swallowed so the dictionary is
            // tried next; a key that parses but whose slot was never filled returns null from the
            // array instead of falling through.
            try
            {
                LocalStringIndex eID = (LocalStringIndex)Enum.Parse(typeof(LocalStringIndex), key);
                return GetString(eID);
            }
            catch 
            { 
            }

            if (m_SourceStringTable.TryGetValue(key, out str))
            {
              return str;
            }

            // A miss in both stores logs the key and returns an empty string, not null.
            Debug.Log("文字表中找不到" + key);
            return string.Empty ;
        }

        public string GetString(LocalStringIndex index)
        {
            // Both bounds are exclusive, so Min and MAX themselves give an empty string.
            if (index > LocalStringIndex.Min && index < LocalStringIndex.MAX)
            {
                return m_stringArray[(int)index];
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Splits levels into tiers of ten, each named by a table key, and appends the level within
        /// the tier plus "级": level 23 falls in 21–30, gives 23 − 20 = 3 and yields the
        /// WROUGHT_IRON text followed by "3级". Tier tops are inclusive, so 10 gives WHITE_TIN with
        /// "10级"; below 0 or above 80 returns null.
        /// </summary>
        public string GetItemStrLvl(int level)
        {
            string strLvl = null;

            if (0 <= level && level <= 10)
            {
                strLvl = GetString("WHITE_TIN");
                strLvl += level.ToString() + "级";
            }

            if (10 < level && level <= 20)
            {
                int showLevel = level - 10;
                strLvl = GetString("BRONZE");
                strLvl += showLevel.ToString() + "级";
            }

            if (20 < level && level <= 30)
            {
                int showLevel = level - 20;
                strLvl = GetString("WROUGHT_IRON");
                strLvl += showLevel.ToString() + "级";
            }

            if (30 < level && level <= 40)
            {
                int showLevel = level - 30;
                strLvl = GetString("STAINLESS_STEEL");
                strLvl += showLevel.ToString() + "级";
            }

            if (40 < level && level <= 50)
            {
                int showLevel = level - 40;
                strLvl = GetString("STERLING_SILVER");
                strLvl += showLevel.ToString() + "级";
            }

            if (50 < level && level <= 60)
            {
                int showLevel = level - 50;
                strLvl = GetString("GOLD");
                strLvl += showLevel.ToString() + "级";
            }

            if (60 < level && level <= 70)
            {
                int showLevel = level - 60;
                strLvl = GetString("KING_KONG");
                strLvl += showLevel.ToString() + "级";
            }

            if (70 < level && level <= 80)
            {
                int showLevel = level - 70;
                strLvl = GetString("METEORITE_CRYSTAL");
                strLvl += showLevel.ToString() + "级";
            }

            return strLvl;
        }

        /// <summary>
        /// Maps 1 through 10 to Chinese numeral characters; 0 and anything above 10 return null.
        /// </summary>
        public string ChangeToBigNumber(uint num)
        {
            string numString = null;
            switch (num)
            {
                case 1:
                    numString = "一";
                    break;
                case 2:
                    numString = "二";
                    break;
                case 3:
                    numString = "三";
                    break;
                case 4:
                    numString = "四";
                    break;
                case 5:
                    numString = "五";
                    break;
                case 6:
                    numString = "六";
                    break;
                case 7:
                    numString = "七";
                    break;
                case 8:
                    numString = "八";
                    break;
                case 9:
                    numString = "九";
                    break;
                case 10:
                    numString = "十";
                    break;
            }
            return numString;
        }
    }
}
