/*
 * Holds one condition that a pending request waits for: event type, attribute name, operation and
 * item id.
 */
namespace AssemblyCSharp
{
    public class CareEventData
    {
        //期望Event类型
        public CareEventType m_Type;
        //期望属性名
        public string m_AttriName;
        //期望操作
        public OPERATYPE m_OperateType;
        //期望数据id
        public int m_ItemID = -1;
    }
}
