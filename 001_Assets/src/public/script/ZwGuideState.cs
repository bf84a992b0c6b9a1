/*
 * Runs one novice-guide main task as a sequence of groups of reflected actions taken from the
 * guide table. Begin marks the guide as active, resets the group index and runs the first group.
 * Each NextSubTask call starts every action of the current group as a coroutine on GameClient and
 * moves the index on. When no groups exist, the index is -1, or the index reaches the last group,
 * control passes to the guide manager's next state; End clears the index and the active flag.
 */
using UnityEngine;
using AssemblyCSharp;
using System.Collections;
using System.Collections.Generic;

public class ZwGuideState
{
    //数据表
    private NovicGuideTable m_kNoviceGuideTable;
    //主任务ID
    public int m_MainTaskId = 0;
    //子任务索引
    private int m_nCurSubTaskIndex = -1;
    public int CurSubTaskIndex
    {
        get
        {
            return m_nCurSubTaskIndex;
        }
    }
    //子任务消耗的时间
    private float m_fSubTaskConsumeTime = 0.0f;
    //要延迟的时间
    private float m_fDelayTime = 0.0f;
    //默认的id为9999
    private int m_nCacheSubTaskId = 9999;
    //开始执行
    public void Begin()
    {
        Singleton<ZwNoviceGuideMng>.Instance.m_bIsNoviceGuide = true;

        if (m_kNoviceGuideTable == null)
        {
            m_kNoviceGuideTable = Singleton<DataTableMgr>.Instance.GetDataTable<NovicGuideTable>(DataTableName.NOVICE_GUIDE_TABLE);
        }
        m_nCurSubTaskIndex = 0;
        NextSubTask();
    }

    //监控相关操作
    public void Tick(float fElaps)
    {
        // Counts down only while a sub-task id other than the default 9999 is cached; when the
        // time runs out, the next group is forced.
        if (m_nCacheSubTaskId != 9999 && (this.CheckIsOver()))
        {
            m_fSubTaskConsumeTime -= fElaps;
            if (m_fSubTaskConsumeTime <= 0.0f)
            {
                this.OnTaskOver(true);
            }
        }
    }

    //全部结束
    public void End()
    {
        // With the index at -1, any later NextSubTask call hands over to the next state at once.
        m_nCurSubTaskIndex = -1;
        Singleton<ZwNoviceGuideMng>.Instance.m_bIsNoviceGuide = false;
    }

    public void Close()
    {
    }

    public void OnTaskOver(bool bForce = false)
    {
        if (bForce)
        {
            NextSubTask();
        }
        else
        {
            if (this.CheckIsOver())
            {
                ResetConsumeInfo();
                NextSubTask();
            }
        }
    }

    private void ResetConsumeInfo()
    {
        m_fSubTaskConsumeTime = 0.0f;
        m_nCacheSubTaskId = 9999;
    }

    /// <summary>
    /// Always returns true, so a non-forced OnTaskOver always resets and moves on.
    /// </summary>
    private bool CheckIsOver()
    {
        return true;
    }

    public IEnumerator DelayMoment(float fDelayTime, NoviceGuideReflect aNoviceGuideReflect)
    {
        yield return new WaitForSeconds(fDelayTime);
        aNoviceGuideReflect.ProcessFunction();
        // Reset only after the action has run, so a later group starts without the delay unless
        // that reset has not happened yet or the group has its own Delay entry.
        m_fDelayTime = 0.0f;
        yield break;
    }
    //执行下一个子任务
    public void NextSubTask() // 执行下一个子任务
    {
        // With three groups, the first two calls run groups 0 and 1. The third call, at index 2 =
        // Count - 1, hands over to the next state without running group 2.
        if (m_kNoviceGuideTable.GetReflectListWithCurID((uint)m_MainTaskId) !=null && m_nCurSubTaskIndex != -1) // 判断是否和当前任务符合
        {
            //取总代码段
            List<List<NoviceGuideReflect>> kReflectList = m_kNoviceGuideTable.GetReflectListWithCurID((uint)m_MainTaskId);
            
            //否则，判断启动位置是不是大于子任务的数量减一
            if (m_nCurSubTaskIndex >= kReflectList.Count - 1) // 是不是大于子任务的数量减一
            {
                Singleton<ZwNoviceGuideMng>.Instance.GoToNextState(false);
            }
            else
            {
                //否则，开始执行
                for (int i = 0; i < kReflectList[m_nCurSubTaskIndex].Count; ++i)
                {
                    if (kReflectList[m_nCurSubTaskIndex][i] != null)
                    {
                        if (kReflectList[m_nCurSubTaskIndex][i].m_sFuncName == "Delay")
                        {
                            // Once set, the 0.5 s delay applies to this action and to every later
                            // one in this pass, because all coroutines of a group start in the
                            // same frame and reset m_fDelayTime only when they finish. So [A,
                            // Delay, B] starts A with the current delay and starts Delay and B at
                            // 0.5.
                            m_fDelayTime = 0.5f;
                        }
                        GameClient.Instance.StartCoroutine(DelayMoment(m_fDelayTime, kReflectList[m_nCurSubTaskIndex][i]));
                    }    
                }
                m_nCurSubTaskIndex++;
            }
        }
        else
        {
            Singleton<ZwNoviceGuideMng>.Instance.GoToNextState(false);
        }
    }
}
