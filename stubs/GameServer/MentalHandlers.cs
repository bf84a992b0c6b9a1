// The game server's plain stand-in: the role's mental arts (心法: practice and refine a chart's acupoints).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using vallerel;

namespace GameServerStandIn
{
    /// <summary>
    /// The charts are read from the client's MentalTable.zwres. The role's record is the attribute menpracticerecord,
    /// as UIXinFa splits it: per chart "chart:state:points" (state 1 practice, 2 refine, 3 done), the points
    /// "index,layer,rate" joined by '.' (index: the points practiced + 1). Each try costs skill points (PracticeConsume,
    /// RefinementConsume) and succeeds at the table's rate.
    /// </summary>
    internal partial class ChannelServer
    {
        private const string MENTAL_TABLE = "DataTable/GameLogic/Global/MentalTable.zwres";
        private const int MENTAL_LAYERS = 6;                // UIXinFa's layers of refinement
        private static readonly string[] REFINE_RATES = { "RefinementOneSuccessRate", "RefinementTwoSuccessRate",
            "RefinementThreeSuccessRate", "RefinementFourSuccessRate", "RefinementFiveSuccessRate" };
        private readonly Random m_kMentalRoll = new Random();

        /// <summary>The role's record, each chart of the table at its first point if the role has none yet.</summary>
        private List<string[]> MentalRecord(Role kRole, XmlElement kTable)
        {
            object kRecord;
            List<string[]> aCharts = new List<string[]>();
            if (kRole.m_kValues.TryGetValue("menpracticerecord", out kRecord) && ((string)kRecord).Length > 0)
            {
                foreach (string sChart in ((string)kRecord).Split(';'))
                {
                    aCharts.Add(sChart.Split(':'));
                }
                return aCharts;
            }
            foreach (XmlElement kAtlas in kTable.GetElementsByTagName("Atlas"))
            {
                aCharts.Add(new string[] { kAtlas.GetAttribute("Number"), "1", "1,0," + PointRate(kAtlas, 1) });
            }
            return aCharts;
        }

        private static string PointRate(XmlElement kAtlas, int nPoint)
        {
            foreach (XmlElement kPoint in kAtlas.GetElementsByTagName("Acupoint"))
            {
                if (kPoint.GetAttribute("Number") == nPoint.ToString(CultureInfo.InvariantCulture))
                {
                    return kPoint["PracticeSuccessRate"].InnerText;
                }
            }
            return "0";
        }

        private XmlElement MentalAtlas(XmlElement kTable, uint uAtlas)
        {
            foreach (XmlElement kAtlas in kTable.GetElementsByTagName("Atlas"))
            {
                if (kAtlas.GetAttribute("Number") == uAtlas.ToString(CultureInfo.InvariantCulture))
                {
                    return kAtlas;
                }
            }
            return null;
        }

        private void C2S_MentalPractice_Request(Session s, C2S_MentalPractice_Request msg)
        {
            MentalTry(s, msg.uAtlas, 0);
        }

        private void C2S_MentalRefinement_Request(Session s, C2S_MentalRefinement_Request msg)
        {
            MentalTry(s, msg.uAtlas, msg.uAcupoint);
        }

        /// <summary>One try at a chart: practice (uPoint 0) raises every point's index, refinement one point's layer.</summary>
        private void MentalTry(Session s, uint uAtlas, uint uPoint)
        {
            Role kRole = s.m_kRole;
            XmlDocument kDoc = m_kServer.m_kData.Load(MENTAL_TABLE);
            XmlElement kAtlas = kRole == null || kDoc == null ? null : MentalAtlas(kDoc.DocumentElement, uAtlas);
            S2C_MentalPractice_Respond kReply = new S2C_MentalPractice_Respond();
            if (kAtlas == null)
            {
                s.Send(kReply);
                return;
            }
            List<string[]> aCharts = MentalRecord(kRole, kDoc.DocumentElement);
            string[] aChart = aCharts[(int)uAtlas - 1];
            int nCount = int.Parse(kAtlas["AcupointCount"].InnerText, CultureInfo.InvariantCulture);
            uint uCost = uint.Parse(kDoc.DocumentElement[uPoint == 0 ? "PracticeConsume" : "RefinementConsume"].InnerText, CultureInfo.InvariantCulture);
            string sRefusal = kRole.m_uLevel < UInt(kAtlas, "Openlevel") ? "level not enough"
                : aChart[1] != (uPoint == 0 ? "1" : "2") ? "chart not in that state"
                : uPoint > nCount ? "no such acupoint"
                : Value(kRole, "skillpoint") < uCost ? "skill points not enough" : null;
            if (sRefusal != null)
            {
                Console.Error.WriteLine("GameServer game: mental arts " + uAtlas + "/" + uPoint + " refused (" + sRefusal + ")");
                s.Send(kReply);
                return;
            }
            List<KeyValuePair<string, object>> aChanged = new List<KeyValuePair<string, object>>();
            aChanged.Add(SetValue(kRole, "skillpoint", Value(kRole, "skillpoint") - uCost));
            List<string> aPoints = new List<string>(aChart[2].Split('.'));
            while (aPoints.Count < nCount)
            {
                aPoints.Add(aPoints[0]);
            }
            string[] aPoint = aPoints[uPoint == 0 ? 0 : (int)uPoint - 1].Split(',');
            kReply.bResult = m_kMentalRoll.Next(100) < int.Parse(aPoint[2], CultureInfo.InvariantCulture);
            if (kReply.bResult && uPoint == 0)
            {
                int nIndex = int.Parse(aPoint[0], CultureInfo.InvariantCulture) + 1;
                bool bPracticed = nIndex > nCount;
                aChart[1] = bPracticed ? "2" : "1";
                string sRate = bPracticed ? kDoc.DocumentElement[REFINE_RATES[0]].InnerText : PointRate(kAtlas, nIndex);
                aChart[2] = (bPracticed ? 1 : nIndex) + ",0," + sRate;
            }
            else if (kReply.bResult)
            {
                int nLayer = int.Parse(aPoint[1], CultureInfo.InvariantCulture) + 1;
                string sRate = nLayer < REFINE_RATES.Length ? kDoc.DocumentElement[REFINE_RATES[nLayer]].InnerText : "0";
                aPoints[(int)uPoint - 1] = aPoint[0] + "," + nLayer + "," + sRate;
                aChart[2] = string.Join(".", aPoints);
                aChart[1] = aPoints.TrueForAll(sPoint => sPoint.Split(',')[1] == MENTAL_LAYERS.ToString(CultureInfo.InvariantCulture) ) ? "3" : "2";
            }
            else
            {
                // a failed try raises the rate by one, as UIXinFa shows it
                for (int i = 0; i < aPoints.Count; i++)
                {
                    string[] aOne = aPoints[i].Split(',');
                    if (uPoint == 0 || i == uPoint - 1)
                    {
                        aPoints[i] = aOne[0] + "," + aOne[1] + "," + Math.Min(100, int.Parse(aOne[2], CultureInfo.InvariantCulture) + 1);
                    }
                }
                aChart[2] = string.Join(".", aPoints);
            }
            List<string> aRecord = new List<string>();
            aCharts.ForEach(aOne => aRecord.Add(string.Join(":", aOne)));
            aChanged.Add(SetValue(kRole, "menpracticerecord", string.Join(";", aRecord)));
            SyncPlayer(s, aChanged, new List<BagItem>(), new List<byte>());
            s.Send(kReply);
        }
    }
}
