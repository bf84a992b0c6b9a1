using System;
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
	/// <summary>
	/// 游戏对象定义
	/// </summary>
	public class GameObjectDefine
	{
		/// <summary>
		/// 偏移
		/// </summary>
		public Vector3 m_kOffset = Vector3.zero;

		/// <summary>
		/// 缩放
		/// </summary>
		public Vector3 m_kScale = Vector3.one;

		/// <summary>
		/// 碰撞体积大小
		/// </summary>
		public Vector3 m_kColliderSize = Vector3.zero;

		/// <summary>
		/// 碰撞类型
		/// </summary>
		public GameObjectCollideType m_eGameObjectCollideType;

		/// <summary>
		/// 碰撞周期
		/// </summary>
		public float m_fCollidePeriod;

		/// <summary>
		/// 资源路径(目前只对Model有效)
		/// </summary>
		public string m_sResource = String.Empty;

		/// <summary>
		/// 动画速率(目前只对Model有效)
		/// </summary>
		public float m_fSpeed = 1.0f;

		/// <summary>
		/// 生命周期
		/// </summary>
		public float m_fLifeTime;

		/// <summary>
		/// 生命周期类型
		/// </summary>
		public GameObjectLifeTimeLenthType m_eGameObjectLifeTimeLenthType = GameObjectLifeTimeLenthType.LIFE_TIME_LENGTH;

		/// <summary>
		///  淡出时长
		/// </summary>
		public float m_fFadeTimeLength;
		
		/// <summary>
		/// 运动速度
		/// </summary>
		public Vector3 m_kVelocity = Vector3.zero;
		
		/// <summary>
		/// 绑定节点类型：为空时，将在世界坐标系内生成对应GameObject
		/// </summary>
		public BindNodeType m_eBindNodeType;
		
		/// <summary>
		/// 接受撞击后的受力类型
		/// </summary>
		public ForceType m_eForceType;
		
		/// <summary>
		/// 生成光源的类型
		/// </summary>
		public GameObjectLightType m_eLightType;
		
		/// <summary>
		/// 击退值
		/// </summary>
		public BeatingBehaveValue m_kBeatingBehaveValue = new BeatingBehaveValue();

		/// <summary>
		/// 光源颜色
		/// </summary>
		public Color m_kLightColor = Color.white;

		/// <summary>
		/// 光源强度
		/// </summary>
		public float m_fLightIntensity = 1.0f;
		
		/// <summary>
		/// 定时处理特效元素
		/// </summary>
		public Dictionary<SequenceEventTiming, List<SequenceEvent>> m_kTimingSequenceEventTable = new Dictionary<SequenceEventTiming, List<SequenceEvent>>();
		/// <summary>
		/// SortedDictionary keeps the time keys ascending, so enumeration visits events in time
		/// order. Float keys match exactly, so 0.1f and 0.10000001f become separate entries.
		/// </summary>
		public SortedDictionary<float, List<SequenceEvent>> m_kTimeSequenceEventTable = new SortedDictionary<float, List<SequenceEvent>>();

		/// <summary>
		/// 特效的旋转角
		/// </summary>
		public Vector3 m_kAngle = Vector3.zero;

		/// <summary>
		/// 碰撞多少次后销毁, int.MaxValue表示永不销毁
		/// </summary>
		public int m_nDestroyAfterCollideTimes = int.MaxValue;

		/// <summary>
		/// 特效反射类型
		/// </summary>
		public ReflectType m_eReflectType;
		
		/// <summary>
		/// 粒子特效
		/// </summary>
		public List<ParticleDefine> m_kParticleList;
		
		/// <summary>
		/// 粒子特效控制类型
		/// </summary>
		public ParticleScaleType m_eParticleScaleType = ParticleScaleType.SCALE_DIRECTION;

		// 是否进行区域检测
		public bool m_bCheckRegion = true;
		
		/// <summary>
		/// All defaults come from the field initializers. m_kParticleList stays null until it is
		/// assigned.
		/// </summary>
		public GameObjectDefine()
		{
		}

		/// <summary>
		/// 预缓存资源信息
		/// </summary>
		/// <param name="kPrecacheResourceTable"> 预缓存列表 </param>
		public void GetPrecacheResource(Dictionary<string, AfterPrecacheOperateType> kPrecacheResourceTable)
		{
			// Only the timing-keyed table is walked here. Events stored by time in
			// m_kTimeSequenceEventTable add nothing to the precache list.
			foreach(KeyValuePair<SequenceEventTiming, List<SequenceEvent>> kPair in m_kTimingSequenceEventTable)
			{
				for(int i = 0; i < kPair.Value.Count; ++i)
				{
					kPair.Value[i].GetPrecacheResource(kPrecacheResourceTable);
				}
			}

			// 击飞音效
			if(this.m_kBeatingBehaveValue.m_sWave != string.Empty)
			{
				string sSoundNameOnPC = SoundManager.ReplaceSoundNameOnPC(m_kBeatingBehaveValue.m_sWave);
				// Assigning through the indexer means a repeated name overwrites its entry instead
				// of throwing.
				kPrecacheResourceTable[sSoundNameOnPC] = AfterPrecacheOperateType.RESERVE;
			}
			
			for(int i = 0; i < m_kBeatingBehaveValue.m_aBuffID.Count; ++i)
			{
				// The template is used without a null check, so every ID in m_aBuffID must resolve
				// to a buff.
				Buff kBuff = Singleton<BuffFactory>.Instance.GetBuffTemplet(m_kBeatingBehaveValue.m_aBuffID[i]);
				kBuff.GetPrecacheResource(kPrecacheResourceTable);
			}
		}
		
		/// <summary>
		/// Events sharing an identical time go into one list and keep their call order.
		/// </summary>
		public void AddSequenceEvent(float fTime, SequenceEvent kSequenceEvent)
		{	
			if(!m_kTimeSequenceEventTable.ContainsKey(fTime))
			{
				m_kTimeSequenceEventTable[fTime] = new List<SequenceEvent>();
			}
			
			List<SequenceEvent> kList = m_kTimeSequenceEventTable[fTime];
			kList.Add(kSequenceEvent);
		}

		/// <summary>
		/// Events sharing a timing go into one list and keep their call order.
		/// </summary>
		public void AddSequenceEvent(SequenceEventTiming eSequenceEventTiming, SequenceEvent kSequenceEvent)
		{	
			if(!m_kTimingSequenceEventTable.ContainsKey(eSequenceEventTiming))
			{
				m_kTimingSequenceEventTable[eSequenceEventTiming] = new List<SequenceEvent>();
			}
			
			List<SequenceEvent> kList = m_kTimingSequenceEventTable[eSequenceEventTiming];
			kList.Add(kSequenceEvent);
		}
	}
}
