/*
 * Wraps an entity whose scene object is a PerformerObject and pairs it with a PerformerController,
 * which it forwards object generation, sequence changes and disposal to. When the object reports a
 * new sequence, the name is stored and the controller may resume movement. ActionEnd then fires if
 * the performer can move. Buff calls reach the ActorData buff set only when Data is ActorData and
 * are dropped otherwise; target-wide buff calls go to the world.
 */
using System;
using UnityEngine;

namespace AssemblyCSharp
{
    public class Performer: Entity
    {
        /// <summary>
        /// Written only by OnAbleBehaveStateChange, so it holds the last sequence the object
        /// reported, not one merely requested through PerformSequence.
        /// </summary>
        private string m_strCurSequenceName;
        /// <summary>
        /// Raised from OnAbleBehaveStateChange each time a reported sequence leaves the performer
        /// able to MOVE; subscribers are not told which sequence it was.
        /// </summary>
        public event Action ActionEnd;

        protected bool m_bScenarioPerform;
        public bool p_bScenarioPerform
        {
            get
            {
                return m_bScenarioPerform;
            }
            set
            {
                m_bScenarioPerform = value;
            }
        }

		public string p_kCurSequenceName
		{
			get
			{
				return m_strCurSequenceName;
			}
		}

        /// <summary>
        /// Both accessors cast on every read and yield null while no entity object exists or it is
        /// not a PerformerObject.
        /// </summary>
        protected PerformerObject m_kPerformerObject { get { return m_kEntityObject as PerformerObject; } }
        public PerformerObject p_kPerformerObject
        {
            get
            {
                return m_kEntityObject as PerformerObject;
            }
        }

        protected PerformerController m_kPerformerController;
        public PerformerController p_kPerformerController
        {
            get
            {
                return m_kPerformerController;
            }
        }

        /// <summary>
        /// Written by PerformerController.OnAbleControlChange as the inverse of BeAbleControl, so
        /// it is true while buffs block control.
        /// </summary>
        public bool m_bInStunState = false;
        public bool BeInStunState()
        {
            return m_bInStunState;
        }

        /// <summary>
        /// The controller subscribes to events here, before any entity object exists, and touches
        /// the object only on later calls.
        /// </summary>
        public Performer(string sTemplate): base(sTemplate)
        {
            m_kPerformerController = new PerformerController(this);
        }

        public override void Dispose()
        {
            // Base disposal runs first; the controller is then disposed and nulled, so a second
            // Dispose skips it.
            base.Dispose();
            if (m_kPerformerController != null)
            {
                m_kPerformerController.Dispose();
                m_kPerformerController = null;
            }
        }

        protected override void NewEntityObject()
        {
            m_kEntityObject = new PerformerObject();
        }

        protected void PerformSequence(string sSequenceName, float fBeginTimeRate = 0)
        {
            p_kPerformerObject.PerformSequence(sSequenceName, fBeginTimeRate);
        }

        /// <summary>
        /// Order matters: the controller may restart movement first, so the MOVE check and
        /// ActionEnd see the state after that restart.
        /// </summary>
        public void OnAbleBehaveStateChange(string sSequenceName)
        {
            m_strCurSequenceName = sSequenceName;
            m_kPerformerController.OnAbleBehaveStateChange(sSequenceName);
            if (m_kPerformerController.BeAbleBehave(BehaveStateType.MOVE) && ActionEnd!=null)
            {
                ActionEnd();
            }
        }

        /// <summary>
        /// Does nothing here; subclasses override it.
        /// </summary>
        public virtual void TriggerNextSequence(string sCurrentSequenceName)
        {
        }

        protected override void OnAfterGenerateEntityObject()
        {
            base.OnAfterGenerateEntityObject();
            m_kPerformerController.OnAfterGenerateEntityObject();
        }

        public void AddBuff(uint uBuffID, Entity kSender, BERepeatAddOperate eRepeatOperate)
        {
            // Only ActorData carries a buff system; for any other data the call is a no-op.
            ActorData kData = Data as ActorData;
            if (kData != null)
            {
                // This performer is passed as the buff's target and kSender as its source.
                kData.p_kBuffSystem.p_kBuffSet.AddBuff(uBuffID, this, kSender, eRepeatOperate);
            }
        }

        public void RemoveBuff(uint uBuffID)
        {
            ActorData kData = Data as ActorData;
            if (kData != null)
            {
                kData.p_kBuffSystem.p_kBuffSet.RemoveBuff(uBuffID);
            }
        }

        public void AddBuffToTarget(uint uBuffID, string strType, float fRange, Entity kSender, BERepeatAddOperate eRepeatOperate)
        {
            // Only the arguments reach the world; this performer itself is not passed.
            GameClient.Instance.p_kWorld.AddBuffToTarget(uBuffID, strType, fRange, kSender, eRepeatOperate);
        }

        public void RemoveBuffFromTarget(uint uBuffID, string strType, Entity kSender)
        {
            GameClient.Instance.p_kWorld.RemoveBuffFromTarget(uBuffID, strType, kSender);
        }
    }
}
