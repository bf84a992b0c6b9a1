/*
 * Singleton that feeds live values to the debug console. The constructor registers each watch
 * object with DebugConsole under a label, and Update, called with the elapsed time, refreshes FPS,
 * screen size, entity counts, memory and the main player's HP in turn. FPS is averaged over
 * half-second windows rather than reported per frame. Entity counts and HP are read only while the
 * client has a world with a scene.
 */
using UnityEngine;
using System.Collections.Generic;

namespace AssemblyCSharp
{
	/// WatchVarMng
	public class WatchVarMng : Singleton<WatchVarMng> {
		public WatchVarMng(){
			// Field initializers run before this constructor body, so every watch object
			// registered here already exists even though the fields are declared below.
			DebugConsole.Instance.AddWatchVarToTable("FPS", m_FPS);
			DebugConsole.Instance.AddWatchVarToTable("ScreenSize", m_screenSize);
			DebugConsole.Instance.AddWatchVarToTable("Entity", m_EntityCount);
			DebugConsole.Instance.AddWatchVarToTable("Player", m_PlayerCount);
			DebugConsole.Instance.AddWatchVarToTable("Monster", m_MonsterCount);
			DebugConsole.Instance.AddWatchVarToTable("NPC", m_NPCCount);
			DebugConsole.Instance.AddWatchVarToTable("Memory", m_TotalMemory);
			DebugConsole.Instance.AddWatchVarToTable("[MainPlayer]CurrentHP/TotleHP", m_PlayerHP);
			// The first FPS window starts with the full interval remaining.
			timeleft = updateInterval;
		}
		WatchInt 		m_FPS = new WatchInt("FPS");
		WatchString		m_screenSize = new WatchString("ScreenSize");
		
		WatchInt		m_EntityCount = new WatchInt("Entity");
		WatchInt		m_PlayerCount = new WatchInt("Player");
		WatchInt		m_MonsterCount = new WatchInt("Monster");
		WatchInt		m_NPCCount = new WatchInt("NPC");
		
		WatchInt		m_TotalMemory = new WatchInt("Memory");
		
		WatchString		m_PlayerHP = new WatchString("[MainPlayer]CurrentHP/TotleHP");
		#region 计算FPS

		//FPS的更新频率
		float updateInterval = 0.5f;
		float accum   = 0; // FPS accumulated over the interval
		int   frames  = 0; // Frames drawn over the interval
		float timeleft; // Left time for current interval
		#endregion
		
		public void Update_PlayerHP(float fElapsed){
			if(GameClient.Instance.p_kWorld != null && GameClient.Instance.p_kWorld.p_kScene != null){
				// The int casts truncate the HP values, so 57.9 of 100.0 shows as "57/100".
				m_PlayerHP.Value = (int)GameClient.Instance.SelfPlayer.m_fHP + "/" + (int)GameClient.Instance.SelfPlayer.p_fMaxHP;
			}
		}
		
		public void Update(float fElapsed) {
			Update_FPS(fElapsed);
			Update_ScreemSize(fElapsed);
			Update_EntityCount(fElapsed);
			Update_Memory(fElapsed);
			Update_PlayerHP(fElapsed);
		}
		
		/// <summary>
		/// 更新FPS数据
		/// </summary>
		/// <param name="fElapsed"></param>
		private void Update_FPS(float fElapsed) {
			// Timing uses Time.deltaTime rather than the fElapsed argument.
			timeleft -= Time.deltaTime;
			// Each frame adds its own rate estimate. For 30 frames of 1/60 s at timeScale 1, accum
			// reaches 1800 and the average is 60; with timeScale 0 frames add nothing.
			accum += Time.timeScale/Time.deltaTime;
			++frames;
			// Interval ended - update value and start new interval
			if( timeleft <= 0.0 )
			{
				// The average of the per-frame rates is truncated to an int, then the window, sum
				// and frame count reset for the next interval.
				m_FPS.Value = (int)(accum/frames);
				timeleft = updateInterval;
				accum =  0f;
				frames = 0;
			}
		}
		
		/// <summary>
		/// 更新分辨率数据
		/// </summary>
		/// <param name="fElapsed"></param>
		private void Update_ScreemSize(float fElapsed) {
			m_screenSize.Value = Screen.width + " x " + Screen.height;
		}
		
		/// <summary>
		/// 更新实体数量
		/// </summary>
		/// <param name="fElapsed"></param>
		private void Update_EntityCount(float fElapsed) {
			// Counts are zeroed first so they read 0 whenever no world or scene exists.
			m_EntityCount.Value = 0;
			m_PlayerCount.Value = 0;
			m_MonsterCount.Value = 0;
			m_NPCCount.Value = 0;
			if(GameClient.Instance.p_kWorld != null
			   && GameClient.Instance.p_kWorld.p_kScene != null){
				List<Performer> lst = GameClient.Instance.p_kWorld.p_kEntityFinder.QueryEntityIncludeDerive<Performer>();
				m_EntityCount.Value = lst.Count;
				
				foreach(Performer performer in lst){
					// The first matching type wins, and a performer that is none of the three
					// counts only toward the Entity total.
					if(performer is Player){
						m_PlayerCount.Value ++;
					}
					else if(performer is Monster){
						m_MonsterCount.Value ++;
					}
					else if(performer is NPC){
						m_NPCCount.Value ++;
					}
				}
			}
		}
		
		/// <summary>
		/// 更新内存数据
		/// </summary>
		/// <param name="fElapsed"></param>
		private void Update_Memory(float fElapsed) {
		}
	}
}
