/*
 * Loads the system-open-level XML into a dictionary keyed by name and exposes one property per
 * system name. Access through instance is lazy: the first read fetches the table from DataTableMgr
 * and caches it. Init walks only the root's direct children, keeps elements named System, and
 * stores a SystemOpenInfo built from OpenLevel and ID under the Name attribute. Each property
 * calls GetOpenInfo with a fixed name. A name absent from the XML gets a zero-level, zero-ID entry
 * that is added to the dictionary and returned again on later reads.
 */
using System.Collections.Generic;
using System.Xml;

namespace AssemblyCSharp
{
    /// <summary>
    /// 系统开启等级表：&lt;System ID="系统ID" Name="系统名（即下面的属性名）" OpenLevel="开启等级" /&gt;
    /// </summary>
    public class SystemOpenLevelTable : DataTableBase
    {
        private static SystemOpenLevelTable _singleton;

        public static SystemOpenLevelTable instance
        {
            get
            {
                if (_singleton == null)
                {
                    // Cached only once it is non-null; if DataTableMgr returns null, each later
                    // read asks again.
                    _singleton = Singleton<DataTableMgr>.Instance.GetDataTable<SystemOpenLevelTable>(DataTableName.SYSTEM_OPEN_TABLE);
                }
                return _singleton;
            }
        }

        private Dictionary<string, SystemOpenInfo> m_kOpenInfoDict = new Dictionary<string, SystemOpenInfo>();

        public override void Init(string content)
        {
            base.Init(content);
            XmlDocument xmlDoc = new XmlDocument();
            // With no XmlResolver, external resources such as DTDs referenced by the content are
            // not fetched while parsing.
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(content);
            XmlElement root = xmlDoc.DocumentElement;
            for (int i = 0, count = root.ChildNodes.Count; i < count; i++)
            {
                // Comments, text and other non-element children cast to null and are skipped, as
                // are elements with any other name.
                XmlElement element = root.ChildNodes[i] as XmlElement;
                if (element == null || element.Name != "System")
                {
                    continue;
                }
                // uint.Parse throws on a missing or non-numeric value, which aborts the rest of
                // Init.
                uint uLevel = uint.Parse(element.GetAttribute("OpenLevel"));
                uint uID = uint.Parse(element.GetAttribute("ID"));
                // Indexer assignment means a repeated Name keeps the last row instead of throwing.
                m_kOpenInfoDict[element.GetAttribute("Name")] = new SystemOpenInfo(uLevel, uID);
            }
        }

        /// <summary>
        /// 系统的开启信息；表中没有的系统不限等级
        /// </summary>
        private SystemOpenInfo GetOpenInfo(string sName)
        {
            SystemOpenInfo kInfo = null;
            if (!m_kOpenInfoDict.TryGetValue(sName, out kInfo))
            {
                // The default entry is stored too, so later reads return the same object, and each
                // distinct unknown name asked for adds one entry.
                kInfo = new SystemOpenInfo(0, 0);
                m_kOpenInfoDict.Add(sName, kInfo);
            }
            return kInfo;
        }

        /// <summary>
        /// Each property's string is the lookup key and must equal the XML Name attribute exactly,
        /// case included, under the default string comparison; a misspelt key silently yields the
        /// unrestricted default.
        /// </summary>
        public SystemOpenInfo ActivityOpenInfo { get { return GetOpenInfo("ActivityOpenInfo"); } }
        public SystemOpenInfo BangPaiOpenInfo { get { return GetOpenInfo("BangPaiOpenInfo"); } }
        public SystemOpenInfo BaoShiOpenInfo { get { return GetOpenInfo("BaoShiOpenInfo"); } }
        public SystemOpenInfo BiaoXingTianXia { get { return GetOpenInfo("BiaoXingTianXia"); } }
        public SystemOpenInfo FengMoOpenInfo { get { return GetOpenInfo("FengMoOpenInfo"); } }
        public SystemOpenInfo GuChenNiXiOpenInfo { get { return GetOpenInfo("GuChenNiXiOpenInfo"); } }
        public SystemOpenInfo HaoYouOpenInfo { get { return GetOpenInfo("HaoYouOpenInfo"); } }
        public SystemOpenInfo HuaMoOpenInfo { get { return GetOpenInfo("HuaMoOpenInfo"); } }
        public SystemOpenInfo JiNengOpenInfo { get { return GetOpenInfo("JiNengOpenInfo"); } }
        public SystemOpenInfo JiuTianLunJian { get { return GetOpenInfo("JiuTianLunJian"); } }
        public SystemOpenInfo MeiRiRenWuOpenInfo { get { return GetOpenInfo("MeiRiRenWuOpenInfo"); } }
        public SystemOpenInfo MiJing { get { return GetOpenInfo("MiJing"); } }
        public SystemOpenInfo PaiHangBangOpenInfo { get { return GetOpenInfo("PaiHangBangOpenInfo"); } }
        public SystemOpenInfo QiangHuaOpenInfo { get { return GetOpenInfo("QiangHuaOpenInfo"); } }
        public SystemOpenInfo RenWuOpenInfo { get { return GetOpenInfo("RenWuOpenInfo"); } }
        public SystemOpenInfo SaoDang { get { return GetOpenInfo("SaoDang"); } }
        public SystemOpenInfo Shop_BaoShiOpenInfo { get { return GetOpenInfo("Shop_BaoShiOpenInfo"); } }
        public SystemOpenInfo Shop_YuanLingOpenInfo { get { return GetOpenInfo("Shop_YuanLingOpenInfo"); } }
        public SystemOpenInfo SleepyDuduOpenInfo { get { return GetOpenInfo("SleepyDuduOpenInfo"); } }
        public SystemOpenInfo TianShiMiJing { get { return GetOpenInfo("TianShiMiJing"); } }
        public SystemOpenInfo XiLianOpenInfo { get { return GetOpenInfo("XiLianOpenInfo"); } }
        public SystemOpenInfo XianShuOpenInfo { get { return GetOpenInfo("XianShuOpenInfo"); } }
        public SystemOpenInfo XinFaOpenInfo { get { return GetOpenInfo("XinFaOpenInfo"); } }
        public SystemOpenInfo YuanLingOpenInfo { get { return GetOpenInfo("YuanLingOpenInfo"); } }
        public SystemOpenInfo YuanShenOpenInfo { get { return GetOpenInfo("YuanShenOpenInfo"); } }
        public SystemOpenInfo YuanSuTa { get { return GetOpenInfo("YuanSuTa"); } }
    }
}
