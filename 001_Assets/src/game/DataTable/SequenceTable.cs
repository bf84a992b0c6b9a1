/*
 * Parses XML sequence definitions into SequenceValue records and returns them by name for a given
 * entity. Init walks each top-level element and fills two objects from it: a SequenceValue with
 * the animation settings and timed events, and a SequenceSenderValue with the Scope, EntityType
 * and SchoolType conditions. It stores the pair under the element's Name in a two-level
 * dictionary. Each event element goes to ReadSequenceEvent, which reads its optional sub-elements.
 * A GameObject sub-element goes to ParseGameObjectValue, whose own Event children call back into
 * ReadSequenceEvent. Lookups read only the table that Init fills, so until Init has run they find
 * nothing and return null.
 */
using System.Collections.Generic;
using System;
using System.Xml;
using UnityEngine;

namespace AssemblyCSharp
{
    /// <summary>
    /// After Init, sequences live in m_kSequenceValueTable, where one name can hold several
    /// variants that differ by sender conditions. The GetSequenceValue overloads pick one variant
    /// for an entity.
    /// </summary>
    public class SequenceTable : DataTableBase
    {
        /// <summary>
        /// ParseGameObjectValue looks for this marker in a LifeTime value after upper-casing it, so
        /// "lt", "Lt" and "LT" all match. Every occurrence is removed before the rest is parsed as
        /// a number.
        /// </summary>
        private const string STRING_LESS_THEN = "LT";
        
        /// <summary>
        /// The outer key is the element's Name attribute. The inner key is the SequenceSenderValue
        /// built from Scope, EntityType and SchoolType, so one name can carry different
        /// SequenceValues for different senders. Entries are only added or replaced here, never
        /// removed.
        /// </summary>
        Dictionary<string,Dictionary<SequenceSenderValue,SequenceValue>> m_kSequenceValueTable = 
            new Dictionary<string, Dictionary<SequenceSenderValue, SequenceValue>>();
        public SequenceTable()
        {
        }

        /// <summary>
        /// The argument goes to LoadXml, so it must be the XML text itself, not a path. Each
        /// element child of the root becomes one table entry. A malformed number, bool or enum name
        /// throws and stops loading, and elements stored before it stay in the table.
        /// </summary>
        public override void Init(string sFileName)
        {
            XmlDocument kXmlDocument1 = new XmlDocument();
            // With no resolver, LoadXml does not fetch external DTDs or entities that the text
            // references.
            kXmlDocument1.XmlResolver = null;

            kXmlDocument1.LoadXml(sFileName);

            XmlElement kXmlElement1 = kXmlDocument1.DocumentElement;
            foreach (XmlNode kXmlNode1 in kXmlElement1.ChildNodes)
            {
                // A new key object is made for each element, so each entry gets its own.
                // Attributes that are left out keep whatever the constructor set.
                SequenceSenderValue kSequenceSenderValue = new SequenceSenderValue();
                XmlElement kXmlElement2 = kXmlNode1 as XmlElement;

                // Comments, text and other non-element children of the root are skipped.
                if (kXmlElement2 == null)
                {
                    continue;
                }

                string sName = kXmlElement2.GetAttribute("Name");
                SequenceValue kSequenceValue = new SequenceValue();
                // Animation is read without a presence check; if it is absent, GetAttribute gives
                // an empty string.
                kSequenceValue.m_sAnimation = kXmlElement2.GetAttribute("Animation");
                if (kXmlElement2.HasAttribute("Mode"))
                {
                    string sMode = kXmlElement2.GetAttribute("Mode");
                    // Enum.Parse is case-sensitive here and throws an ArgumentException on a name
                    // that WrapMode does not define.
                    kSequenceValue.m_eMode = (WrapMode)Enum.Parse(typeof(WrapMode), sMode);
                }
                if (kXmlElement2.HasAttribute("Speed"))
                {
                    string sSpeed = kXmlElement2.GetAttribute("Speed");
                    // Speed is parsed with the invariant culture, so "1.5" reads as one and a half
                    // whatever the machine's locale.
                    kSequenceValue.m_fSpeed = float.Parse(sSpeed, System.Globalization.CultureInfo.InvariantCulture);
                }
                if (kXmlElement2.HasAttribute("TimeLineScale"))
                {
                    string sTimeLineScale = kXmlElement2.GetAttribute("TimeLineScale");
                    // TimeLineScale, FadeTimeLength and LifeTimeLength are parsed with the current
                    // culture, so their decimal separator follows the machine's locale.
                    kSequenceValue.m_fTimeLineScale = float.Parse(sTimeLineScale);
                }
                if (kXmlElement2.HasAttribute("FadeTimeLength"))
                {
                    string sFadeTimeLength = kXmlElement2.GetAttribute("FadeTimeLength");
                    kSequenceValue.m_fFadeTimeLength = float.Parse(sFadeTimeLength);
                }
                if (kXmlElement2.HasAttribute("Scope"))
                {
                    string sScope = kXmlElement2.GetAttribute("Scope");
                    // The text is upper-cased before parsing, so any letter case matches
                    // upper-case ScopeType member names. The other enum attributes in this file
                    // must match exactly.
                    kSequenceSenderValue.m_eSenderInScopeType = (ScopeType)Enum.Parse(typeof(ScopeType), sScope.ToUpper());
                }
                if (kXmlElement2.HasAttribute("EntityType"))
                {
                    string sType = kXmlElement2.GetAttribute("EntityType");
                    // The name is resolved inside the AssemblyCSharp namespace, ignoring case and
                    // without throwing. An unknown name leaves m_kType null. With no assembly
                    // name, Type.GetType searches the calling assembly and mscorlib.
                    kSequenceSenderValue.m_kType = System.Type.GetType("AssemblyCSharp." + sType, false, true);
                }
                if (kXmlElement2.HasAttribute("SchoolType"))
                {
                    string sSchoolType = kXmlElement2.GetAttribute("SchoolType");
                    // The value is split on commas with no trimming, so "A, B" yields "A" and "
                    // B", and an empty attribute yields one empty string.
                    string[] aSchoolType = sSchoolType.Split(',');
                    kSequenceSenderValue.m_aGenreType = 
                        new List<string>(new List<string>(aSchoolType));
                }
                if (kXmlElement2.HasAttribute("Resource"))
                {
                    // Resource is kept as raw text; no check is made here that it exists.
                    kSequenceValue.m_sResource = kXmlElement2.GetAttribute("Resource");
                }
                if (kXmlElement2.HasAttribute("LifeTimeLength"))
                {
                    string sLifeTimeLength = kXmlElement2.GetAttribute("LifeTimeLength");
                    kSequenceValue.m_fLifeTimeLength = float.Parse(sLifeTimeLength);
                }
                if (kXmlElement2.HasAttribute("AdjustSequenceTimeType"))
                {
                    string sValue = kXmlElement2.GetAttribute("AdjustSequenceTimeType");
                    // The enum name must match an AdjustSequenceTimeType member exactly, including
                    // case.
                    kSequenceValue.m_eAdjustSequenceTimeType = (AdjustSequenceTimeType)Enum.Parse(typeof(AdjustSequenceTimeType), sValue);
                }
                if (kXmlElement2.HasAttribute("IsMoveSkill"))
                {
                    string sValue = kXmlElement2.GetAttribute("IsMoveSkill");
                    // bool.Parse accepts "true" or "false" in any case and throws on anything
                    // else.
                    kSequenceValue.m_bIsMoveSkill = bool.Parse(sValue);
                }
                // Every child that is not a comment is treated as an event element, and its Time
                // attribute decides where the event is attached.
                foreach (XmlNode kXmlNode2 in kXmlElement2.ChildNodes)
                {
                    XmlComment kXmlComment = kXmlNode2 as XmlComment;
                    if (kXmlComment != null)
                    {
                        continue;
                    }
                    SequenceEvent kSequenceEvent = new SequenceEvent();
                    XmlElement kXmlElement3 = kXmlNode2 as XmlElement;

                    string sTime =  kXmlElement3.GetAttribute("Time");
                    // Time is compared case-insensitively. %Begin% sets time 0, while %End% and
                    // %TimeOver% use -1 as a non-numeric marker. Each marker fills one slot, so a
                    // repeated marker replaces the earlier event. Numeric times are appended in
                    // document order without sorting: times 0.5 then 0.2 stay in that order.
                    if(sTime.ToLower() == ("%Begin%".ToLower()))
                    {
                        kSequenceEvent.m_fTime = 0;
                        kSequenceValue.m_kBeginSequenceEvent = kSequenceEvent;
                    }
                    else if(sTime.ToLower() == ("%End%".ToLower()))
                    {
                        kSequenceEvent.m_fTime = -1;
                        kSequenceValue.m_kEndSequenceEvent = kSequenceEvent;
                    }
                    else if (sTime.ToLower() == ("%TimeOver%".ToLower()))
                    {
                        kSequenceEvent.m_fTime = -1;
                        kSequenceValue.m_kTimeOverSequenceEvent = kSequenceEvent;
                    }
                    else
                    {
                        // float.Parse uses the current culture. It throws on text that is neither
                        // a marker nor a number, including an empty Time.
                        kSequenceEvent.m_fTime = float.Parse(sTime);
                        kSequenceValue.m_aSequenceEvent.Add(kSequenceEvent);
                    }

                    // The event is filled after it has been attached. The sequence already holds
                    // this same object, so the contents read here show up through its slot or
                    // list.
                    ReadSequenceEvent(kSequenceEvent, kXmlElement3);
                }

                // This guarantees every stored sequence has a TimeOver event with a trigger. If no
                // TimeOver event was given, or the given one triggers nothing, a FORCE switch to
                // "idle" is added. A TimeOver event with its own TriggerSequence keeps it.
                if(kSequenceValue.m_kTimeOverSequenceEvent == null)
                {
                    kSequenceValue.m_kTimeOverSequenceEvent = new SequenceEvent();
                }
                if (kSequenceValue.m_kTimeOverSequenceEvent.m_kTriggerSequenceValue == null)
                {
                    kSequenceValue.m_kTimeOverSequenceEvent.m_kTriggerSequenceValue = new TriggerSequenceValue();
                    kSequenceValue.m_kTimeOverSequenceEvent.m_kTriggerSequenceValue.m_eTriggerSequenceType = TriggerSequenceType.FORCE;
                    kSequenceValue.m_kTimeOverSequenceEvent.m_kTriggerSequenceValue.m_aSequenceName.Add("idle");
                }
                // An End event may not trigger another sequence. The code logs an error naming the
                // sequence, which suggests a TimeOver event instead, then drops the trigger and
                // keeps the rest of the End event.
                if(kSequenceValue.m_kEndSequenceEvent != null
                    && kSequenceValue.m_kEndSequenceEvent.m_kTriggerSequenceValue != null)
                {
                    Debug.LogError(string.Format("Sequence{0}中End事件中存在触发Sequence行为，已被忽略。建议改为TimeOver事件。",sName));
                    kSequenceValue.m_kEndSequenceEvent.m_kTriggerSequenceValue = null;
                }

                // The inner table is created on the first use of a name. A later element with the
                // same Name and an equal sender key overwrites the earlier value instead of adding
                // a second one.
                if(!m_kSequenceValueTable.ContainsKey(sName))
                {
                    m_kSequenceValueTable[sName] = new Dictionary<SequenceSenderValue, SequenceValue>();
                }
                Dictionary<SequenceSenderValue, SequenceValue> kSequenceValueTable = m_kSequenceValueTable[sName];
                kSequenceValueTable[kSequenceSenderValue] = kSequenceValue;
                                            
            }
        }

        /// <summary>
        /// Reads one event element's attributes and named sub-elements into kSequenceEvent. The
        /// string indexer returns only the first child element with a given name, so a second Wave,
        /// GameObject, Effect and so on under the same event is ignored. It never sets m_fTime;
        /// both callers assign that themselves.
        /// </summary>
        protected void ReadSequenceEvent(SequenceEvent kSequenceEvent,XmlElement kXmlElement2)
        {
            // Period and Times are optional, and absent values keep the event's defaults.
            // int.Parse throws when Times is not an integer.
            if (kXmlElement2.HasAttribute("Period"))
            {
                string sPeriod = kXmlElement2.GetAttribute("Period");
                kSequenceEvent.m_fPeriod = float.Parse(sPeriod);
            }
            if (kXmlElement2.HasAttribute("Times"))
            {
                string sTimes = kXmlElement2.GetAttribute("Times");
                kSequenceEvent.m_nTimes = int.Parse(sTimes);
            }
            if (kXmlElement2.HasAttribute("EntityType"))
            {
                string sEntityType = kXmlElement2.GetAttribute("EntityType");
                string[] aEntityType = sEntityType.Split(',');
                // Each comma-separated name becomes a case-sensitive type lookup in
                // AssemblyCSharp. An unknown name adds null rather than failing, so list positions
                // still line up with the names in the attribute.
                kSequenceEvent.m_aEntityType = new List<System.Type>();
                foreach (string sEntityTypeOne in aEntityType)
                {
                    string sName = string.Format("AssemblyCSharp.{0}", sEntityTypeOne);
                    System.Type kType = System.Type.GetType(sName);
                    kSequenceEvent.m_aEntityType.Add(kType);
                }
            }

            // Resource and Voice follow the same key rule. Each comma-separated Type name gets the
            // value: Type="A,B" with Resource="r" gives {A: r, B: r}. Without Type, the value is
            // stored under the fixed key %GENERIC_WAVE_KEY% in either table.
            XmlElement kXmlElement3 = kXmlElement2["Wave"];
            if (kXmlElement3 != null)
            {
                if (kXmlElement3.HasAttribute("Resource"))
                {
                    string sResource = kXmlElement3.GetAttribute("Resource");
                    if (kXmlElement3.HasAttribute("Type"))
                    {
                        string sType = kXmlElement3.GetAttribute("Type");
                        string[] aType = sType.Split(',');
                        foreach (string kType in aType)
                        {
                            kSequenceEvent.m_kWaveTable[kType] = sResource;
                        }
                    }
                    else
                    {
                        kSequenceEvent.m_kWaveTable["%GENERIC_WAVE_KEY%"] = sResource;
                    }
                }
                if (kXmlElement3.HasAttribute("Voice"))
                {
                    string sVoice = kXmlElement3.GetAttribute("Voice");
                    if (kXmlElement3.HasAttribute("Type"))
                    {
                        string sType = kXmlElement3.GetAttribute("Type");
                        string[] aType = sType.Split(',');
                        foreach (string kType in aType)
                        {
                            kSequenceEvent.m_kVoiceTable[kType] = sVoice;
                        }
                    }
                    else
                    {
                        kSequenceEvent.m_kVoiceTable["%GENERIC_WAVE_KEY%"] = sVoice;
                    }
                }
            }

            XmlElement kXmlElement4 = kXmlElement2["AbleBehaveStateSet"];
            if (kXmlElement4 != null)
            {
                // ValueParser fills the behave-state set from BehaveTypeSet. The beat and beaten
                // sub-sets are read only when their state is in that set, so BeatTypeSet is
                // ignored unless BEAT is listed, and BeatenResultSet unless BEATEN is.
                kSequenceEvent.m_kAbleBehaveStateSet = new AbleBehaveStateSet();
                string sValue = kXmlElement4.GetAttribute("BehaveTypeSet");
                ValueParser.ConvertStringToEnumSet<BehaveStateType>(sValue, 
                    kSequenceEvent.m_kAbleBehaveStateSet.m_aAbleBehaveStateType);

                if(kSequenceEvent.m_kAbleBehaveStateSet.m_aAbleBehaveStateType.Contains(BehaveStateType.BEAT)
                    && kXmlElement4.HasAttribute("BeatTypeSet"))
                {
                    sValue = kXmlElement4.GetAttribute("BeatTypeSet");
                    ValueParser.ConvertStringToEnumSet<BeatOperateType>(sValue, 
                        kSequenceEvent.m_kAbleBehaveStateSet.m_aBeatOperateType);
                }
                if(kSequenceEvent.m_kAbleBehaveStateSet.m_aAbleBehaveStateType.Contains(BehaveStateType.BEATEN)
                    && kXmlElement4.HasAttribute("BeatenResultSet"))
                {
                    sValue = kXmlElement4.GetAttribute("BeatenResultSet");
                    ValueParser.ConvertStringToEnumSet<BeatenResultType>(sValue, 
                        kSequenceEvent.m_kAbleBehaveStateSet.m_aBeatenResultType);
                }
            }
            kXmlElement4 = kXmlElement2["TriggerSequence"];
            if(kXmlElement4 != null)
            {
                // Sequence is split on commas into the candidate names, and ElseSequence is
                // optional. Type is required: a missing Type gives an empty string, and Enum.Parse
                // throws.
                kSequenceEvent.m_kTriggerSequenceValue = new TriggerSequenceValue();
                string sSequenceName = kXmlElement4.GetAttribute("Sequence");
                string[] aSequenceName = sSequenceName.Split(',');
                kSequenceEvent.m_kTriggerSequenceValue.m_aSequenceName 
                    = new List<string>(new List<string>(aSequenceName));
                if(kXmlElement4.HasAttribute("ElseSequence"))
                {
                    string sElseSequenceName = kXmlElement4.GetAttribute("ElseSequence");
                    string[] aElseSequenceName = sElseSequenceName.Split(',');
                    kSequenceEvent.m_kTriggerSequenceValue.m_aElseSequenceName
                        = new List<string>(new List<string>(aElseSequenceName));
                }
                string sType = kXmlElement4.GetAttribute("Type");
                kSequenceEvent.m_kTriggerSequenceValue.m_eTriggerSequenceType =
                    (TriggerSequenceType)Enum.Parse(typeof(TriggerSequenceType), sType);
            }
            kXmlElement4 = kXmlElement2["GameObject"];
            if (kXmlElement4 != null)
            {
                // The indexer returns the first match, so at most one GameObject per event is read
                // here. It is appended to the event's list.
                GameObjectDefine kGameObjectDefine = ParseGameObjectValue(kXmlElement4);
                kSequenceEvent.m_aGameObjectDefine.Add(kGameObjectDefine);

            }
            kXmlElement4 = kXmlElement2["Effect"];
            if (kXmlElement4 != null)
            {
                // Once an Effect element exists, one value is always appended. Shake attributes
                // that are absent keep the value's field defaults.
                SequenceEffectValue kSequenceEffectValue = new SequenceEffectValue();

                if (kXmlElement4.HasAttribute("ShakeCameraTimes"))
                {
                    string sShakeCameraTimes = kXmlElement4.GetAttribute("ShakeCameraTimes");
                    kSequenceEffectValue.m_nShakeCameraTimes = int.Parse(sShakeCameraTimes);
                }
                if (kXmlElement4.HasAttribute("ShakeCameraAmplitude"))
                {
                    string sShakeCameraAmplitude = kXmlElement4.GetAttribute("ShakeCameraAmplitude");
                    kSequenceEffectValue.m_fShakeCameraAmplitude = float.Parse(sShakeCameraAmplitude);
                }
                kSequenceEvent.m_aSequenceEffectValue.Add(kSequenceEffectValue);
            }

            kXmlElement4 = kXmlElement2["ModelOperate"];

            if (kXmlElement4 != null)
            {
                // Node lists are split on commas without trimming. A node that appears in both
                // VisibleNode and InvisibleNode ends up in both lists.
                kSequenceEvent.m_kModelOperateValue = new ModelOperateValue();

                if (kXmlElement4.HasAttribute("VisibleNode"))
                {
                    string sVisibleNode = kXmlElement4.GetAttribute("VisibleNode");
                    string[] aVisibleNode = sVisibleNode.Split(',');
                    kSequenceEvent.m_kModelOperateValue.m_aVisibleNode =
                        new List<string>(new List<string>(aVisibleNode));
                }
                if (kXmlElement4.HasAttribute("InvisibleNode"))
                {
                    string sInvisibleNode = kXmlElement4.GetAttribute("InvisibleNode");
                    string[] aInvisibleNode = sInvisibleNode.Split(',');
                    kSequenceEvent.m_kModelOperateValue.m_aInvisibleNode =
                        new List<string>(new List<string>(aInvisibleNode));
                }
                if (kXmlElement4.HasAttribute("SpaceTranslateOffset"))
                {
                    string sSpaceTranslateOffset = kXmlElement4.GetAttribute("SpaceTranslateOffset");
                    kSequenceEvent.m_kModelOperateValue.m_kSpaceTranslateOffset =
                        ValueParser.ConvertStringToVector(sSpaceTranslateOffset);
                    kSequenceEvent.m_kModelOperateValue.m_eSpaceTranslateReferenceType
                            = SpaceTranslateReferenceType.SELF;
                }
                // SpaceTranslate is read after SpaceTranslateOffset and writes the same offset
                // field. When both are present, the SpaceTranslate vector with the SCENE reference
                // replaces the SELF one.
                if (kXmlElement4.HasAttribute("SpaceTranslate"))
                {
                    string sSpaceTranslateOffset = kXmlElement4.GetAttribute("SpaceTranslate");
                    kSequenceEvent.m_kModelOperateValue.m_kSpaceTranslateOffset =
                        ValueParser.ConvertStringToVector(sSpaceTranslateOffset);
                    kSequenceEvent.m_kModelOperateValue.m_eSpaceTranslateReferenceType
                            = SpaceTranslateReferenceType.SCENE;
                }
                if (kXmlElement4.HasAttribute("NodeColor"))
                {
                    string sNodeColorSet = kXmlElement4.GetAttribute("NodeColor");
                    //使用;分割不同剖分的颜色     
                    //使用:分割剖分名称和剖分颜色
                    string[] aNodeColorSet = sNodeColorSet.Split(';');
                    // A pair without exactly one colon is skipped silently: "Head:c1;Bad;Arm:c2"
                    // maps Head and Arm and drops "Bad". A repeated node name keeps its last
                    // color.
                    foreach (string sNodeColor in aNodeColorSet)
                    {
                        string[] aNodeColor = sNodeColor.Split(':');
                        if (aNodeColor.Length == 2)
                        {
                            string sNodeName = aNodeColor[0];
                            string sColor = aNodeColor[1];
                            Color kColor = ValueParser.ConvertStringToColor(sColor);
                            kSequenceEvent.m_kModelOperateValue.m_kNodeColorTable[
                                sNodeName] = kColor;
                        }
                    }
                }
            }
            kXmlElement4 = kXmlElement2["Call"];
            if (kXmlElement4 != null)
            {
                // Class and Function are stored as plain strings. Parameter, when present, is
                // split on commas; otherwise Params is left untouched.
                kSequenceEvent.ClassName = kXmlElement4.GetAttribute("Class");
                kSequenceEvent.FunctionName = kXmlElement4.GetAttribute("Function");
                if (kXmlElement4.HasAttribute("Parameter"))
                {
                    kSequenceEvent.Params = kXmlElement4.GetAttribute("Parameter").Split(',');
                }
            }

            kXmlElement4 = kXmlElement2["Buff"];
            if (kXmlElement4 != null)
            {
                string sBuffID = kXmlElement4.GetAttribute("ID");
                // The ID text is converted by ValueParser.ConvertStringToUInt, and the result
                // replaces any earlier value.
                kSequenceEvent.m_aBuffID = ValueParser.ConvertStringToUInt(sBuffID);
            }

            kXmlElement4 = kXmlElement2["ToOtherBuff"];
            if (kXmlElement4 != null)
            {
                string sBuffID = kXmlElement4.GetAttribute("ID");
                // One buff ID is shared by every listed template: ID="7" with
                // TakeBuffEntityTemplate="A,B" stores {A: 7, B: 7}. uint.Parse throws on a
                // missing, negative or non-numeric ID.
                uint nBuffID = uint.Parse(sBuffID);

                string sTakeBuffEntityTemplate = kXmlElement4.GetAttribute("TakeBuffEntityTemplate");
                string[] aTakeBuffEntityTemplate = sTakeBuffEntityTemplate.Split(',');
                foreach (string sTakeBuffEntity in aTakeBuffEntityTemplate)
                {
                    kSequenceEvent.m_kToOtherBuffIDTable[sTakeBuffEntity] = nBuffID;
                }
            }

            kXmlElement4 = kXmlElement2["ShareDamage"];
            if (kXmlElement4 != null)
            {

                // Rate is kept as unparsed text. OperateType is required and must name an enum
                // member exactly. Empty EntityTemplate or EntityType values are skipped, which
                // leaves those lists as the constructor made them.
                kSequenceEvent.m_kShareDamageValue = new ShareDamageValue();
                if (kXmlElement4.HasAttribute("Rate"))
                {
                    string sDamageRate = kXmlElement4.GetAttribute("Rate");
                    kSequenceEvent.m_kShareDamageValue.m_sDamageRate = sDamageRate;
                }
                string sValue = kXmlElement4.GetAttribute("OperateType");
                kSequenceEvent.m_kShareDamageValue.m_eOperateType = (ShareDamageOperateType)Enum.Parse(typeof(ShareDamageOperateType), sValue);
                if (kXmlElement4.HasAttribute("EntityTemplate"))
                {
                    string sValue2 = kXmlElement4.GetAttribute("EntityTemplate");
                    if (sValue2 != string.Empty)
                    {
                        string[] aShareDamageEntityTemplate = sValue2.Split(',');
                        kSequenceEvent.m_kShareDamageValue.m_aShareDamageEntityTemplate =
                            new List<string>(new List<string>(aShareDamageEntityTemplate));
                    }
                }
                if (kXmlElement4.HasAttribute("EntityType"))
                {
                    string sValue2 = kXmlElement4.GetAttribute("EntityType");
                    if (sValue2 != string.Empty)
                    {
                        string[] aShareDamageEntityType = sValue2.Split(',');
                        kSequenceEvent.m_kShareDamageValue.m_aShareDamageEntityType =
                            new List<string>(new List<string>(aShareDamageEntityType));
                    }
                }



            }

            kXmlElement4 = kXmlElement2["SequenceTargetOperate"];
            if (kXmlElement4 != null)
            {
                // Type is required and must match a member exactly. Both distances are optional
                // and are parsed with the current culture.
                kSequenceEvent.m_kSequenceTargetOperateValue = new SequenceTargetOperateValue();
                string sValue = kXmlElement4.GetAttribute("Type");
                kSequenceEvent.m_kSequenceTargetOperateValue.m_eSequenceTargetOperateType = (SequenceTargetOperateType)Enum.Parse(typeof(SequenceTargetOperateType), sValue);
                if (kXmlElement4.HasAttribute("NearTargetDistance"))
                {
                    string sNearTargetDistance = kXmlElement4.GetAttribute("NearTargetDistance");
                    kSequenceEvent.m_kSequenceTargetOperateValue.m_fNearTargetDistance =
                        float.Parse(sNearTargetDistance);
                }
                if (kXmlElement4.HasAttribute("SearchRadius"))
                {
                    string sSearchRadius = kXmlElement4.GetAttribute("SearchRadius");
                    kSequenceEvent.m_kSequenceTargetOperateValue.m_fSearchRadius =
                        float.Parse(sSearchRadius);
                }
            }

            // This runs for every event, unlike the optional blocks above, so any GenerateEntity
            // found under the element is added to the event's list.
            ReadGenerateEntityXMLElement(kSequenceEvent.m_aGenerateEntityValue, kXmlElement2);

            kXmlElement4 = kXmlElement2["Mirage"];
            if (kXmlElement4 != null)
            {

                // EndFadeTime is required, because float.Parse throws on an empty value.
                // BeginFadeTime falls back to it, so EndFadeTime="0.5" alone gives 0.5 for both.
                // Tint and Alpha are optional.
                kSequenceEvent.m_kMirageValue = new MirageValue();
                string sValue = kXmlElement4.GetAttribute("EndFadeTime");
                kSequenceEvent.m_kMirageValue.m_fEndFadeTime = float.Parse(sValue);
                if (kXmlElement4.HasAttribute("BeginFadeTime"))
                {
                    string sValue2 = kXmlElement4.GetAttribute("BeginFadeTime");
                    kSequenceEvent.m_kMirageValue.m_fBeginFadeTime = float.Parse(sValue2);
                }
                else
                {
                    kSequenceEvent.m_kMirageValue.m_fBeginFadeTime
                        = kSequenceEvent.m_kMirageValue.m_fEndFadeTime;
                }
                if (kXmlElement4.HasAttribute("Tint"))
                {
                    string sValue3 = kXmlElement4.GetAttribute("Tint");
                    kSequenceEvent.m_kMirageValue.m_kTint = ValueParser.ConvertStringToColor(sValue3);
                }
                if (kXmlElement4.HasAttribute("Alpha"))
                {
                    string sValue4 = kXmlElement4.GetAttribute("Alpha");
                    kSequenceEvent.m_kMirageValue.m_fAlpha = float.Parse(sValue4);
                }

            }
           
        }

        /// <summary>
        /// GetElementsByTagName searches all descendants, not only direct children. A
        /// GenerateEntity nested in a GameObject's Event is therefore collected for the outer event
        /// as well as for the nested one. Results are appended in document order, and nothing is
        /// cleared first.
        /// </summary>
        public static void ReadGenerateEntityXMLElement(List<GenerateEntityValue> aGenerateEntityValue,
            XmlElement kXmlElement2)
        {
            XmlNodeList kXmlNodeList5 = kXmlElement2.GetElementsByTagName("GenerateEntity");
            foreach (XmlNode kXmlNode5 in kXmlNodeList5)
            {
                XmlElement kXmlElement5 = kXmlNode5 as XmlElement;
                GenerateEntityValue kGenerateEntityValue = new GenerateEntityValue();
                aGenerateEntityValue.Add(kGenerateEntityValue);

                // EntityTemplate is read even when absent, which gives an empty string. The other
                // fields are set only when their attribute exists.
                kGenerateEntityValue.m_sEntityTemplate
                    = kXmlElement5.GetAttribute("EntityTemplate");
                if (kXmlElement5.HasAttribute("BeginSequence"))
                {
                    kGenerateEntityValue.m_sBeginSequence
                        = kXmlElement5.GetAttribute("BeginSequence");
                }
                if (kXmlElement5.HasAttribute("Place"))
                {
                    string sScope = kXmlElement5.GetAttribute("Place");
                    kGenerateEntityValue.m_kPlace = ValueParser.ConvertStringToVector(sScope);
                }
                if (kXmlElement5.HasAttribute("LifeTimeExpression"))
                {
                    string sValue = kXmlElement5.GetAttribute("LifeTimeExpression");
                    kGenerateEntityValue.m_sLifeTimeExpression = sValue;
                }
                if (kXmlElement5.HasAttribute("HPExpression"))
                {
                    kGenerateEntityValue.m_sHPExpression = kXmlElement5.GetAttribute("HPExpression");
                }
                if (kXmlElement5.HasAttribute("GenerateSubType"))
                {
                    // GenerateSubType is stored as raw text, not parsed to an enum.
                    kGenerateEntityValue.m_kGenerateSubType = kXmlElement5.GetAttribute("GenerateSubType");
                }
            }
        }

        /// <summary>
        /// Builds a scoped key from the name, then "%Scope%:", then the ScopeType member name from
        /// ToString. For example, the name "run" gives "run%Scope%:" followed by that member name.
        /// </summary>
        string GetSequenceName(string sName, ScopeType eScopeType)
        {
            sName = string.Format("{0}%Scope%:{1}", sName, eScopeType.ToString());
            return sName;
        }


        /// <summary>
        /// Builds one GameObjectDefine from a GameObject element in this order: attributes, then an
        /// optional BeatingBehave child, then Event and Particle children in document order, then
        /// an optional Light child. Event children reuse ReadSequenceEvent, so a GameObject can
        /// carry the same event contents as a sequence.
        /// </summary>
        protected GameObjectDefine ParseGameObjectValue(XmlElement kXmlElement)
        {
            GameObjectDefine kGameObjectValue = new GameObjectDefine();

            // Offset is read without a presence check, so an absent attribute passes an empty
            // string to ConvertStringToVector.
            string sValue1 = kXmlElement.GetAttribute("Offset");
            kGameObjectValue.m_kOffset = ValueParser.ConvertStringToVector(sValue1);
            if (kXmlElement.HasAttribute("Scale"))
            {
                string sValue = kXmlElement.GetAttribute("Scale");
                kGameObjectValue.m_kScale = ValueParser.ConvertStringToVector(sValue);
            }
            if (kXmlElement.HasAttribute("Speed"))
            {
                string sValue = kXmlElement.GetAttribute("Speed");
                kGameObjectValue.m_fSpeed = float.Parse(sValue);
            }
            if (kXmlElement.HasAttribute("Resource"))
            {
                kGameObjectValue.m_sResource = kXmlElement.GetAttribute("Resource");
            }
            if (kXmlElement.HasAttribute("ReflectType"))
            {
                string sValue = kXmlElement.GetAttribute("ReflectType");
                kGameObjectValue.m_eReflectType = (ReflectType)Enum.Parse(typeof(ReflectType), sValue);
                // Angle is read only when ReflectType parses to ANGLE. For any other reflect type
                // it is ignored even if present.
                if (kGameObjectValue.m_eReflectType == ReflectType.ANGLE && kXmlElement.HasAttribute("Angle"))
                {
                    string sValue2 = kXmlElement.GetAttribute("Angle");
                    kGameObjectValue.m_kAngle = ValueParser.ConvertStringToVector(sValue2);
                }
            }
            string sValue4 = kXmlElement.GetAttribute("LifeTime");
            // The value is upper-cased so the "LT" check ignores case, and every "LT" is removed;
            // what remains must be empty or a number. "LT2.5" gives LESS_THEN_SEQUENCE and 2.5,
            // "lt" gives LESS_THEN_SEQUENCE and -1, an absent value gives -1, and "3" gives 3 with
            // the type left at its default.
            string sValue5 = sValue4.ToUpper();
            if (sValue5.Contains(STRING_LESS_THEN))
            {
                kGameObjectValue.m_eGameObjectLifeTimeLenthType = GameObjectLifeTimeLenthType.LESS_THEN_SEQUENCE;
                sValue5 = sValue5.Replace(STRING_LESS_THEN, string.Empty);
            }

            if (sValue5 == string.Empty)
            {
                kGameObjectValue.m_fLifeTime = -1;
            }
            else
            {
                kGameObjectValue.m_fLifeTime = float.Parse(sValue5);
            }
            // BindNodeType, ParticleScaleType and Force must name their enum members exactly, or
            // Enum.Parse throws.
            if (kXmlElement.HasAttribute("BindNodeType"))
            {
                string sValue = kXmlElement.GetAttribute("BindNodeType");
                kGameObjectValue.m_eBindNodeType = (BindNodeType)Enum.Parse(typeof(BindNodeType), sValue);
            }
            if (kXmlElement.HasAttribute("ParticleScaleType"))
            {
                string sValue = kXmlElement.GetAttribute("ParticleScaleType");
                kGameObjectValue.m_eParticleScaleType = (ParticleScaleType)Enum.Parse(typeof(ParticleScaleType), sValue);
            }
            if (kXmlElement.HasAttribute("ColliderSize"))
            {
                string sValue = kXmlElement.GetAttribute("ColliderSize");
                kGameObjectValue.m_kColliderSize = ValueParser.ConvertStringToVector(sValue);
                kGameObjectValue.m_eGameObjectCollideType = GameObjectCollideType.ONCE;
            }
            // ColliderSize sets ONCE, and ColliderPeriod is checked after it and sets PERIOD, so
            // PERIOD wins when both appear. ColliderPeriod alone sets PERIOD without a size.
            if (kXmlElement.HasAttribute("ColliderPeriod"))
            {
                kGameObjectValue.m_eGameObjectCollideType = GameObjectCollideType.PERIOD;
                string sColliderPeriod = kXmlElement.GetAttribute("ColliderPeriod");
                kGameObjectValue.m_fCollidePeriod = float.Parse(sColliderPeriod);
            }
            if (kXmlElement.HasAttribute("Velocity"))
            {
                string sValue = kXmlElement.GetAttribute("Velocity");
                kGameObjectValue.m_kVelocity = ValueParser.ConvertStringToVector(sValue);
            }
            if (kXmlElement.HasAttribute("Force"))
            {
                string sValue = kXmlElement.GetAttribute("Force");
                kGameObjectValue.m_eForceType = (ForceType)Enum.Parse(typeof(ForceType), sValue);
            }
            if (kXmlElement.HasAttribute("DestroyAfterCollideTimes"))
            {
                string sValue = kXmlElement.GetAttribute("DestroyAfterCollideTimes");
                // int.Parse throws when the count is not an integer.
                kGameObjectValue.m_nDestroyAfterCollideTimes = int.Parse(sValue);
            }


            // Only the first BeatingBehave child is read. Each of its attributes is optional, and
            // sValue2 is just scratch text reused between them.
            XmlElement kXmlElement1 = kXmlElement["BeatingBehave"];
            if (kXmlElement1 != null)
            {
                BeatingBehaveValue kBeatingBehaveValue = new BeatingBehaveValue();
                kGameObjectValue.m_kBeatingBehaveValue = kBeatingBehaveValue;

                string sValue2 = string.Empty;
                if (kXmlElement1.HasAttribute("ImpulseDistance"))
                {
                    sValue2 = kXmlElement1.GetAttribute("ImpulseDistance");
                    kBeatingBehaveValue.m_fImpulseDistance = float.Parse(sValue2);

                }
                if (kXmlElement1.HasAttribute("ImpulseSpeed"))
                {
                    sValue2 = kXmlElement1.GetAttribute("ImpulseSpeed");
                    kBeatingBehaveValue.m_fImpulseSpeed = float.Parse(sValue2);
                }
                if (kXmlElement1.HasAttribute("AttackerPauseTime"))
                {
                    sValue2 = kXmlElement1.GetAttribute("AttackerPauseTime");
                    kBeatingBehaveValue.m_fAttackerPauseTime = float.Parse(sValue2);
                }
                if (kXmlElement1.HasAttribute("BeatenerPauseTime"))
                {
                    sValue2 = kXmlElement1.GetAttribute("BeatenerPauseTime");
                    kBeatingBehaveValue.m_fBeatenerPauseTime = float.Parse(sValue2);
                }
                if (kXmlElement1.HasAttribute("ShakeBeatenerTimeLength"))
                {
                    sValue2 = kXmlElement1.GetAttribute("ShakeBeatenerTimeLength");
                    kBeatingBehaveValue.m_fShakeBeatenerTimeLength = float.Parse(sValue2);
                }
                if (kXmlElement1.HasAttribute("ShakeCameraAmplitude"))
                {
                    sValue2 = kXmlElement1.GetAttribute("ShakeCameraAmplitude");
                    kBeatingBehaveValue.m_fShakeCameraAmplitude = float.Parse(sValue2);
                }
                if (kXmlElement1.HasAttribute("ShakeCameraTimes"))
                {
                    sValue2 = kXmlElement1.GetAttribute("ShakeCameraTimes");
                    // uint.Parse throws on a negative or non-numeric count.
                    kBeatingBehaveValue.m_nShakeCameraTimes = uint.Parse(sValue2);
                }
                if (kXmlElement1.HasAttribute("BeatenerBehaveType"))
                {
                    sValue2 = kXmlElement1.GetAttribute("BeatenerBehaveType");
                    kBeatingBehaveValue.m_eBeatenBehaveType = (BeatenerBehaveType)Enum.Parse(typeof(BeatenerBehaveType), sValue2);
                }
                if (kXmlElement1.HasAttribute("Wave"))
                {
                    kBeatingBehaveValue.m_sWave = kXmlElement1.GetAttribute("Wave");
                }
                if (kXmlElement1.HasAttribute("BuffID"))
                {
                    string sBuffID = kXmlElement1.GetAttribute("BuffID");
                    kBeatingBehaveValue.m_aBuffID = ValueParser.ConvertStringToUInt(sBuffID);
                }
                if (kXmlElement1.HasAttribute("BuffBeatenerSchoolType"))
                {
                    string sValue = kXmlElement1.GetAttribute("BuffBeatenerSchoolType");
                    // School types are split on commas without trimming.
                    kBeatingBehaveValue.m_aBuffBeatenerSchoolType = new List<string>(sValue.Split(','));
                }
                if (kXmlElement1.HasAttribute("BuffRate"))
                {
                    sValue2 = kXmlElement1.GetAttribute("BuffRate");
                    kBeatingBehaveValue.m_fBuffRate = float.Parse(sValue2);
                }
                if (kXmlElement1.HasAttribute("BeatenerSequenceOperate"))
                {
                    sValue2 = kXmlElement1.GetAttribute("BeatenerSequenceOperate");
                    kBeatingBehaveValue.m_eBeatenerSequenceSpeedOperateType 
                        = (SequenceSpeedOperateType)Enum.Parse(typeof(SequenceSpeedOperateType), sValue2);
                }
                if(kXmlElement1.HasAttribute("BeatingExplodeEffectType"))
                {
                    kBeatingBehaveValue.m_sBeatingExplodeEffectType = kXmlElement1.GetAttribute("BeatingExplodeEffectType");
                }
                if (kXmlElement1.HasAttribute("CritBeatingExplodeEffectType"))
                {
                    kBeatingBehaveValue.m_sCritBeatingExplodeEffectType = kXmlElement1.GetAttribute("CritBeatingExplodeEffectType");
                }
            }

            // Only direct children are scanned. Elements other than Event and Particle are passed
            // over here, since BeatingBehave and Light are read separately.
            foreach (XmlNode kXmlNode1 in kXmlElement.ChildNodes)
            {

                kXmlElement1 = kXmlNode1 as XmlElement;
                if (kXmlElement1 != null)
                {
                    if (kXmlElement1.Name.Equals("Event"))
                    {
                        SequenceEvent kSequenceEvent = new SequenceEvent();
                        // The contents are read before the time is set, which is fine because
                        // ReadSequenceEvent never touches m_fTime. Unlike Init, a GameObject event
                        // also accepts %Landing%, and each marker goes to AddSequenceEvent with
                        // its timing instead of into a fixed slot.
                        ReadSequenceEvent(kSequenceEvent, kXmlElement1);
                        string sTime = kXmlElement1.GetAttribute("Time");

                        if (sTime.ToLower() == ("%Begin%".ToLower()))
                        {
                            kSequenceEvent.m_fTime = 0;
                            kGameObjectValue.AddSequenceEvent(SequenceEventTiming.BEGIN, kSequenceEvent);
                        }
                        else if (sTime.ToLower() == ("%End%".ToLower()))
                        {
                            kSequenceEvent.m_fTime = -1;
                            kGameObjectValue.AddSequenceEvent(SequenceEventTiming.END, kSequenceEvent);
                        }
                        else if (sTime.ToLower() == ("%TimeOver%".ToLower()))
                        {
                            kSequenceEvent.m_fTime = -1;
                            kGameObjectValue.AddSequenceEvent(
                                SequenceEventTiming.TIME_OVER, kSequenceEvent);
                        }
                        else if (sTime.ToLower() == ("%Landing%".ToLower()))
                        {
                            kSequenceEvent.m_fTime = -1;
                            kGameObjectValue.AddSequenceEvent(
                                SequenceEventTiming.LANDING, kSequenceEvent);
                        }
                        else
                        {
                            // A numeric time goes to the float overload of AddSequenceEvent. A
                            // non-numeric, non-marker Time throws here.
                            kSequenceEvent.m_fTime = float.Parse(sTime);
                            kGameObjectValue.AddSequenceEvent
                                (kSequenceEvent.m_fTime, kSequenceEvent);
                        }
                    }
                    else if (kXmlElement1.Name.Equals("Particle"))
                    {
                        // The particle list is created lazily, so it stays null for a GameObject
                        // with no Particle children.
                        if (kGameObjectValue.m_kParticleList == null)
                        {
                            kGameObjectValue.m_kParticleList = new List<ParticleDefine>();
                        }
                        ParticleDefine kParticleValue;
                        kParticleValue = new ParticleDefine();
                        kParticleValue.Name = kXmlElement1.GetAttribute("Name");
                        if (kXmlElement1.HasAttribute("EmissionRate"))
                        {
                            // Name is read even when absent; EmissionRate is optional.
                            kParticleValue.EmissionRate = float.Parse(kXmlElement1.GetAttribute("EmissionRate"));
                        }
                        kGameObjectValue.m_kParticleList.Add(kParticleValue);
                    }
                }
            }

            kXmlElement1 = kXmlElement["Light"];
            if (kXmlElement1 != null)
            {
                // Having a Light child switches the light type to NODE, even when the child has no
                // attributes.
                kGameObjectValue.m_eLightType = GameObjectLightType.NODE;
                if (kXmlElement1.HasAttribute("Color"))
                {
                    string sValue3 = kXmlElement1.GetAttribute("Color");
                    kGameObjectValue.m_kLightColor = ValueParser.ConvertStringToColor(sValue3);
                }
                if (kXmlElement1.HasAttribute("Intensity"))
                {
                    string sValue3 = kXmlElement1.GetAttribute("Intensity");
                    kGameObjectValue.m_fLightIntensity = float.Parse(sValue3);
                }

            }

            if (kXmlElement.HasAttribute("CheckRegion"))
            {
                // bool.Parse throws unless the value is "true" or "false" in any case.
                kGameObjectValue.m_bCheckRegion = bool.Parse(kXmlElement.GetAttribute("CheckRegion"));
            }

            return kGameObjectValue;
        }
        public SequenceValue GetSequenceValue(string sName, Entity  kEntity)
        {
            // A null entity logs an error naming the requested sequence and returns null.
            // Otherwise the entity's data and its runtime type, not the declared Entity type,
            // drive the lookup.
            if(kEntity == null)
            {
                Debug.LogError(string.Format("获取Sequence{0}时实体为空", sName));
                return null;
            }
            SequenceValue kSequenceValue = GetSequenceValue(sName, kEntity.Data, kEntity.GetType());
            return kSequenceValue;
        }


        public SequenceValue GetSequenceValue(string sName, EntityData kEntityData,System.Type kEntityType)
        {
            // A name Init never stored returns null. Otherwise the choice among that name's
            // variants is left to SequenceSenderValue.GetEligibleSequenceValue, given the entity
            // data and type.
            if (m_kSequenceValueTable.ContainsKey(sName)) 
            {
                var kSequenceValueTable = m_kSequenceValueTable[sName];
                SequenceValue kSequenceValue = SequenceSenderValue.GetEligibleSequenceValue
                    <SequenceValue>(kSequenceValueTable, kEntityData, kEntityType);
                return kSequenceValue;
            }
            return null;
        }

        
    }
}
