/*
 * Drives a settings panel with two volume sliders and a hide-others toggle. Start loads their
 * values from GameSetting and HideOthers, then wires the buttons, sliders and toggle. A slider
 * change goes to SoundManager at once and is saved into GameSetting unless a mute click caused it.
 * The mute buttons switch a slider between 0 and the saved value and keep the speaker sprites in
 * step. Closing writes the slider and toggle values back before UIMgr closes the window, and the
 * role-switch and announcement buttons both close this way first.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    public class UISystemConfig : UILogicBase
    {
        #region UI加载路径
        public static string assetUrl = "UI/UIShezhi.zwres";

        #endregion
        Transform m_mainWindow;
        UISlider m_sliMusicValue;
        UISlider m_sliSoundValue;
        UIToggle m_togHideOthers;	

        /// <summary>
        /// Set by a mute click just before it writes the slider, so the onChange that write raises
        /// skips saving to GameSetting and clears the flag; the stored volume then survives for the
        /// next click to restore.
        /// </summary>
        private bool m_isMuteMusicBtn = false;

        /// <summary>
        /// Same role as m_isMuteMusicBtn, for m_sliSoundValue and SoundValue.
        /// </summary>
        private bool m_isMuteSountBtn = false;

        private void Start()
        {            
            ChangeUi(typeof(UISystemConfig));
            m_mainWindow = transform.FindChild("Camera/Anchor/Panel");
            // m_sliMusicValue comes from the Slider_YinXiao node and m_sliSoundValue from
            // Slider_YinYue; the YinYue sprite and mute handlers follow m_sliMusicValue, the
            // YinXiao ones follow m_sliSoundValue.
            m_sliMusicValue = m_mainWindow.FindChild("Slider_YinXiao").GetComponent<UISlider>();
            m_sliSoundValue = m_mainWindow.FindChild("Slider_YinYue").GetComponent<UISlider>();
            m_togHideOthers = m_mainWindow.FindChild("Toggle_1").GetComponent<UIToggle>();
            // Values are loaded before the onChange handlers are added below, so this does not
            // re-save them or call SoundManager; the sprite calls come after so the icons match
            // the loaded values.
            SetStartValue();
            SetYinXiaoSprite();
            SetYinYueSprite();
            UIEventListener.Get(m_mainWindow.FindChild("Image Button_X").gameObject).onClick += OnClose;
            UIEventListener.Get(m_mainWindow.FindChild("Image Button_QeiHuanJueSe").gameObject).onClick += OnQeiHuanJueSeClick;
            EventDelegate.Add(m_sliMusicValue.onChange, OnMusicValueChange);
            EventDelegate.Add(m_sliSoundValue.onChange, OnSoundValueChange);
            UIEventListener.Get(m_togHideOthers.gameObject).onClick += OnHideOthersCheck;
            UIEventListener.Get(m_mainWindow.FindChild("Image Button_HuiFuMoRen").gameObject).onClick += OnDefaultConfig;

            UIEventListener.Get(m_mainWindow.FindChild("GameObject_YinXiao").gameObject).onClick += OnMuteYinXiaoClick;
            UIEventListener.Get(m_mainWindow.FindChild("GameObject_YinYue").gameObject).onClick += OnMuteYinYueClick;
            // Assigned with = rather than +=, so this replaces any handler already on the button;
            // it closes this window, which saves the settings, then opens UIAnnouncement.
            UIEventListener.Get(m_mainWindow.FindChild("Image Button_Gonggao").gameObject).onClick = (GameObject go) =>
            {
                OnClose(null);
                UIMgr.instance.ShowUi<UIAnnouncement>();
            };

            BeginUi(gameObject);
        }

        /// <summary>
        /// 音效静音按钮
        /// </summary>
        /// <param name="btn">Button.</param>
        private void OnMuteYinXiaoClick(GameObject btn)
        {
            // Example: SoundValue saved as 0.7 with the slider at 0.7; a click drops the slider to
            // 0 and leaves SoundValue alone, and the next click finds 0 and restores 0.7.
            m_isMuteSountBtn = true;

            if (m_sliSoundValue.value <= 0)
            {
                m_sliSoundValue.value = Singleton<GameSetting>.Instance.SoundValue;
            }
            else
            {
                m_sliSoundValue.value = 0;
            }

            this.SetYinXiaoSprite();

            SoundManager.instance.ChangeSoundVolume(m_sliSoundValue.value);
        }

        /// <summary>
        /// 音乐静音按钮
        /// </summary>
        /// <param name="btn">Button.</param>
        private void OnMuteYinYueClick(GameObject btn)
        {
            m_isMuteMusicBtn = true;
            if (m_sliMusicValue.value <= 0)
            {
                m_sliMusicValue.value = Singleton<GameSetting>.Instance.MusicValue;
            }
            else
            {
                m_sliMusicValue.value = 0;
            }
            SetYinYueSprite();
            SoundManager.instance.SetBackgroundMusicVolume(m_sliMusicValue.value);
        }

        void SetStartValue()
        {
            m_sliMusicValue.value = Singleton<GameSetting>.Instance.MusicValue;
            m_sliSoundValue.value = Singleton<GameSetting>.Instance.SoundValue;
            m_togHideOthers.value = HideOthers.instance.IsHide;
        }

        private void PlayEffect()
        {

            SoundManager.instance.SetBackgroundMusicVolume(m_sliMusicValue.value);
            SoundManager.instance.ChangeSoundVolume(m_sliSoundValue.value);
            GameClient.Instance.p_kWorld.SetOtherPlayer(!m_togHideOthers.value);

        }

        void OnClose(GameObject btn)
        {
            // Saves the sliders as they stand, so closing while a slider is muted stores 0 as its
            // volume.
            Singleton<GameSetting>.Instance.MusicValue = m_sliMusicValue.value;
            Singleton<GameSetting>.Instance.SoundValue = m_sliSoundValue.value;
            HideOthers.instance.IsHide = m_togHideOthers.value;
            UIMgr.instance.CloseUi<UISystemConfig>();
        }

        /// <summary>
        /// 切换角色
        /// </summary>
        /// <param name="btn">Button.</param>
        void OnQeiHuanJueSeClick(GameObject btn)
        {
            // Closing first saves the settings, then the guide and combat-power windows close
            // before GameClient returns to role selection.
            OnClose(btn);
            Singleton<ZwNoviceGuideMng>.Instance.Close();
            UIMgr.instance.CloseUi<UICombatPower>();           
            GameClient.Instance.ReturnSelectRole();
        }

        void OnDefaultConfig(GameObject tog)
        {
            // The assignment expression hands 0.5 both to the slider and to SoundManager; when the
            // value actually changes, the slider's onChange also saves 0.5 into GameSetting
            // because the mute flags are clear.
            SoundManager.instance.SetBackgroundMusicVolume(m_sliMusicValue.value = 0.5f);
            SoundManager.instance.ChangeSoundVolume(m_sliSoundValue.value = 0.5f);
            m_togHideOthers.value = false;
            GameClient.Instance.p_kWorld.SetOtherPlayer(true);
        }

        private void OnMusicValueChange()
        {
            SetYinYueSprite();

            SoundManager.instance.SetBackgroundMusicVolume(m_sliMusicValue.value);

            // A mute-driven change reaches SoundManager but is not saved, so GameSetting keeps the
            // volume from before the mute.
            if (m_isMuteMusicBtn)
            {
                m_isMuteMusicBtn = false;
            }
            else
            {
                Singleton<GameSetting>.Instance.MusicValue = m_sliMusicValue.value;
            }
        }

        private void OnSoundValueChange()
        {
            SetYinXiaoSprite();

            SoundManager.instance.ChangeSoundVolume(m_sliSoundValue.value);

            if (m_isMuteSountBtn)
            {
                m_isMuteSountBtn = false;
            }
            else
            {
                Singleton<GameSetting>.Instance.SoundValue = m_sliSoundValue.value;
            }
        }

        /// <summary>
        /// 设置音乐按钮的图片
        /// </summary>
        private void SetYinYueSprite()
        {
            // At or below 0 the JingYin sprite shows and the ShengYin one hides; any positive
            // value swaps them.
            if (m_sliMusicValue.value <= 0)
            {
                m_mainWindow.FindChild("GameObject_YinYue/Sprite_JingYin_YinYue").gameObject.SetActive(true);
                m_mainWindow.FindChild("GameObject_YinYue/Sprite_ShengYin_YinYue").gameObject.SetActive(false);
            }
            else
            {
                m_mainWindow.FindChild("GameObject_YinYue/Sprite_JingYin_YinYue").gameObject.SetActive(false);
                m_mainWindow.FindChild("GameObject_YinYue/Sprite_ShengYin_YinYue").gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// 设置音效按钮的图片
        /// </summary>
        private void SetYinXiaoSprite()
        {
            if (m_sliSoundValue.value <= 0)
            {
                m_mainWindow.FindChild("GameObject_YinXiao/Sprite_JingYin_YinXiao").gameObject.SetActive(true);
                m_mainWindow.FindChild("GameObject_YinXiao/Sprite_ShengYin_YinXiao").gameObject.SetActive(false);
            }
            else
            {
                m_mainWindow.FindChild("GameObject_YinXiao/Sprite_JingYin_YinXiao").gameObject.SetActive(false);
                m_mainWindow.FindChild("GameObject_YinXiao/Sprite_ShengYin_YinXiao").gameObject.SetActive(true);
            }
        }

        void OnHideOthersCheck(GameObject tog)
        {
            // A checked toggle means hide others, so other players are shown only while it is
            // unchecked.
            GameClient.Instance.p_kWorld.SetOtherPlayer(!m_togHideOthers.value);
        }

        public void OnDestroy()
        {
            UIEventListener.Get(m_mainWindow.FindChild("Image Button_X").gameObject).onClick -= OnClose;
            UIEventListener.Get(m_togHideOthers.gameObject).onClick -= OnHideOthersCheck;
            UIEventListener.Get(m_mainWindow.FindChild("Image Button_QeiHuanJueSe").gameObject).onClick -= OnQeiHuanJueSeClick;
            EventDelegate.Remove(m_sliMusicValue.onChange, OnMusicValueChange);
            EventDelegate.Remove(m_sliSoundValue.onChange, OnSoundValueChange);
            UIEventListener.Get(m_mainWindow.FindChild("Image Button_HuiFuMoRen").gameObject).onClick -= OnDefaultConfig;
        }
    }
}
