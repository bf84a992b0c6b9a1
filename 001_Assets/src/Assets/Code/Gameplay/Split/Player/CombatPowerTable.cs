/*
 * Parses the combat-power configuration from XML text. A CombatPower root holds groups, and each
 * group carries a coefficient and SystemData entries that map a CombatPowerType name to whether
 * its changes show a popup. CombatPowerSystemMgr reads the coefficient once and queries the switch
 * for each change type.
 */
namespace AssemblyCSharp
{
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using UnityEngine;

    public class CombatPowerTable : DataTableBase
    {
        public uint m_uCombatPowerCoefficient;
        public Dictionary<CombatPowerType, bool> m_kCombatPower = new Dictionary<CombatPowerType, bool>();

        public override void Init(string sFileName)
        {
            base.Init(sFileName);
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            // LoadXml parses sFileName itself as XML content; the resolver is cleared so external
            // references are not fetched.
            document.LoadXml(sFileName);
            XmlElement documentElement = document.DocumentElement;
            if (documentElement.Name != "CombatPower")
            {
                throw new Exception("根元素配置错误");
            }
            for (int i = 0; i < documentElement.ChildNodes.Count; i++)
            {
                XmlElement kGroupElement = documentElement.ChildNodes[i] as XmlElement;
                if ((kGroupElement != null) && (kGroupElement.NodeType == XmlNodeType.Element))
                {
                    string sCoefficient = kGroupElement.GetAttribute("CombatPowerCoefficient");
                    // Each group overwrites the coefficient, so the last group wins. A missing or
                    // non-numeric value makes uint.Parse throw.
                    this.m_uCombatPowerCoefficient = uint.Parse(sCoefficient);
                    for (int j = 0; j < kGroupElement.ChildNodes.Count; j++)
                    {
                        XmlElement kDataElement = kGroupElement.ChildNodes[j] as XmlElement;
                        if ((kDataElement != null) && (kDataElement.NodeType == XmlNodeType.Element))
                        {
                            if (kDataElement.Name == "SystemData")
                            {
                                string sSystemName = kDataElement.GetAttribute("SystemName");
                                // Enum.Parse throws on unknown names, bool.Parse on anything but
                                // true or false, and Add on a duplicate type. Elements not named
                                // SystemData are skipped.
                                CombatPowerType key = (CombatPowerType) Enum.Parse(typeof(CombatPowerType), sSystemName);
                                string sShowCombatPower = kDataElement.GetAttribute("bIsShowCombatPower");
                                bool bIsShow = bool.Parse(sShowCombatPower);
                                this.m_kCombatPower.Add(key, bIsShow);
                            }
                        }
                    }
                }
            }
        }

        public bool GetCombatPowerSwitch(CombatPowerType eCombatPowerType)
        {
            // A type absent from the file logs an error and returns false, so no popup appears.
            using (Dictionary<CombatPowerType, bool>.Enumerator enumerator = this.m_kCombatPower.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    if (enumerator.Current.Key == eCombatPowerType)
                    {
                        return enumerator.Current.Value;
                    }
                }
            }
            Debug.LogError("战斗力不显示啦");
            return false;
        }

        public uint GetCombatPowerCoefficient()
        {
            return this.m_uCombatPowerCoefficient;
        }
    }
}
