namespace AssemblyCSharp
{
    /// <summary>
    /// 仙树挑战副本中对手的仙树(金鸟): 中立的受击实体, 对手倒下后才显现
    /// </summary>
    public class ImmortalTreeDungeon : Beatener
    {
        public ImmortalTreeDungeon(string sTemplate)
            : base(sTemplate)
        {
            p_eAllianceType = AllianceType.NEUTRAL;
        }

        public override void InitData()
        {
            Data = Singleton<MonsterDataFactory>.Instance.CreateMonsterData((uint)p_kEntityTemplate.m_nPropertySetID);
            Data.m_kEntity = this;
            RecoverHP();
        }

        public void Hide()
        {
            p_kEntityObject.p_bActive = false;
            ShowHeadBoard(false);
        }

        public void Show()
        {
            p_kEntityObject.p_bActive = true;
            ShowHeadBoard(true);
            p_kPerformerController.PerformSequence("idle");
        }
    }
}
