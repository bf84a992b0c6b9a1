/*
 * Plain data for damage sharing: the referenced entity templates and types, the sharing rate kept
 * as unparsed text, and an operation type that starts as REMOVE.
 */
using UnityEngine;
using System.Collections.Generic;

namespace AssemblyCSharp
{
    public class ShareDamageValue
    {
        //所引用的实体模板
        public List<string> m_aShareDamageEntityTemplate = new List<string>();
        //所引用的实体类型
        public List<string> m_aShareDamageEntityType = new List<string>();
        //引用伤害的比例字符串
        public string m_sDamageRate = string.Empty;
        public ShareDamageOperateType m_eOperateType = ShareDamageOperateType.REMOVE;
    }
}
