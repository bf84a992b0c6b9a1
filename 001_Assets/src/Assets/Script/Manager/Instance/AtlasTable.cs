/*
 * Maps UI atlas names from an XML file to AtlasType values and resolves a name to an atlas through
 * FontAndAtlasMgr. Init requires an AtlasTable root whose element children are all atlas entries,
 * each carrying a numeric atlastype and a uiname. GetUIAtlasFromName is the lookup that uses this
 * map.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace AssemblyCSharp
{
public class AtlasTable : DataTableBase
{
    public sealed class AtlasTabeleDefine
    {
        public const string ROOT = "AtlasTable";

        public const string ELEMENT     = "atlas";

        public const string UINAME      = "uiname";

        public const string ATLASTYPE   = "atlastype";
    }

    //配置文件中所有的图集类型
    Dictionary<string, AtlasType> m_AtlasItemDict = new Dictionary<string, AtlasType>();
    
    /// <summary>
    ///  构造函数
    /// </summary>
    public AtlasTable()
    {
    }

    /// <summary>
    /// 解析资源文件
    /// </summary>
    /// <param name="content"></param>
    public override void Init(string content)
    {
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.LoadXml(content);

        XmlNode root = xmlDoc.SelectSingleNode(AtlasTabeleDefine.ROOT);
        if (root.Name != AtlasTabeleDefine.ROOT)
        {
            throw new Exception("图集表根元素配置错误");
        }

        
        XmlNodeList nodeList = root.ChildNodes;
        for (int i = 0; i < nodeList.Count; i++)
        {
            XmlNode node = nodeList[i];
            if(node == null)
            {
                continue;
            }
            //过滤掉非元素对象（注释、回车、换行等）
            if (node.NodeType != XmlNodeType.Element)
            {
                continue;
            }
            // Unlike the tables that skip unknown children, any element other than atlas aborts
            // the whole load with an exception.
            if (node.Name != AtlasTabeleDefine.ELEMENT)
            {
                throw new Exception("图集节点元素配置错误");
            }
            if (node.Attributes[AtlasTabeleDefine.ATLASTYPE] == null)
            {
                throw new Exception("图集配置错误");
            }

            // The number is cast to AtlasType without checking that it names a defined member.
            AtlasType atlasType = (AtlasType)(uint.Parse(node.Attributes[AtlasTabeleDefine.ATLASTYPE].Value));
            string uiName = node.Attributes[AtlasTabeleDefine.UINAME].Value;

            // The map is created with the table and never cleared, so a repeated uiname, including
            // one seen in an earlier Init call, makes Add throw.
            m_AtlasItemDict.Add(uiName, atlasType);
        }
    }
    /// <summary>
    /// 根据图集名称获取图集对象
    /// </summary>
    /// <param name="atlasName"></param>
    /// <returns></returns>
    public UIAtlas GetUIAtlasFromName(string atlasName)
    {
        AtlasType atlasType = AtlasType.NullAtlas;
        m_AtlasItemDict.TryGetValue(atlasName, out atlasType);
        return Singleton<FontAndAtlasMgr>.Instance.GetUIAtlasFromType(atlasType);
    }
}
}
