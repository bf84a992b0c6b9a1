/*
 * Picks which range-effect buff icon a performer's head board shows, and cycles through them when
 * the actor has several. Each Update rebuilds the list of distinct range-effect buff IDs from the
 * actor's buff table. It then moves to the next ID once the current one has been shown longer than
 * S_MaxLifeTime, and shows or hides the icon through the Performer. uint.MaxValue means nothing is
 * shown.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
  public class RangeEffectIconHelper
  {
    private uint m_kCurShowBuffID = 0;
    private float m_kShowBuffTime = 0;
    /// <summary>
    /// Display time per icon before rotating, in the same units as the fDeltaTime passed to Update;
    /// all instances share it.
    /// </summary>
    private static float S_MaxLifeTime = 5;
    List<uint> m_kBuffList = new List<uint>();

    private Performer m_kPerformer;
    private ActorData m_kActorData;
    private RangeEffectTable m_kRangeEffectTable;
    public RangeEffectIconHelper(Performer kPerformer)
    {
      m_kPerformer = kPerformer;
      m_kActorData = m_kPerformer.Data as ActorData;
      m_kRangeEffectTable = Singleton<DataTableMgr>.Instance.GetDataTable<RangeEffectTable>(DataTableName.RANGE_EFFECT_TABLE);
    }

    /// <summary>
    /// Entries added here last only until the next Update, which clears and rebuilds the list.
    /// </summary>
    public void AddBuffID(uint kBuffID)
    {
      m_kBuffList.Add(kBuffID);
    }

    public bool IsExist(uint kBuffID)
    {
      for (int i = 0; i < m_kBuffList.Count; i += 1)
      {
        if (kBuffID == m_kBuffList[i])
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Returns the ID after kBuffID and wraps to the first. With the list [7, 9, 12], 9 gives 12,
    /// and 12 gives 7. uint.MaxValue or an ID not in the list also gives 7. An empty list gives
    /// uint.MaxValue, which makes Update hide the icon.
    /// </summary>
    public uint GetNextBuffID(uint kBuffID)
    {
      uint kNextBuffID = (m_kBuffList.Count > 0) ? m_kBuffList[0] : uint.MaxValue;
      if (kBuffID != uint.MaxValue)
      {
        for (int i = 0; i < m_kBuffList.Count; ++i)
        {
          kNextBuffID = m_kBuffList[0];
          if (kBuffID == m_kBuffList[i])
          {
            if (m_kBuffList.Count >= i + 2)
            {
              kNextBuffID = m_kBuffList[i + 1];
            }
            else if (m_kBuffList.Count == (i + 1))
            {
              kNextBuffID = m_kBuffList[0];
            }
            break;
          }
        }
      }
      return kNextBuffID;
    }

    public void Update(float fDeltaTime)
    {
      if (m_kActorData != null)
      {
        // Rebuilt from scratch each frame in table order, skipping duplicate IDs, so buffs that
        // are gone drop out.
        m_kBuffList.Clear();
        Dictionary<uint, List<Buff>> kBuffDic = m_kActorData.p_kBuffSystem.p_kBuffSet.p_kBuffTable;
        Dictionary<uint, List<Buff>>.Enumerator kIter = kBuffDic.GetEnumerator();
        while (kIter.MoveNext())
        {
          List<Buff> kBuffList = kIter.Current.Value;
          List<Buff>.Enumerator kEntryIter = kBuffList.GetEnumerator();
          while (kEntryIter.MoveNext())
          {
            if (!IsExist(kEntryIter.Current.p_uID) && m_kRangeEffectTable.IsRangeEffectBuff(kEntryIter.Current.p_uID))
            {
              m_kBuffList.Add(kEntryIter.Current.p_uID);
            }
          }
        }

        if (m_kCurShowBuffID != uint.MaxValue)
        {
          if (IsExist(m_kCurShowBuffID))
          {
            m_kShowBuffTime += fDeltaTime;
            // Past the time limit the next ID is chosen and the timer restarts; with a single
            // entry the same ID is picked again.
            if (m_kShowBuffTime > S_MaxLifeTime)
            {
              m_kCurShowBuffID = GetNextBuffID(m_kCurShowBuffID);
              m_kShowBuffTime = 0;
            }
          }
          else
          {
            m_kShowBuffTime = 0;
            m_kCurShowBuffID = GetNextBuffID(uint.MaxValue);
          }
        }
        else
        {
          m_kShowBuffTime = 0;
          m_kCurShowBuffID = GetNextBuffID(uint.MaxValue);
        }

        if (m_kCurShowBuffID != uint.MaxValue)
        {
          ShowRangeEffectIcon(m_kCurShowBuffID);
        }
        else
        {
          m_kShowBuffTime = 0;
          HideRangeEffectIcon();
        }
      }
    }

    public void ShowRangeEffectIcon(uint kBuffID)
    {
      m_kPerformer.ShowHeadBoard(true);
      m_kPerformer.ShowRangeEffectIcon(kBuffID);
    }

    public void HideRangeEffectIcon()
    {
      m_kPerformer.HideRangeEffectIcon();
    }

    public void Release()
    {

    }
  }
}
