//主技能目标查找数据
//范围查找等
namespace AssemblyCSharp
{
    /// <summary>
    /// Filled by SequenceTable from a SequenceTargetOperate element. Both distances stay 0 when
    /// their attributes are absent.
    /// </summary>
    public class SequenceTargetOperateValue
    {
        public SequenceTargetOperateType m_eSequenceTargetOperateType;

        public float m_fSearchRadius;

        public float m_fNearTargetDistance;
    }
}
