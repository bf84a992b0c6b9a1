/*
 * Builds the recharge window and keeps it updated. Start looks up the VIP table and the UI nodes,
 * wires the close, VIP and deposit buttons, fills the gold and VIP labels, subscribes to player
 * attribute changes, loads a UI effect and then calls BeginUi. The deposit buttons only show a
 * fixed toast and send no purchase. AttributeChanged re-runs SetRechargeInfo and SetStats when VIP
 * level, VIP experience or gold change. OnDestroy removes that handler.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    public class UIRecharge : UILogicBase
    {
        public static string assetUrl = "UI/UIChongzhi.zwres";

        private VipTable mVipTable;

        private Transform mPanelDeposit;

        /// <summary>
        /// VIP levels below this value show the experience still needed and the next level's name.
        /// At or above it, both labels are hidden.
        /// </summary>
        private uint mTopLevel = 11;

		/// <summary>
		/// Effect instance set by the LoadEffect callback. While it is null, Start requests a load.
		/// </summary>
		GameObject m_kEffect;


        protected override void OnShow()
        {

            base.OnShow();
        }
        void Start()
        {
            ChangeUi(typeof(UIRecharge));

			mVipTable = Singleton<DataTableMgr>.Instance.GetDataTable<VipTable>(DataTableName.VIP_TABLE);
            mPanelDeposit = transform.FindChild("Camera/Anchor/Panel_VIPlibao");

            // CloseUi is called only when IsOpen reports this window as open.
            UIEventListener.Get(transform.FindChild("Camera/Anchor/Panel_Di/Image Button").gameObject).onClick = (go) => {
                if (UIMgr.instance.IsOpen<UIRecharge>())
                {
                    UIMgr.instance.CloseUi<UIRecharge>();
                }
            };

            GameObject ImageButton = transform.FindChild("Camera/Anchor/Panel_Shang/Sprite_Di/Button").gameObject;
            ImageButton.AddComponent<PlaySoundEffect>();
            UIEventListener.Get(ImageButton).onClick = (go) => {
                if (!UIMgr.instance.IsOpen<UIVip>())
                {
                    UIMgr.instance.ShowUi<UIVip>();
                }
            };
            // The loop wires buttons GameObject1 to GameObject8 under the deposit panel. The
            // length check skips any index past the array, so all eight get a handler here. Every
            // handler shows the same toast whatever its price.
            string[] priceNode = new string[]{"100" ,"200","500","1000","2000","5000","10000","30000"};
            for (int i = 1; i <= 8; i++)
            {
                if (i <= priceNode.Length)
                {
                    string priceString = priceNode[i - 1];
                    UIEventListener.Get(mPanelDeposit.FindChild("GameObject" + i + "/Button").gameObject).onClick = (go) =>
                    {
                        UIMgr.instance.ShowToast("充值系统暂未开放。");
                    };
                }
            }
            UIEventListener.Get(transform.FindChild("Camera/Anchor/Panel_Yeqian/Sprite_Toumingdikuang/Button").gameObject).onClick = (go) =>
            {
                UIMgr.instance.ShowToast("充值系统暂未开放。");
            };
            // Both setters run once here to fill the labels. After that, AttributeChanged keeps
            // them current.
            SetStats();
            SetRechargeInfo();

			// Paired with the removal in OnDestroy.
			GameClient.Instance.SelfPlayer.Data.OnAttributeChanged += AttributeChanged;
            // The effect is requested only while no instance is held. The callback stores it,
            // resets its scale and activates it.
            if (m_kEffect == null)
            {
                LoadEffect(GameConfig.EFFECT_CHONGZHI, transform.FindChild("Camera/Anchor/Panel_Yeqian/Sprite_Toumingdikuang/Effect_UI_ChongZhi_Root_001").gameObject, (go) => {
                    m_kEffect = go;
                    m_kEffect.transform.localScale = Vector3.one;
                    m_kEffect.SetActive(true);
                });
            }
            BeginUi(gameObject);
        }

        private void SetStats()
        {
            PlayerData data = GameClient.Instance.SelfPlayer.Data;

            // Gold is read as a ulong and formatted through ProduceLargeNumberString.
            transform.FindChild("Camera/Anchor/Panel_Di/GameObject_Jinyuanbao/Sprite_Jinbi_Di/Label").GetComponent<UILabel>().text = MiscUtils.ProduceLargeNumberString(data.GetAttribute("gold").AttributeValue.AsULong());
        }

        private void SetRechargeInfo()
        {
            uint level = GameClient.Instance.SelfPlayer.Data.GetAttribute("viplevel").AttributeValue.AsUInt();
            uint vipExperiencePoint = GameClient.Instance.SelfPlayer.Data.GetAttribute("vipexp").AttributeValue.AsUInt();
            transform.FindChild("Camera/Anchor/Panel_Shang/Sprite_Di/Sprite_Vip/Label").GetComponent<UILabel>().text = level.ToString();
            if (level < mTopLevel)
            {
                // Shows the next level's Exp minus the current VIP experience. Example: at level 3
                // with 500 experience, and 2000 Exp for level 4, the label shows 1500. The
                // subtraction is unsigned, so the value is meaningful only while experience is at
                // most the next level's Exp.
                transform.FindChild("Camera/Anchor/Panel_Shang/Sprite_Di/Label_1/Label").GetComponent<UILabel>().text = (mVipTable.GetVipDef(level + 1).Exp - vipExperiencePoint).ToString();
                transform.FindChild("Camera/Anchor/Panel_Shang/Sprite_Di/Label_2/Label").GetComponent<UILabel>().text = "VIP" + (level + 1).ToString();
            }
            else
            {
                // At the top level, both next-level label groups are hidden instead.
                transform.FindChild("Camera/Anchor/Panel_Shang/Sprite_Di/Label_1").gameObject.SetActive(false);
                transform.FindChild("Camera/Anchor/Panel_Shang/Sprite_Di/Label_2").gameObject.SetActive(false);
            }
            // The red dot on the VIP button follows VipMgr.HasMessage().
            transform.FindChild("Camera/Anchor/Panel_Shang/Sprite_Di/Button/Background/Sprite_Hongdian").gameObject.SetActive(Singleton<VipMgr>.Instance.HasMessage());
        }

		private void AttributeChanged(DynamicAttribute attribute, Variable preVariable)
		{
			string name = attribute.GetAttributeName ();
			
			// A gold change refreshes both panels. VIP level and VIP experience refresh only the
			// VIP panel. Other attributes are ignored.
			switch (name) {
			case "viplevel":
				SetRechargeInfo ();
				break;
			case "vipexp":
				SetRechargeInfo ();
				break;
			case "gold":
				SetRechargeInfo ();
				SetStats ();
				break;
			}		
		}

        void OnDestroy()
        {
            // SelfPlayer may be null at teardown, so the handler is removed only when the player
            // exists.
            if (GameClient.Instance.SelfPlayer != null)
            {
                GameClient.Instance.SelfPlayer.Data.OnAttributeChanged -= AttributeChanged;
            }
        }
    }
}
