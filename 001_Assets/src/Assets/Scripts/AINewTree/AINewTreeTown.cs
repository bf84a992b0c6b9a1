/*
 * Represents the town's immortal tree as an NPC whose model template is chosen from the player's
 * tree level in the immortal tree data table. The constructor subscribes to the tree manager's
 * money event, and Dispose removes that subscription. Upgrade switches to the next level's
 * template, preloads the upgrade bundles and then plays the upgrade sequence. FadeOut and FadeIn
 * take their duration as a string. FadeIn rebuilds the entity from the current level, and a
 * coroutine later unloads the bundles and raises OnUpgradeFinish. Selecting the tree opens its UI,
 * or shows a toast if the system is not open yet.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace AssemblyCSharp
{
    public class ImmortalTreeTown : NPC
    {
        uint mProfitStyleComponent;

        /// <summary>
        /// 检查定点采集产出升级间隔
        /// </summary>
        float mCheckProfitInterval = 0;

        private ImmortalTreeDataTable mITreeDT = null;

        private Vector3 mUIPos;

        private int mTreeLevel;

        /// <summary>
        /// True from the moment the upgrade bundles finish loading and the sequence starts, until
        /// FinishUpgrade runs after the fade-in.
        /// </summary>
        private bool mUpgrading;

        public Action OnUpgradeFinish;

        /// <summary>
        /// Keeps the exact bundle list loaded by Upgrade, so that FinishUpgrade unloads the same
        /// names.
        /// </summary>
        private string[] mPrecacheResource;

        private string mSkeletonStyleComponent = string.Empty;

        public ImmortalTreeTown(string sTemplate) :
            base(sTemplate)
        {
            mITreeDT = Singleton<DataTableMgr>.Instance.GetDataTable<ImmortalTreeDataTable>(DataTableName.IMMORTAL_TREE_TABLE);
            // This handler must be removed in Dispose, or the tree manager keeps a reference to
            // this entity.
            GameClient.Instance.SelfPlayer.ITreeMgr.OnMoneyChange += OnMoneyChange;
        }

        public override void Dispose()
        {
            base.Dispose();
            // Guards the unsubscribe for the case where the player object is already gone at
            // disposal time.
            if(GameClient.Instance.SelfPlayer != null)
                GameClient.Instance.SelfPlayer.ITreeMgr.OnMoneyChange -= OnMoneyChange;
        }

        public override void InitData()
        {
            // The level is read fresh from the tree manager on each call, so a call made after an
            // upgrade picks the new level's template.
            mTreeLevel = GameClient.Instance.SelfPlayer.ITreeMgr.GetTreeLevel();
            m_sTemplate = mITreeDT.GetTownTemplateWithLevel(mTreeLevel);
            Data = Singleton<MonsterDataFactory>.Instance.CreateMonsterData((uint)p_kEntityTemplate.m_nPropertySetID);
            DynamicAttribute styleComponents = Singleton<AttributeFactory>.Instance.CreateAttribute("StyleComponentIDSet");
            mSkeletonStyleComponent = string.Empty;
            // Builds a comma-joined id list. For example, ids {3, 7} give "3,7,", and the
            // Substring below trims this to "3,7". At least one id is required, because an empty
            // list would make Substring's length -1 and throw.
            foreach (uint component in p_kEntityTemplate.m_aStyleComponentID)
                mSkeletonStyleComponent += component + ",";
            styleComponents.AttributeValue.Value = mSkeletonStyleComponent.Substring(0,mSkeletonStyleComponent.Length - 1);
            Data.AddAttribute(styleComponents);
            Data.m_kEntity = this;
        }

        /// <summary>
        /// Static form of the same template lookup, for callers that have no tree instance.
        /// </summary>
        public static string GetTemplateHag()
        {
            ImmortalTreeDataTable iTreeTable = Singleton<DataTableMgr>.Instance.GetDataTable<ImmortalTreeDataTable>(DataTableName.IMMORTAL_TREE_TABLE);
            return iTreeTable.GetTownTemplateWithLevel(GameClient.Instance.SelfPlayer.ITreeMgr.GetTreeLevel());
        }

        public override void GetPrecacheResource(Dictionary<string, AfterPrecacheOperateType> kPrecacheResourceTable)
        {
            base.GetPrecacheResource(kPrecacheResourceTable);
            SequenceTable table = Singleton<DataTableMgr>.Instance.GetDataTable<SequenceTable>(DataTableName.SEQUENCE_TABLE);
            // Both the upgrade and laden sequences are added to the precache table alongside the
            // base resources.
            SequenceValue appearValue = table.GetSequenceValue("sq_ImmortalTree_Upgrade", this);
            appearValue.GetPrecacheResource(kPrecacheResourceTable);
            appearValue = table.GetSequenceValue("sq_ImmortalTree_Laden", this);
            appearValue.GetPrecacheResource(kPrecacheResourceTable);
        }

        public void Upgrade()
        {
            // The next level's template is set first, so the precache pass below runs against it.
            m_sTemplate = mITreeDT.GetTownTemplateWithLevel(mTreeLevel + 1);
            Dictionary<string, AfterPrecacheOperateType> res = new Dictionary<string, AfterPrecacheOperateType>();
            GetPrecacheResource(res);
            mPrecacheResource = new string[res.Count];
            res.Keys.CopyTo(mPrecacheResource, 0);
            // The sequence only starts once every listed bundle has loaded.
            ResMgr.instance.StartLoadBundleList(mPrecacheResource, () =>
                {
                    mUpgrading = true;
                    p_kPerformerObject.PerformSequence("sq_ImmortalTree_Upgrade", 0);
                });   
        }

        public void FadeOut(string param)
        {
            // float.Parse throws on text that is not numeric, and it uses the current culture's
            // decimal separator.
            float time = float.Parse(param);
            p_kPerformerObject.ChangeAlpha(0, time);
        }

        public void FadeIn(string param)
        {
            float time = float.Parse(param);
            // The old object is disposed before InitData and regeneration rebuild the model from
            // the level that is current now.
            p_kEntityObject.Dispose();
            InitData();
            GenerateEntityObject(GenerateGameObjectMode.UNIQUE);
            p_kPerformerObject.SetEntitySceneEffectSetting(GameClient.Instance.p_kWorld.p_kScene.p_kEntitySceneEffectSetting);
            // Fades from fully transparent to opaque over the same time that FinishUpgrade waits.
            p_kPerformerObject.ChangeAlpha(0, 1, time);
            GameClient.Instance.StartCoroutine(FinishUpgrade(time));
        }

        System.Collections.IEnumerator FinishUpgrade(float time)
        {
            yield return new WaitForSeconds(time);
            mUpgrading = false;
            ResMgr.instance.UnLoadBundleList(mPrecacheResource, false);
            if (OnUpgradeFinish != null)
                OnUpgradeFinish();
        }

        public override void ResetSelectedState()
        {
            // The method does nothing unless this tree is the selected entity.
            if (GameClient.Instance.p_kWorld.SelectedEntity != this)
                return;
            GameClient.Instance.p_kWorld.SelectedEntity = null;
            (p_kEntityObject as NPCObject).RestoreIllumin();
            (p_kEntityObject as NPCObject).SetTweenScale(p_kEntityObject.gameObject(), m_kAfterScale, m_kPrimitiveScale);
            if(!GameClient.Instance.SelfPlayer.ITreeMgr.IsOpen())
            {
                StringTable table = Singleton<DataTableMgr>.Instance.GetDataTable<StringTable>(DataTableName.STRING_TABLE);
                UIMgr.instance.ShowToast(table.GetString(LocalStringIndex.IMMORTALTREESYS_OPEN_LVL));
            }
            else
                UIMgr.instance.ShowUi<UIImmortalTree>();
        }

        #region 金钱数
        private void OnMoneyChange()
        {
            // A change in money resets the profit check interval to zero.
            mCheckProfitInterval = 0;
        }
        #endregion

        /// <summary>
        /// The head board is left empty: both overrides do nothing.
        /// </summary>
        protected override void InitHeadBoard()
        {
        }

        public override void UpdateHeadBoard()
        {
        }
    }
}
