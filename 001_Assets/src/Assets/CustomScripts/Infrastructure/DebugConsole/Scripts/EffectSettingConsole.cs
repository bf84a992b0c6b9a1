/*
 * Debug window for tuning the screen-transfer shader effect. Start seeds editable text fields from
 * the first "Default" row of the transfer effect table, and OnGUI draws them every frame. The
 * confirm button parses the text back into m_kEffectValue. It then destroys the previous test
 * entity, generates a new client entity from the entered template, places it on the player, and
 * builds a fresh TransferOrganizerProcessor between the player and that entity using the edited
 * values. m_kEntity and m_kTransferOrganizer hold the one live test pair, so each confirm replaces
 * the pair rather than adding another.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace AssemblyCSharp
{
    public class EffectSettingConsole : MonoBehaviour
    {
        Entity m_kEntity;                                                       //测试怪
        GameObject m_kTransferOrganizer;                                        //转场特效

        /// <summary>
        /// Window starts at 35% of screen width, 10 pixels down, a quarter of the screen wide and
        /// 90% tall; on 1920x1080 that is x 672, width 480, height 972.
        /// </summary>
        Rect m_kRect = new Rect(Screen.width * 0.35f, 10, Screen.width / 4, Screen.height * 0.9f);
        /// <summary>
        /// Holds a value before Start runs; Start replaces it with the table row, and the confirm
        /// button then edits this same field value member by member.
        /// </summary>
        EffectValue m_kEffectValue = new EffectValue(true);
        string m_sShaderEffectMode = string.Empty; 
        string m_sTimeLength = string.Empty;
        string m_sNoiseScale = string.Empty;
        string m_sWaveAmplitude = string.Empty;
        string m_sWaveFrequency = string.Empty;
        string m_sAlterOverlapTime = string.Empty;
        string m_sDivideSize = string.Empty;
        string m_sSliderScale = string.Empty;
        string m_sEntityTemplate = string.Empty;
        string m_sProgress = string.Empty;
        string m_sAngle = string.Empty;
        void Start()
        {
            EffectValueTable kEffectValueTable = Singleton<DataTableMgr>.Instance.GetDataTable<EffectValueTable>(
                DataTableName.TRANSFER_EFFECT_TABLE);
            m_kEffectValue = kEffectValueTable.GetEffectValue("Default")[0];
            // The mode text starts as "1" whatever mode the Default row has, so confirming without
            // editing it selects ALTER_EXPLODE.
            m_sShaderEffectMode = "1";
            m_sTimeLength = m_kEffectValue.m_fTimeLength.ToString();
            m_sNoiseScale = m_kEffectValue.m_fNoiseScale.ToString();
            m_sWaveAmplitude = m_kEffectValue.m_fWaveAmplitude.ToString();
            m_sWaveFrequency = m_kEffectValue.m_fWaveFrequency.ToString();
            m_sAlterOverlapTime = m_kEffectValue.m_fAlterOverlapTime.ToString();
            // Divide size is written as four comma-separated numbers in x,y,z,w order, the same
            // layout the confirm button splits and parses back.
            m_sDivideSize = string.Format("{0},{1},{2},{3}",m_kEffectValue.m_kDivideSize.x, m_kEffectValue.m_kDivideSize.y,m_kEffectValue.m_kDivideSize.z, 
                                          m_kEffectValue.m_kDivideSize.w);
            m_sSliderScale = m_kEffectValue.m_fSliderScale.ToString();
            m_sEntityTemplate = "03000072";
            m_sAngle = m_kEffectValue.m_fAngle.ToString();
            // Each progress entry is appended as key:value followed by a comma, and the last comma
            // is trimmed below; a table mapping 0 to 0 and 1 to 1 becomes "0:0,1:1".
            foreach (KeyValuePair<float, float> kPair in m_kEffectValue.m_kProgressTable)
            {
                m_sProgress += kPair.Key.ToString();
                m_sProgress += ":";
                m_sProgress += kPair.Value.ToString();
                m_sProgress += ",";
            }
            m_sProgress = m_sProgress.Substring(0, m_sProgress.Length - 1);
        }

        void Update()
        {
        
        }

        void OnGUI()
        {
            // GUI.Window returns the rect after any drag, so storing it keeps the window where the
            // user moved it; id 9 keeps this window apart from the other consoles' windows.
            m_kRect = GUI.Window(9, m_kRect, RefreshWindow, "特效测试");
        }

        void RefreshWindow(int nWindowID)
        {
            // The TextField style is taken from the current skin and its font size set to 15 on
            // every redraw; only the mode field is drawn with it explicitly.
            GUIStyle kGUIStyle = GUI.skin.GetStyle("TextField");
            kGUIStyle.fontSize = 15;
            GUILayout.Label("Angle:");
            m_sAngle = GUILayout.TextField(m_sAngle);
            GUILayout.Label("ShaderEffectMode:");
            m_sShaderEffectMode = GUILayout.TextField(m_sShaderEffectMode, kGUIStyle);
            GUILayout.Label("TimeLength:");
            m_sTimeLength = GUILayout.TextField(m_sTimeLength);
            GUILayout.Label("DivideSize:");
            m_sDivideSize = GUILayout.TextField(m_sDivideSize);
            GUILayout.Label("NoiseScale:");
            m_sNoiseScale = GUILayout.TextField(m_sNoiseScale);
            GUILayout.Label("WaveAmplitude:");
            m_sWaveAmplitude = GUILayout.TextField(m_sWaveAmplitude);
            GUILayout.Label("WaveFrequency:");
            m_sWaveFrequency = GUILayout.TextField(m_sWaveFrequency);
            GUILayout.Label("AlterOverlapTime:");
            m_sAlterOverlapTime = GUILayout.TextField(m_sAlterOverlapTime);
            GUILayout.Label("SliderScale");
            m_sSliderScale = GUILayout.TextField(m_sSliderScale);
            GUILayout.Label("EntityTemplate");
            m_sEntityTemplate = GUILayout.TextField(m_sEntityTemplate);
            GUILayout.Label("Progress");
            m_sProgress = GUILayout.TextField(m_sProgress);

            if (GUILayout.Button("确定"))
            {
                // Each field goes through float.Parse, so text that is not a number throws and
                // none of the later steps of this click run, including spawning.
                m_kEffectValue.m_fTimeLength = float.Parse(m_sTimeLength);
                m_kEffectValue.m_fNoiseScale = float.Parse(m_sNoiseScale);
                m_kEffectValue.m_fWaveAmplitude = float.Parse(m_sWaveAmplitude);
                m_kEffectValue.m_fWaveFrequency = float.Parse(m_sWaveFrequency);
                m_kEffectValue.m_fAngle = float.Parse(m_sAngle);
                m_kEffectValue.m_fAlterOverlapTime = float.Parse(m_sAlterOverlapTime);
                // The divide size needs at least four comma-separated parts: "1,2,3,4" gives
                // Vector4(1,2,3,4).
                string[] kDivideSize = m_sDivideSize.Split(new char[] { ',' });
                m_kEffectValue.m_kDivideSize = new Vector4(float.Parse(kDivideSize[0]), float.Parse(kDivideSize[1]), float.Parse(kDivideSize[2]), float.Parse(kDivideSize[3]));
                m_kEffectValue.m_fSliderScale = float.Parse(m_sSliderScale);
                // Progress text is key:value pairs joined by commas, e.g. "0:0,0.5:1" builds a
                // sorted table with keys 0 and 0.5; a repeated key keeps its last value, and an
                // empty field sets the table to null.
                if (m_sProgress != string.Empty)
                {
                    string[] kProgress = m_sProgress.Split(new char[] { ',' });
                    m_kEffectValue.m_kProgressTable = new SortedDictionary<float, float>();
                    foreach (string sValue in kProgress)
                    {
                        string[] kPair = sValue.Split(new char[] { ':' });
                        float fKey = float.Parse(kPair[0]);
                        float fValue = float.Parse(kPair[1]);
                        m_kEffectValue.m_kProgressTable[fKey] = fValue;
                    }
                }
                else
                {
                    m_kEffectValue.m_kProgressTable = null;
                }
                // Modes 1 to 4 map to the four ShaderEffectMode values; any other text leaves the
                // mode from the previous confirm or from the Default row.
                if (m_sShaderEffectMode == "1")
                {
                    m_kEffectValue.m_eShaderEffectMode = ShaderEffectMode.ALTER_EXPLODE;
                }
                else if (m_sShaderEffectMode == "2")
                {
                    m_kEffectValue.m_eShaderEffectMode = ShaderEffectMode.EXPLODE_ROTATE;
                }
                else if (m_sShaderEffectMode == "3")
                {
                    m_kEffectValue.m_eShaderEffectMode = ShaderEffectMode.RADIO_EXPLODE;
                }
                else if(m_sShaderEffectMode == "4")
                {
                    m_kEffectValue.m_eShaderEffectMode = ShaderEffectMode.CYLINDER_EXPLODE_ROTATE;
                }

                // Center offsets are not editable: they come from the table rows of the entered
                // template, taking the last row whose mode equals the chosen mode, or from a new
                // EffectValue(true) when no row matches.
                EffectValueTable kEffectValueTable = Singleton<DataTableMgr>.Instance.GetDataTable<EffectValueTable>(
                DataTableName.TRANSFER_EFFECT_TABLE);
                List<EffectValue> akEffectValue = kEffectValueTable.GetEffectValue(m_sEntityTemplate);
                EffectValue kDefaultEffectValue = new EffectValue(true);
                foreach (EffectValue kEffectValue in akEffectValue)
                {
                    if (kEffectValue.m_eShaderEffectMode == m_kEffectValue.m_eShaderEffectMode)
                    {
                        kDefaultEffectValue = kEffectValue;
                    }
                }
                m_kEffectValue.m_fXCenterOffset = kDefaultEffectValue.m_fXCenterOffset;
                m_kEffectValue.m_fYCenterOffset = kDefaultEffectValue.m_fYCenterOffset;
                // m_kEntity is set only inside the spawn callback, so this removes the entity from
                // the previous confirm before a new one is requested.
                if (m_kEntity != null)
                {
                    GameClient.Instance.p_kWorld.DestroyEntity(m_kEntity.p_uID);
                }
                GameClient.Instance.p_kWorld.GenerateClientEntity(m_sEntityTemplate, string.Empty, GenerateGameObjectMode.CLONE, null, null, delegate(Entity kEntity)
                {

                    // The new entity takes the player's place and direction and becomes the
                    // tracked test entity.
                    kEntity.p_kEntityObject.p_kPlace = GameClient.Instance.SelfPlayer.p_kEntityObject.p_kPlace;
                    kEntity.p_kEntityObject.p_eDirection = GameClient.Instance.SelfPlayer.p_kEntityObject.p_eDirection;
                    m_kEntity = kEntity;
                    // A monster is put into its idle sequence, and its AI is switched off when
                    // active, so it does not act while the effect plays.
                    Monster kMosnter = kEntity as Monster;
                    if (kMosnter != null)
                    {
                        kMosnter.p_kPerformerObject.PerformSequence("idle", 0.0f);
                        if (kMosnter.AICONTROLLER != null && kMosnter.AICONTROLLER.OnActive == true)
                        {
                            kMosnter.AICONTROLLER.OnActive = false;
                        }
                    }

                    // The previous organizer object is destroyed before a new one is built, so at
                    // most one transfer organizer from this console exists.
                    if (m_kTransferOrganizer != null)
                    {
                        Destroy(m_kTransferOrganizer);
                    }
                    m_kTransferOrganizer = new GameObject();
                    OrganizerProcessor kOrganizerProcessor = null;
                    // The processor links the player (m_kNode) to the spawned entity (m_kNode2)
                    // and receives the edited values; every field is assigned before Initialize is
                    // called.
                    kOrganizerProcessor = m_kTransferOrganizer.AddComponent<TransferOrganizerProcessor>() as TransferOrganizerProcessor;
                    kOrganizerProcessor.m_kNode = GameClient.Instance.SelfPlayer.p_kEntityObject.GetGameObject().transform;
                    kOrganizerProcessor.m_kNode2 = kEntity.p_kEntityObject.GetGameObject().transform;
                    kOrganizerProcessor.m_eShaderEffectMode = m_kEffectValue.m_eShaderEffectMode;
                    kOrganizerProcessor.m_fHeightOffset = 0.0f;
                    kOrganizerProcessor.m_kEffectValue = m_kEffectValue;
                    kOrganizerProcessor.Initialize();
                    kOrganizerProcessor.m_dProcessAfterTranslateReady += delegate()
                    {
                        Bounds kBound = GameObjectHelper.GetGameObjectVolume(kOrganizerProcessor.m_kNode.gameObject, kOrganizerProcessor.m_kEffectSize);
                    };

                });
            }
            GUI.DragWindow();
        }
    }
}
