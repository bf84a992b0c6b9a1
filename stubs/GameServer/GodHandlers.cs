// The game server's plain stand-in: the god (YuanShen): breed, save the breed, inject anima, practice, success rate.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using vallerel;

namespace GameServerStandIn
{
    /// <summary>
    /// The god's values are the role's attributes godrank, godanima, godsuccessrate, godstrength, godpeerless,
    /// godintellect and godquality; the rules come from the client's GodTable.zwres (GodRankTable per rank, AddAnimaTable
    /// per crystal, GodConfig's BreedConsume per breed type). Changes reach the client as S2C_SyncPlayerInfo.
    /// </summary>
    internal partial class ChannelServer
    {
        private const string GOD_TABLE = "DataTable/GameLogic/Global/GodTable.zwres";
        private const uint BREED_MONEY = 1;                 // BreedConsume Type: 1 money, 2 silver (gold first), else an item id
        private const uint BREED_SILVER = 2;
        private static readonly string[] GOD_ATTRIBUTES = { "godpeerless", "godstrength", "godintellect" };   // S2C_BreedGod_Respond's order

        private Dictionary<Role, int[]> m_kBreedResults = new Dictionary<Role, int[]>();   // the breed shown, not yet saved
        private uint m_uGodRolls;                           // each breed or practice takes the next roll

        /// <summary>Pays the breed type's consumes and rolls a change of each attribute, kept until it is saved.</summary>
        private void C2S_BreedGod_Request(Session s, C2S_BreedGod_Request msg)
        {
            Role kRole = s.m_kRole;
            XmlElement kRank = kRole == null ? null : GodRank(Value(kRole, "godrank"));
            XmlNodeList aConsumes = GodTable().DocumentElement.SelectNodes("GodConfig/BreedConsume[@BreedType='" + msg.uBreedType + "']/Consume");
            if (kRank == null || aConsumes.Count == 0)
            {
                Console.Error.WriteLine("GameServer game: no breed of type " + msg.uBreedType);
                return;
            }
            foreach (XmlNode kNode in aConsumes)
            {
                uint uType = UInt((XmlElement)kNode, "Type");
                uint uCount = UInt((XmlElement)kNode, "Count");
                BagItem kItem = kRole.m_aBag.Find(kHas => kHas.m_uItemId == uType && kHas.m_uPage == PAGE_BAG);
                if ((uType == BREED_MONEY && kRole.m_uMoney < uCount) || (uType == BREED_SILVER && RoleGold(kRole) + kRole.m_uSilver < uCount)
                    || (uType != BREED_MONEY && uType != BREED_SILVER && (kItem == null || kItem.m_uCount < uCount)))
                {
                    Console.Error.WriteLine("GameServer game: breed " + msg.uBreedType + " refused: not enough of " + uType);
                    return;
                }
            }
            List<KeyValuePair<string, object>> aChanged = new List<KeyValuePair<string, object>>();
            List<KeyValuePair<byte, BagItem>> aItems = new List<KeyValuePair<byte, BagItem>>();
            foreach (XmlNode kNode in aConsumes)
            {
                uint uType = UInt((XmlElement)kNode, "Type");
                uint uCount = UInt((XmlElement)kNode, "Count");
                if (uType == BREED_MONEY)
                {
                    kRole.m_uMoney -= uCount;
                    aChanged.Add(new KeyValuePair<string, object>("money", kRole.m_uMoney));
                }
                else if (uType == BREED_SILVER)
                {
                    PayGold(kRole, uCount);
                    aChanged.Add(new KeyValuePair<string, object>("silver", kRole.m_uSilver));
                    aChanged.Add(new KeyValuePair<string, object>("gold", RoleGold(kRole)));
                }
                else
                {
                    BagItem kItem = kRole.m_aBag.Find(kHas => kHas.m_uItemId == uType && kHas.m_uPage == PAGE_BAG);
                    for (uint i = 0; i < uCount; i++)
                    {
                        aItems.Add(TakeOne(kRole, kItem));
                    }
                }
            }
            // each attribute moves by -basic .. basic * (type + 1), kept within 0 .. the rank's upper value
            uint uBasic = UInt(kRank, "BreedBasicValue");
            uint uUpper = UInt(kRank, "UpperSingleAttribute");
            int[] aDelta = new int[GOD_ATTRIBUTES.Length];
            for (int k = 0; k < aDelta.Length; k++)
            {
                int nSpan = (int)(uBasic * (msg.uBreedType + 2) + 1);
                int nValue = (int)GodValue(kRole, GOD_ATTRIBUTES[k]);
                aDelta[k] = (int)((m_uGodRolls + (uint)k * 3) % (uint)nSpan) - (int)uBasic;
                aDelta[k] = Math.Max(-nValue, Math.Min((int)uUpper - nValue, aDelta[k]));
            }
            m_uGodRolls++;
            m_kBreedResults[kRole] = aDelta;
            SendSync(s, aChanged, aItems);
            S2C_BreedGod_Respond kRespond = new S2C_BreedGod_Respond();
            kRespond.DeltaPeerless = aDelta[0];
            kRespond.DeltaStrength = aDelta[1];
            kRespond.DeltaIntellect = aDelta[2];
            s.Send(kRespond);
        }

        /// <summary>The last breed's changes join the god's attributes; the quality is their sum against the rank's upper sum.</summary>
        private void C2S_SaveBreedResult_Request(Session s, C2S_SaveBreedResult_Request msg)
        {
            Role kRole = s.m_kRole;
            int[] aDelta;
            if (kRole == null || !m_kBreedResults.TryGetValue(kRole, out aDelta))
            {
                Console.Error.WriteLine("GameServer game: no breed to save");
                return;
            }
            m_kBreedResults.Remove(kRole);
            List<KeyValuePair<string, object>> aChanged = new List<KeyValuePair<string, object>>();
            for (int k = 0; k < aDelta.Length; k++)
            {
                aChanged.Add(SetValue(kRole, GOD_ATTRIBUTES[k], GodValue(kRole, GOD_ATTRIBUTES[k]) + aDelta[k]));
            }
            aChanged.Add(SetValue(kRole, "godquality", GodQuality(kRole)));
            SendSync(s, aChanged, new List<KeyValuePair<byte, BagItem>>());
        }

        /// <summary>One crystal of the bag gives its anima, up to what the rank needs.</summary>
        private void C2S_InjectAnima_Request(Session s, C2S_InjectAnima_Request msg)
        {
            Role kRole = s.m_kRole;
            XmlElement kRank = kRole == null ? null : GodRank(Value(kRole, "godrank"));
            XmlElement kCrystal = (XmlElement)GodTable().DocumentElement.SelectSingleNode("AddAnimaTable/Consume[@ItemID='" + msg.uItemID + "']");
            BagItem kItem = kRole == null ? null : kRole.m_aBag.Find(kHas => kHas.m_uItemId == msg.uItemID && kHas.m_uPage == PAGE_BAG);
            uint uAnima = kRole == null ? 0 : Value(kRole, "godanima");
            if (kRank == null || kCrystal == null || kItem == null || Value(kRole, "godrank") >= GodMaxRank() || uAnima >= UInt(kRank, "NeedAnima"))
            {
                Console.Error.WriteLine("GameServer game: anima of " + msg.uItemID + " not injected");
                return;
            }
            List<KeyValuePair<string, object>> aChanged = new List<KeyValuePair<string, object>>();
            aChanged.Add(SetValue(kRole, "godanima", Math.Min(UInt(kRank, "NeedAnima"), uAnima + UInt(kCrystal, "AddAnima"))));
            List<KeyValuePair<byte, BagItem>> aItems = new List<KeyValuePair<byte, BagItem>>();
            aItems.Add(TakeOne(kRole, kItem));
            SendSync(s, aChanged, aItems);
        }

        /// <summary>With the anima the rank needs, a roll against the success rate: the next rank, or the rank's anima loss.</summary>
        private void C2S_PracticeGod_Request(Session s, C2S_PracticeGod_Request msg)
        {
            Role kRole = s.m_kRole;
            uint uRank = kRole == null ? 0 : Value(kRole, "godrank");
            XmlElement kRank = kRole == null ? null : GodRank(uRank);
            uint uAnima = kRole == null ? 0 : Value(kRole, "godanima");
            if (kRank == null || uRank >= GodMaxRank() || uAnima < UInt(kRank, "NeedAnima"))
            {
                Console.Error.WriteLine("GameServer game: practice refused");
                return;
            }
            float fRate = GodSuccessRate(kRole);
            bool bSuccess = (m_uGodRolls * 37 % 100) / 100f < fRate;
            m_uGodRolls++;
            List<KeyValuePair<string, object>> aChanged = new List<KeyValuePair<string, object>>();
            if (bSuccess)
            {
                aChanged.Add(SetValue(kRole, "godrank", uRank + 1));
                aChanged.Add(SetValue(kRole, "godanima", uAnima - UInt(kRank, "NeedAnima")));
                aChanged.Add(SetValue(kRole, "godsuccessrate", Single(GodRank(uRank + 1), "SuccessRate")));
                aChanged.Add(SetValue(kRole, "godquality", GodQuality(kRole)));
            }
            else
            {
                aChanged.Add(SetValue(kRole, "godanima", uAnima - Math.Min(uAnima, UInt(kRank, "FailLoseAnima"))));
            }
            SendSync(s, aChanged, new List<KeyValuePair<byte, BagItem>>());
            S2C_PracticeGod_Respond kRespond = new S2C_PracticeGod_Respond();
            kRespond.bSuccess = bSuccess;
            s.Send(kRespond);
        }

        /// <summary>The rank's silver (gold first) makes the next practice certain.</summary>
        private void C2S_PromoteSuccessRate_Request(Session s, C2S_PromoteSuccessRate_Request msg)
        {
            Role kRole = s.m_kRole;
            XmlElement kRank = kRole == null ? null : GodRank(Value(kRole, "godrank"));
            uint uCost = kRank == null ? 0 : UInt(kRank, "PromoteSuccessRateConsume");
            if (kRank == null || Value(kRole, "godrank") >= GodMaxRank() || GodSuccessRate(kRole) >= 1f || RoleGold(kRole) + kRole.m_uSilver < uCost)
            {
                Console.Error.WriteLine("GameServer game: success rate not promoted");
                return;
            }
            PayGold(kRole, uCost);
            List<KeyValuePair<string, object>> aChanged = new List<KeyValuePair<string, object>>();
            aChanged.Add(new KeyValuePair<string, object>("silver", kRole.m_uSilver));
            aChanged.Add(new KeyValuePair<string, object>("gold", RoleGold(kRole)));
            aChanged.Add(SetValue(kRole, "godsuccessrate", 1f));
            SendSync(s, aChanged, new List<KeyValuePair<byte, BagItem>>());
        }

        /// <summary>The role's success rate: its own once set, else its rank's.</summary>
        private float GodSuccessRate(Role kRole)
        {
            object kValue;
            return kRole.m_kValues.TryGetValue("godsuccessrate", out kValue) ? Convert.ToSingle(kValue, CultureInfo.InvariantCulture)
                : Single(GodRank(Value(kRole, "godrank")), "SuccessRate");
        }

        /// <summary>The sum of the three attributes, in hundredths of the rank's upper sum.</summary>
        private uint GodQuality(Role kRole)
        {
            uint uUpper = UInt(GodRank(Value(kRole, "godrank")), "UpperSingleAttribute") * 3;
            float fSum = GodValue(kRole, GOD_ATTRIBUTES[0]) + GodValue(kRole, GOD_ATTRIBUTES[1]) + GodValue(kRole, GOD_ATTRIBUTES[2]);
            return uUpper == 0 ? 0 : Math.Min(100u, (uint)(fSum * 100 / uUpper));
        }

        private static float GodValue(Role kRole, string sName)
        {
            object kValue;
            return kRole.m_kValues.TryGetValue(sName, out kValue) ? Convert.ToSingle(kValue, CultureInfo.InvariantCulture) : 0f;
        }

        private XmlDocument GodTable()
        {
            return m_kServer.m_kData.Load(GOD_TABLE);
        }

        private XmlElement GodRank(uint uRank)
        {
            return GodTable().DocumentElement.SelectSingleNode("GodRankTable/God[@Rank='" + uRank + "']") as XmlElement;
        }

        private uint GodMaxRank()
        {
            XmlNode kMax = GodTable().DocumentElement.SelectSingleNode("GodConfig/MaxRank");
            return kMax == null ? 0 : uint.Parse(kMax.InnerText.Trim(), CultureInfo.InvariantCulture);
        }

        private static float Single(XmlElement kElement, string sAttribute)
        {
            return kElement == null ? 0f : float.Parse(kElement.GetAttribute(sAttribute), CultureInfo.InvariantCulture);
        }
    }
}
