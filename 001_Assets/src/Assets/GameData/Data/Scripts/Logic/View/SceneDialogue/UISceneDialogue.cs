/*
 * Plays a scripted dialogue. BeginSlideSentence takes an array of SceneSentence and an optional
 * completion callback. Each SlideSentence call shows the sentence at the current index and then
 * advances the index. A sentence appears as a voiceover over a mask panel, as a player line with
 * the player's name and card sprite, or as an NPC line with the speaker's name and an optional
 * image. The text is typed out by the label's AutoType. Sentences with a positive m_fTime advance
 * through a coroutine; the others advance on click. Past the last sentence, the callback runs once
 * and the Camera node is hidden.
 */
using System;
using UnityEngine;

namespace AssemblyCSharp
{
	public class UISceneDialogue : UILogicBase
	{
		public static string assetUrl = "UI/UIDialogue.zwres";

		public UISceneDialogue()
		{
		}

        /// <summary>
        /// Shows or hides the whole dialogue by toggling the node named Camera.
        /// </summary>
        public void SetVisible(bool bVisible)
        {
            Transform kCamera = GetNodeInUniqueLeafNodeName("Camera");
            kCamera.active = bVisible;
        }

		private void Start()
		{
			// The dialogue stays hidden until BeginSlideSentence shows the first sentence.
			SetVisible (false);

			// Outside the world whose ID equals NOVICE_DUNGEON_ID, the dialog box and the
			// fullscreen mask each get a screen-covering collider that routes clicks to OnClick.
			// In that world, no click handlers are attached here.
			if (GameClient.Instance.p_kWorld.p_uWorldID != GlobalVars.NOVICE_DUNGEON_ID) {
				Transform kSpDialogBox = GetNodeInUniqueLeafNodeName ("Sp_DialogBox");
				BoxCollider kSpDialogBoxCollider = NGUITools.AddWidgetCollider (kSpDialogBox.gameObject);
				// Example: on a 1280x720 screen the collider is 2560x1440, centred at (0, 360,
				// -10). Screen.height / 2 is integer division, done before the float cast.
				kSpDialogBoxCollider.size = new Vector3 ((float)Screen.width * 2, (float)Screen.height * 2, 0);
				kSpDialogBoxCollider.center = new Vector3 (0f, (float)(Screen.height / 2), -10.0f);
				UIEventListener.Get (kSpDialogBox.gameObject).onClick += OnClick;
				
				kSpDialogBox = GetNodeInUniqueLeafNodeName ("Sp_FullscreenMask");
				kSpDialogBoxCollider = NGUITools.AddWidgetCollider (kSpDialogBox.gameObject);
				kSpDialogBoxCollider.size = new Vector3 ((float)Screen.width * 2, (float)Screen.height * 2, 0);
				kSpDialogBoxCollider.center = new Vector3 (0f, (float)(Screen.height / 2), -10.0f);
				UIEventListener.Get (kSpDialogBox.gameObject).onClick += OnClick;
			}
		}

		SceneSentence[] m_aCurrentSceneSentence;
		System.Action m_dOnScenarioOver;
		public void BeginSlideSentence(object[] param)
		{
			// param[0] should be a SceneSentence[] and param[1] a System.Action or null. The as
			// casts yield null for any other type.
			m_aCurrentSceneSentence = param [0] as SceneSentence[];
			// Resetting the index and AutoType starts the new script from its first sentence.
			m_nSentenceIndex = 0;
			m_kAutoType = null;

			m_dOnScenarioOver = param [1] as System.Action; 
			SlideSentence ();
		}

		int m_nSentenceIndex;
		AutoType m_kAutoType;
		SceneSentence m_kSceneSentence;
		void SlideSentence()
		{
			// After the last sentence, the callback is cleared once it has run, so a later click
			// or timer past the end does not fire it again.
			if (m_nSentenceIndex >= m_aCurrentSceneSentence.Length)
			{
				if (null != m_dOnScenarioOver)
				{
					m_dOnScenarioOver ();
					m_dOnScenarioOver = null;
				}
				SetVisible (false);

				return;
			}
			else
			{
                SetVisible (true);
			}

			SceneSentence kSentence = m_aCurrentSceneSentence [m_nSentenceIndex];

			// Kept so OnClick can check whether the current sentence is timed.
			m_kSceneSentence = kSentence;

			// A timed sentence schedules the next SlideSentence after m_fTime seconds, whatever
			// the typing progress.
			if (m_kSceneSentence.m_fTime > 0.0f)
			{
				StartCoroutine (SlideInTime (m_kSceneSentence.m_fTime));
			}

			// The speaker string picks the layout. Exactly "voiceover" uses the mask panel,
			// exactly "player" uses the player box, and any other value is shown as an NPC name.
			if (kSentence.Speaker == "voiceover")
			{
				Transform kPanDuiHuaKuang = GetNodeInUniqueLeafNodeName("Pan_DuiHuaKuang");
				kPanDuiHuaKuang.active = false;

				Transform kPanMengBan = GetNodeInUniqueLeafNodeName("Pan_MengBan");
				kPanMengBan.active = true;
				
				Transform kLabVoiceover = GetNodeInUniqueLeafNodeName(kPanMengBan, "Lab_Voiceover");
				UILabel kLabVoiceover_UILabel = kLabVoiceover.GetComponent<UILabel>();
				// The label is cleared before AutoType.Reset starts typing the new content.
				kLabVoiceover_UILabel.text = string.Empty;
				
				m_kAutoType = kLabVoiceover_UILabel.gameObject.GetComponent<AutoType>();
				m_kAutoType.Reset (kSentence.Content);
			}
			else
			{
                Transform kPanMengBan = GetNodeInUniqueLeafNodeName("Pan_MengBan");
                kPanMengBan.active = false;

				Transform kPanDuiHuaKuang = GetNodeInUniqueLeafNodeName("Pan_DuiHuaKuang");
                kPanDuiHuaKuang.active = true;

				if (kSentence.Speaker == "player")
				{
					Transform kDialoguePlayer = GetNodeInUniqueLeafNodeName(kPanDuiHuaKuang, "Dialogue_NPC");
					kDialoguePlayer.active = false;

					kDialoguePlayer = GetNodeInUniqueLeafNodeName(kPanDuiHuaKuang, "Dialogue_Player");
					kDialoguePlayer.active = true;
					
					Transform kLabPlayerName = GetNodeInUniqueLeafNodeName(kDialoguePlayer, "Lab_PlayerName");
					UILabel kLabPlayerNameUILabel = kLabPlayerName.GetComponent<UILabel>();
					kLabPlayerNameUILabel.text = GameClient.Instance.SelfPlayer.Data.Name;

					Transform kLabDialogue = GetNodeInUniqueLeafNodeName(kDialoguePlayer, "Lab_Dialogue");
					UILabel kLabDialogueUILabel = kLabDialogue.GetComponent<UILabel>();
					kLabDialogueUILabel.text = string.Empty;

					Transform kSpPlayerImage = GetNodeInUniqueLeafNodeName(kDialoguePlayer, "Sp_PlayerImage");
					UISprite kSpPlayerImageUISprite = kSpPlayerImage.GetComponent<UISprite>();
					kSpPlayerImageUISprite.spriteName = GameClient.Instance.SelfPlayer.p_kEntityTemplate.m_sCard;

					m_kAutoType = kLabDialogueUILabel.gameObject.GetComponent<AutoType>();
					m_kAutoType.Reset (kSentence.Content);
				}
				else
				{
					Transform kDialoguePlayer = GetNodeInUniqueLeafNodeName(kPanDuiHuaKuang, "Dialogue_Player");
					kDialoguePlayer.active = false;
					
					kDialoguePlayer = GetNodeInUniqueLeafNodeName(kPanDuiHuaKuang, "Dialogue_NPC");
					kDialoguePlayer.active = true;
					
					Transform kLabNPCName = GetNodeInUniqueLeafNodeName(kDialoguePlayer, "Lab_NPCName");
					UILabel kLabNPCNameUILabel = kLabNPCName.GetComponent<UILabel>();
					kLabNPCNameUILabel.text = kSentence.Speaker;

                    Transform kSpNPCImage = GetNodeInUniqueLeafNodeName(kDialoguePlayer, "Sp_NPCImage");
                    // A null image name hides the NPC sprite. The sprite name is assigned either
                    // way.
                    if (kSentence.m_sImageName == null)
                    {
                        kSpNPCImage.gameObject.SetActive(false);
                    }
                    else
                    {
                        kSpNPCImage.gameObject.SetActive(true);
                    }
					UISprite kSpPlayerImageUISprite = kSpNPCImage.GetComponent<UISprite>();
					kSpPlayerImageUISprite.spriteName = kSentence.m_sImageName;

					Transform kLabDialogue = GetNodeInUniqueLeafNodeName(kDialoguePlayer, "Lab_Dialogue");
					kLabNPCNameUILabel = kLabDialogue.GetComponent<UILabel>();
					kLabNPCNameUILabel.text = string.Empty;
					
					m_kAutoType = kLabNPCNameUILabel.gameObject.GetComponent<AutoType>();
					m_kAutoType.Reset (kSentence.Content);
				}

				// A sound is played only for player and NPC lines, after the name passes through
				// ReplaceSoundNameOnPC.
				if (null != kSentence.m_sWave) {
					string SoundIDOnPC = SoundManager.ReplaceSoundNameOnPC (kSentence.m_sWave);
					SoundManager.instance.PlaySoundEffect (SoundIDOnPC, false);
				}
			}
			// The index advances after setup, so it always points at the next sentence to show.
			m_nSentenceIndex ++;
		}

		System.Collections.IEnumerator SlideInTime(float fTime)
		{
			yield return new UnityEngine.WaitForSeconds(fTime);
			SlideSentence ();
		}

		void OnClick(UnityEngine.GameObject go)
		{
			// Clicks are ignored on timed sentences, because their coroutine advances them.
			if (m_kSceneSentence.m_fTime > 0.0f)
			{
				return;
			}

			// A click during typing finishes the text at once. A click after typing has ended
			// moves to the next sentence.
			if (!m_kAutoType.BeOver ())
			{
				m_kAutoType.Over();
			}
			else
			{
				SlideSentence ();
			}
		}
	}
}
