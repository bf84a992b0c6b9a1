/*
 * Runs the in-dungeon HUD for the activity. In a COMMON instance it shows survivor and remaining
 * counters, a 3-2-1-GO countdown that starts the challenge, and brief wave or boss banners, all
 * driven by events on the ActivityGuChenNiXi object. Start subscribes and OnDestroy unsubscribes
 * under the same FuBenType.COMMON check, so the pair stays balanced while the type is unchanged.
 * Every frame, Update counts entities in the LEFT and RIGHT camera regions and shows up to five
 * pooled edge arrows per side. The counts come from the activity in COMMON mode and from
 * GameClient otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
namespace AssemblyCSharp
{
	public class UIZombieRevange : UILogicBase
	{
		private UnityEngine.Transform m_kRightArrow;
		private UnityEngine.Transform m_kLeftArrow;
		/// <summary>
		/// Clone pools for each side. They only grow, up to MAX_ARROW_SIZE, and surplus clones are
		/// hidden rather than destroyed.
		/// </summary>
		private List<UnityEngine.Transform> m_aLeftArrow = new List<UnityEngine.Transform>();
		private List<UnityEngine.Transform> m_aRightArrow = new List<UnityEngine.Transform>();
		private const float ARROW_HEIGHT = 50f; // 箭头的高度
		/// <summary>
		/// With the cap of five in Update, indices stay 0 to 4, so every arrow lands in layer 0 of
		/// InstanceArrow's layout.
		/// </summary>
		private const int ONE_LAYER_ARROW_SIZE = 10; // 一层显示的箭头数量
		private const int MAX_ARROW_SIZE = 5; // 最大显示
		private UILabel m_kZombieSurviveLabel;
		private UILabel m_kZombieLeftLabel;
		private UILabel m_kTimeCounterLabel;
		private UnityEngine.Transform m_kNextWave;
		private UnityEngine.Transform m_kTerminal;
		private UnityEngine.Transform m_kGo;
		private ActivityGuChenNiXi m_kActivityGuChenNiXi;
		/// <summary>
		/// Skipped outside COMMON, where Start neither subscribed nor assigned
		/// m_kActivityGuChenNiXi, which stays null.
		/// </summary>
		void OnDestroy()
		{
			if(GameClient.Instance.m_kFuBenType == FuBenType.COMMON)
			{
			m_kActivityGuChenNiXi.m_dZombieSurvive -= HandleZombieSurvive;
			m_kActivityGuChenNiXi.m_dKillZombie -= HandleZombieLeftSizeChange;
			m_kActivityGuChenNiXi.m_dNextWave -= HandleNextWave;
			m_kActivityGuChenNiXi.m_dDungeonOver -= HandleDungeonOver;
		}
		}
		void Start()
		{
			m_kRightArrow = GetNodeInUniqueLeafNodeName("Anchor_Right/Sprite_Jiantou");
			m_kLeftArrow = GetNodeInUniqueLeafNodeName("Anchor_Left/Sprite_Jiantou");
			// Everything below, including the countdown, runs only in COMMON instances. Otherwise
			// the label and banner fields stay null.
			if(GameClient.Instance.m_kFuBenType == FuBenType.COMMON)
			{
			GetNodeInUniqueLeafNodeName("Sprite_Shengyu").gameObject.SetActive(true);
			GetNodeInUniqueLeafNodeName("Sprite_Chuangru").gameObject.SetActive(true);
			m_kTimeCounterLabel = GetNodeInUniqueLeafNodeName("Label_Daojishi").GetComponent<UILabel>();
			m_kGo = GetNodeInUniqueLeafNodeName("Sprite_Go");
			// Loads the GO effect under a child of Sprite_Go and activates it in the callback.
			// CountDown shows and hides Sprite_Go itself.
			LoadEffect(GameConfig.EFFECT_PVP_GO, m_kGo.FindChild("Effect_UI_ZiTi_Root_002").gameObject, (UnityEngine.GameObject go) =>
			           {
				go.SetActive(true);
			});
			m_kNextWave = GetNodeInUniqueLeafNodeName("Sprite_Xiayibo");
			m_kTerminal = GetNodeInUniqueLeafNodeName("Sprite_Boss");
			m_kZombieSurviveLabel = GetNodeInUniqueLeafNodeName("Label_Shengyu").GetComponent<UILabel>();
			m_kZombieSurviveLabel.transform.gameObject.SetActive(true);
			m_kZombieLeftLabel = GetNodeInUniqueLeafNodeName("Label_Chuangru").GetComponent<UILabel>();
			m_kZombieLeftLabel.transform.gameObject.SetActive(true);
			m_kActivityGuChenNiXi = Singleton<ActivityMgr>.Instance.GetActivity(ActivityID.GuChenNiXi) as ActivityGuChenNiXi;
			m_kActivityGuChenNiXi.m_dZombieSurvive += HandleZombieSurvive;
			m_kActivityGuChenNiXi.m_dKillZombie += HandleZombieLeftSizeChange;
			m_kActivityGuChenNiXi.m_dNextWave += HandleNextWave;
			m_kActivityGuChenNiXi.m_dDungeonOver += HandleDungeonOver;
			// Seeds the labels with the current values. The event handlers refresh them after
			// that.
			m_kZombieSurviveLabel.text = m_kActivityGuChenNiXi.m_nSurviveZombieSize.ToString();
			m_kZombieLeftLabel.text = m_kActivityGuChenNiXi.m_nLeftZombieSize.ToString();
			UnityEngine.Transform kDivider = GetNodeInUniqueLeafNodeName("Label_Xiexian");
			kDivider.gameObject.SetActive(true);
			transform.FindChild("Camera/Anchor_Left/Panel_TuoGuan/Toggle").gameObject.SetActive (false);

			// Shows 3, 2 and 1 for one second each, then GO for one second. HandleChallengeStart
			// runs about four seconds after Start.
			StartCoroutine(CountDown(3, 1f));
		}
		}
		/// <summary>
		/// Counts down by starting a fresh coroutine with nNumber - 1 after each wait instead of
		/// looping. At 0 it shows GO, waits once more, starts the challenge and hides GO. Negative
		/// input does nothing.
		/// </summary>
		private IEnumerator CountDown(int nNumber, float fInterval)
		{
			if (nNumber == 0)
			{
				SoundManager.instance.PlaySoundEffect("GOGuideSound");
				m_kTimeCounterLabel.gameObject.SetActive(false);
				m_kGo.gameObject.SetActive(true);
				yield return new UnityEngine.WaitForSeconds(fInterval);
				Singleton<ActivityMgr>.Instance.HandleChallengeStart();
				m_kGo.gameObject.SetActive(false);
			}
			else if (nNumber > 0)
			{
				SoundManager.instance.PlaySoundEffect("Daojishi");
				m_kTimeCounterLabel.gameObject.SetActive(true);
				m_kGo.gameObject.SetActive(false);
				m_kTimeCounterLabel.text = nNumber.ToString();
				yield return new UnityEngine.WaitForSeconds(fInterval);
				StartCoroutine(CountDown(nNumber - 1, fInterval));
			}
		}
		/// <summary>
		/// Refreshes both labels, whereas a kill event refreshes only the remaining count.
		/// </summary>
		private void HandleZombieSurvive()
		{
			m_kZombieSurviveLabel.text = m_kActivityGuChenNiXi.m_nSurviveZombieSize.ToString();
			m_kZombieLeftLabel.text = m_kActivityGuChenNiXi.m_nLeftZombieSize.ToString();
		}

		private void HandleDungeonOver()
		{
			GetNodeInUniqueLeafNodeName("Panel_Guchen").gameObject.SetActive(false);
		}
		private void HandleNextWave(bool bTerminate)
		{
			// Shows the boss banner when bTerminate is true and the next-wave banner otherwise,
			// each for one second. If two calls land within that second, the first coroutine to
			// finish hides the node early.
			if(bTerminate)
			{
				StartCoroutine(VisibleUIInTime(m_kTerminal, 1f));
			}
			else
			{
				StartCoroutine(VisibleUIInTime(m_kNextWave, 1f));
			}
		}
		private  IEnumerator VisibleUIInTime(UnityEngine.Transform kNode, float fTime)
		{
			kNode.gameObject.SetActive(true);
			yield return new UnityEngine.WaitForSeconds(fTime);
			kNode.gameObject.SetActive(false);
		}
		private void HandleZombieLeftSizeChange()
		{
			m_kZombieLeftLabel.text = m_kActivityGuChenNiXi.m_nLeftZombieSize.ToString();
		}
		void Update()
		{
			int curLayerArrowSize = 0;
			if(GameClient.Instance.m_kFuBenType == FuBenType.COMMON)
			{
				// Outside COMMON the activity reference is null, so the count comes from
				// GameClient's table instead.
				curLayerArrowSize = m_kActivityGuChenNiXi.m_kEntityRelativeToCameraRegionTypeTable[RelativeToCameraRegionType.LEFT].Count;
			}
			else
			{
				curLayerArrowSize = GameClient.Instance.m_kEntityRelativeToCameraRegionTypeTable[RelativeToCameraRegionType.LEFT].Count;
			}
			if (curLayerArrowSize > MAX_ARROW_SIZE)
			{
				curLayerArrowSize = MAX_ARROW_SIZE; // 对于左右箭头最大就是5个
			}
			// Clones are added here and never removed, so each pool holds as many arrows as the
			// largest capped count seen so far.
			if (m_aLeftArrow.Count < curLayerArrowSize)
			{
				for (int i = m_aLeftArrow.Count; i < curLayerArrowSize; ++i)
				{
					var kInstanceObject = InstanceArrow(i, m_kLeftArrow.gameObject);
					m_aLeftArrow.Add(kInstanceObject.transform); // 保存引用
				}
			}
			// 设置可视性
			for (int i = 0; i < m_aLeftArrow.Count; ++i)
			{
				var kInstanceArrow = m_aLeftArrow[i];
				// Only the first curLayerArrowSize arrows are shown. For example, 2 entities with
				// a pool of 4 shows indices 0 and 1 and hides 2 and 3.
				if (i < curLayerArrowSize)
				{
					kInstanceArrow.gameObject.SetActive(true);
				}
				else
				{
					kInstanceArrow.gameObject.SetActive(false);
				}
			}

			// Repeats the same steps for the right side, reusing curLayerArrowSize.
			if(GameClient.Instance.m_kFuBenType == FuBenType.COMMON)
			{
				curLayerArrowSize = m_kActivityGuChenNiXi.m_kEntityRelativeToCameraRegionTypeTable[RelativeToCameraRegionType.RIGHT].Count;
			}
			else
			{
				curLayerArrowSize = GameClient.Instance.m_kEntityRelativeToCameraRegionTypeTable[RelativeToCameraRegionType.RIGHT].Count;
			}
			if (curLayerArrowSize > MAX_ARROW_SIZE)
			{
				curLayerArrowSize = MAX_ARROW_SIZE; // 对于左右箭头最大就是5个
			}
			if (m_aRightArrow.Count < curLayerArrowSize)
			{
				for (int i = m_aRightArrow.Count; i < curLayerArrowSize; ++i)
				{
					var kInstanceObject = InstanceArrow(i, m_kRightArrow.gameObject);
					m_aRightArrow.Add(kInstanceObject.transform); // 保存引用
				}
			}
			for (int i = 0; i < m_aRightArrow.Count; ++i)
			{
				var kInstanceArrow = m_aRightArrow[i];
				if (i < curLayerArrowSize)
				{
					kInstanceArrow.gameObject.SetActive(true);
				}
				else
				{
					kInstanceArrow.gameObject.SetActive(false);
				}
			}
		}

		/// <summary>
		/// Clones the template under the same parent with its world position, rotation and scale.
		/// It then shifts the clone vertically in local space by index: odd indices go up and even
		/// ones down, so 0 gives 0, 1 gives +50, 2 gives -50, 3 gives +100 and 4 gives -100. Each
		/// further layer of ten adds 25.
		/// </summary>
		private UnityEngine.GameObject InstanceArrow(int nIndex, UnityEngine.GameObject kTemplateArrow)
		{
			var kInstanceObject = Instantiate(kTemplateArrow) as UnityEngine.GameObject;
			// 设置关系与吧template一样
			kInstanceObject.transform.parent = kTemplateArrow.transform.parent;
			kInstanceObject.transform.position = kTemplateArrow.transform.position;
			kInstanceObject.transform.eulerAngles = kTemplateArrow.transform.eulerAngles;
			kInstanceObject.transform.localScale = kTemplateArrow.transform.localScale;
			// 同一层的箭头偏移
			int nSameLayerIndex = nIndex % ONE_LAYER_ARROW_SIZE;
			// 当前箭头所在的层序
			int nLayerIndex = nIndex / ONE_LAYER_ARROW_SIZE;
			// 计算 -1 0 1 -2 2 -3 3 得到 0 1 1 2 2 3 3
			int nTmp = (nSameLayerIndex + 1) / 2;
			float fArrowOffsetY = nTmp * ARROW_HEIGHT * (nSameLayerIndex % 2 - 0.5f) * 2 + nLayerIndex * (ARROW_HEIGHT / 2);
			UnityEngine.Vector3 kInitPos = kInstanceObject.transform.localPosition;
			kInitPos.y += fArrowOffsetY;
			kInstanceObject.transform.localPosition = kInitPos;
			return kInstanceObject;
		}

	}
}
