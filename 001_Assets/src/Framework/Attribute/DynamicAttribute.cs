/*
 * Holds one runtime attribute: a Variable whose type comes from an AttributeTemplet, optionally
 * driven by a Formula whose parameters are other attributes in the owning AttributeSet. Reading
 * AttributeValue computes a pending formula result first. Assigning it refuses formula and
 * read-only attributes, swaps in the new Variable and reports the old one to the parent set. That
 * set marks the attribute read-only while its change handlers run, and DeSerialize reports updates
 * from the stream through the same AttributeChange path.
 */
using System;
using System.Collections.Generic;

using UnityEngine;


namespace AssemblyCSharp
{
    public class DynamicAttribute
    {
        //属性模板
        private AttributeTemplet m_attributeTemplet;

        /// <summary>
        /// 属性值的变体
        /// </summary>
        private Variable m_attributeValue;

        //该属性的父属性集合
        private AttributeSet m_parentSet;

        /// <summary>
        /// 只读标识。只读状态下，属性不能改变。
        /// 属性变更后处理函数中，把该属性设置成只读标识，以防止递归处理。导致栈溢出。
        /// </summary>
        private bool isReadOnly;

        /// <summary>
        ///  标识属性是否需要序列化，对于一些本地计算用的属性，不同步到其它客户端，这些属性可以不序列化。
        /// </summary>
        private bool isSerialize = true;

        //和属性集合里的变化记录功能有关。
        private EChangedType changeType = EChangedType.ECT_NONE;

        //属性公式
        private Formula m_formula;

        /// <summary>
        /// The template's Type string chooses the Variable type, so the value starts as a fresh
        /// Variable of that type; formula and parent set stay null until assigned.
        /// </summary>
        public DynamicAttribute(AttributeTemplet attributeTemplet)
        {
            m_attributeTemplet = attributeTemplet;
            String type= attributeTemplet.Type;
            EVariableType vType = Variable.GetTypeByTypeName(type);
            Variable value = new Variable(vType);
            m_attributeValue = value;
        }

        public uint GetAttributeId()
        {
            return m_attributeTemplet.Id;
        }

        public string GetAttributeName()
        {
            return m_attributeTemplet.Name;
        }

        public string GetPropertyHelp()
        {
            return m_attributeTemplet.Desc;
        }

        /// <summary>
        /// The copy shares the template but gets its own cloned value and formula; the parent,
        /// read-only, serialize and change fields are not copied, so the clone starts detached,
        /// writable, serializable and ECT_NONE.
        /// </summary>
        public DynamicAttribute Clone()
        {
            DynamicAttribute kNewAtt = new DynamicAttribute(m_attributeTemplet);
            kNewAtt.m_attributeValue = m_attributeValue.Clone();
            if (m_formula!=null)
            {
                kNewAtt.m_formula = m_formula.Clone();
            }
            return kNewAtt;
        }

        public void Serialize(MemoryArchive stream)
        {
            m_attributeValue.Serialize(stream);
        }

        public void DeSerialize(MemoryArchive stream)
        {
            // The old contents are cloned first because DeSerialize overwrites this same Variable
            // object in place, and handlers need the previous value. Unlike the setter, this path
            // does not check IsReadOnly or set ChangeType.
            Variable preValue = m_attributeValue.Clone();
            m_attributeValue.DeSerialize(stream);

            if (ParentSet != null)
            {
                m_parentSet.AttributeChange(this, preValue);
            }
        }

        public Variable AttributeValue
        {
            get
            {
                // A formula attribute computes its result on the first read while the computed
                // flag is false; a plain attribute returns the stored Variable directly.
                if ((m_formula != null) && (!m_attributeValue.m_bFormulaResultComputed))
                {
                    ComputeFormulaResult();
                }

                return m_attributeValue;
            }
            set
            {
                //如果是公式属性，不能这样写
                if (m_formula != null)
                {
                    throw new Exception("不能对有公式的属性赋值");
                }

                //检查只读属性
                if (isReadOnly)
                {
                    throw new Exception("不能对只读对象赋值");
                }
                // The setter replaces the reference rather than copying into it, so the old
                // Variable object itself is passed on as the previous value.
                Variable preValue = m_attributeValue;
                m_attributeValue = value;

                if (ParentSet != null)
                {

                    // Only a set that records changes marks the attribute, and that mark is what
                    // puts it into a delta Serialize.
                    if (ParentSet.RecordChanged)
                    {
                        changeType = EChangedType.ECT_CHANGED;
                    }

                    ParentSet.AttributeChange(this, preValue);
                }

                return;
            }

        }

        //计算公式结果
        public void ComputeFormulaResult()
        {
           //在父属性集合里面取得相关的参数。
            List<string> parameters = m_formula.ParamNameList;
            for (int i = 0; i < parameters.Count; ++i)
            {
                string paramName = parameters[i];
                // The lookup uses m_parentSet directly, so the attribute must belong to a set
                // before its formula is computed.
                DynamicAttribute parentAttr = m_parentSet.GetAttribute(paramName);
                if (parentAttr == null)
                {
                    throw new Exception("参数动态属性：" + paramName + "不存在");
                }
                else if (parentAttr.m_formula != null)
                {
                    // A parameter that has a formula of its own is rejected, so formulas depend
                    // only on plain attributes and never chain.
                    throw new Exception("公式循环依赖");
                }

                // The parameter has no formula, so its getter returns the stored value without
                // further work; the value is passed as a double whatever its Variable type.
                m_formula.SetParamValue(paramName, parentAttr.AttributeValue.AsDouble());
            }

            m_attributeValue.Value = m_formula.CalculateExpression();

            //设置属性计算结果已计算标志。
            m_attributeValue.m_bFormulaResultComputed = true;
        }

        public AttributeSet ParentSet
        {
            get
            {
                return m_parentSet;
            }

            set
            {
                m_parentSet = value;
            }
        }
        public bool IsReadOnly
        {
            get
            {
                return isReadOnly;
            }
            set
            {
                isReadOnly = value;
            }
        }

        public EChangedType ChangeType
        {
            get
            {
                return changeType;
            }
            set
            {
                changeType = value;
            }
        }

        public bool IsSerialize
        {
            get
            {
                return isSerialize;
            }
            set
            {
                isSerialize = value;
            }
        }

        public Formula Formula
        {
            get
            {
                return m_formula;
            }
            set
            {
                m_formula = value;
            }
        }
    }
}
