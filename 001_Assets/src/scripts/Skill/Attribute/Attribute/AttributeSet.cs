/*
 * Owns a group of DynamicAttribute objects keyed by name, sets itself as each one's parent, and
 * raises events when attributes are added, removed or changed. A change that reaches
 * AttributeChange locks the attribute read-only, fires OnAttributeChanged, and then recomputes
 * every formula attribute that names it as a parameter. For sync, Serialize writes the deleted ids
 * and then the changed (or all) serializable attributes. DeSerialize applies the same stream by id
 * and creates missing attributes through AttributeFactory. ResetChangedFlags clears the change
 * marks and deleted ids, so the next delta starts empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AssemblyCSharp
{
    /// <summary>
    /// 属性集合类
    /// </summary>
    public class AttributeSet
    {
        /// <summary>
        /// 被删除的属性
        /// </summary>
        private const byte ATTR_DELETE = 2;

        /// <summary>
        /// When true, assignments through DynamicAttribute.AttributeValue mark the attribute
        /// ECT_CHANGED so that delta serialization picks it up.
        /// </summary>
        private bool m_recordChanged;
        private Dictionary<string, DynamicAttribute> m_attributeDict = new Dictionary<string, DynamicAttribute>();

        /// <summary>
        /// 从一个实体的属性集合中删除的属性，为了通知其它玩家也删除。
        /// </summary>
        private List<uint> m_deletedAttributeList = new List<uint>();

        public Entity m_kEntity;

        public AttributeSet()
        {
        }

        public event Action<DynamicAttribute> OnAttributeAdded;
        public event Action<DynamicAttribute> OnAttributeRemoving;
        public event Action<DynamicAttribute> OnAttributeDestorying;
        public event Action<DynamicAttribute, Variable> OnAttributeChanged;

       

        public void AddAttribute(DynamicAttribute attribute)
        {
            // Duplicate names throw, so a set never holds two attributes with the same template
            // name.
            if (m_attributeDict.Keys.Contains(attribute.GetAttributeName()))
            {
                throw new Exception("动态属性：" + attribute.GetAttributeName() + "已经存在,添加失败");
            }
            m_attributeDict.Add(attribute.GetAttributeName(), attribute);
            // Setting the parent lets the attribute report its changes to this set and look up its
            // formula parameters here.
            attribute.ParentSet = this;

            if (OnAttributeAdded != null)
            {
                OnAttributeAdded(attribute);
            }
        }

        public DynamicAttribute GetAttribute(string attributeName)
        {
            DynamicAttribute dynamicattr = null;
            m_attributeDict.TryGetValue(attributeName, out dynamicattr);
            return dynamicattr;
        }

        public DynamicAttribute GetAttribute(uint attributeId)
        {
            DynamicAttribute dynamicattr = null;

            // Linear scan that returns the first attribute whose template id matches, or null.
            foreach(var item in m_attributeDict)
            {
                if(item.Value.GetAttributeId()==attributeId)
                {
                    dynamicattr = item.Value;
                    break;
                }
            }
            return dynamicattr;
        }

        /// <summary>
        /// 通过属性名删除动态属性
        /// </summary>
        /// <param name="attributeName"></param>
        /// <returns>
        /// 返回被删除的属性。没有删除返回null
        /// </returns>
        public DynamicAttribute RemoveAttribute(string attributeName)
        {
            if(m_attributeDict.Keys.Contains(attributeName))
            {
                DynamicAttribute attribute = GetAttribute(attributeName);
                // The attribute is detached before OnAttributeRemoving runs, so handlers see it
                // without a parent; its id is kept for the next Serialize.
                attribute.ParentSet = null;
                m_attributeDict.Remove(attributeName);
                m_deletedAttributeList.Add(attribute.GetAttributeId());
                if (OnAttributeRemoving != null)
                {
                    OnAttributeRemoving(attribute);
                }
                return attribute;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 通过属性ID删除动态属性
        /// </summary>
        public DynamicAttribute RemoveAttribute(uint attributeId)
        {
            DynamicAttribute attribute = GetAttribute(attributeId);
            if (attribute == null)
            {
                return null;
            }
            // Removal by id resolves the name and then takes the name-based path, so both
            // overloads record the deletion and raise the same event.
            return RemoveAttribute(attribute.GetAttributeName());
        }

        /// <summary>
        /// 计算所有公式属性
        /// </summary>
        public virtual void ComputeFomulaAttributeResult()
        {
            // Recomputes every formula attribute whatever the state of its computed flag.
            foreach(var item in m_attributeDict)
            {
                if (item.Value.Formula!=null)
                {
                    item.Value.ComputeFormulaResult();
                }
            }
        }

        public void DestoryAllAttributes()
        {
            foreach(var item in m_attributeDict)
            {
                DynamicAttribute attribute = item.Value;
                attribute.ParentSet = null;
                m_deletedAttributeList.Add(attribute.GetAttributeId());
                if (OnAttributeRemoving != null)
                {
                    OnAttributeRemoving(attribute);
                }
            }

            // The dictionary is cleared after the loop because removing entries while enumerating
            // it would throw.
            m_attributeDict.Clear();
        }

        /// <summary>
        /// 获取改变了的动态属性的数量
        /// </summary>
        public UInt32 GetAttributeChangedCount()
        {
            //计算。
            UInt32 changedNum = 0;
            // Counts attributes with any change mark whether or not they are serializable, so the
            // result can exceed the count that Serialize writes.
            foreach (KeyValuePair<string, DynamicAttribute> var in m_attributeDict)
            {
                if (var.Value.ChangeType != EChangedType.ECT_NONE)
                {
                    changedNum++;
                }   
            }

            changedNum += (uint)m_deletedAttributeList.Count;

            return changedNum;
        }

        /// <summary>
        /// 序列化如下
        /// Uint32   改变的属性数量
        /// uint32    改变属性模板ID
        /// Uint8      该属性改变状态 
        /// </summary>
        public void Serialize(MemoryArchive stream, bool fullSync)
        {
            //计算序列化的属性数量
            uint attrChangedNum = 0;
            // This first pass only counts, because the total must be written before any entry.
            // Example: one changed serializable attribute, one unchanged one, one changed
            // non-serialized one and one deleted id give 2 in a delta and 3 in a full sync.
            foreach (KeyValuePair<string, DynamicAttribute> var in m_attributeDict)
            {
                if (!var.Value.IsSerialize)
                    continue;
                if (!fullSync)
                {
                    if (var.Value.ChangeType == EChangedType.ECT_NONE)
                        continue;
                }
                attrChangedNum +=1;
            }

            attrChangedNum += (uint)m_deletedAttributeList.Count;

            //写入变更属性数量
            stream.SetUInt(attrChangedNum);

            // Deletions are written first, each as the delete byte followed by the template id,
            // with no value after it.
            for (int i = 0; i < m_deletedAttributeList.Count; i++)
            {
                byte attrChanged = ATTR_DELETE;
                stream.SetByte(attrChanged);
                stream.SetUInt(m_deletedAttributeList[i]);
            }
            
            
            //序列化属性数据
            foreach (KeyValuePair<string, DynamicAttribute> var in m_attributeDict)
            {
                if (!var.Value.IsSerialize)
                    continue;
                if (!fullSync)
                {
                    if (var.Value.ChangeType == EChangedType.ECT_NONE)
                        continue;
                }
               
                //写入属性变更状态
                byte attrChanged = (byte)var.Value.ChangeType;
                // Each attribute entry is its change-state byte, then its template id, then its
                // value; in a full sync the byte can be ECT_NONE.
                stream.SetByte(attrChanged);

                //写入属性模板ID
                uint templateId = var.Value.GetAttributeId();
                stream.SetUInt(templateId);
                //序列化属性
                var.Value.Serialize(stream);
            }
        }

        /// <summary>
        /// Reads what Serialize writes: a count, then for each entry a state byte and a template
        /// id, followed by a value unless the byte is the delete marker.
        /// </summary>
        public virtual void DeSerialize(MemoryArchive stream)
        {
            //读取变更属性数量
            uint attrNum = 0;
            attrNum = stream.GetUInt();

            for (int i = 0; i < attrNum; i++)
            {
                //读取变更状态
                byte attrChanged = 0;
                attrChanged = stream.GetByte();

                uint attrId = stream.GetUInt();

                if (attrChanged == ATTR_DELETE)
                {
                    // Removing here also adds the id to this set's own deleted list, just as a
                    // local removal would.
                    RemoveAttribute(attrId);
                }
                else
                {
                    DynamicAttribute attribute = GetAttribute(attrId);
                    if (attribute == null)
                    {
                        // An id not yet in the set is created from its template and added, which
                        // raises OnAttributeAdded before the value is read.
                        attribute = AttributeFactory.Instance.CreateAttribute(attrId);
                        AddAttribute(attribute);
                    }
                    attribute.DeSerialize(stream);
                }
            }
        }

        /// <summary>
        /// 属性值变化
        /// </summary>
        /// <param name="attribute"></param>
        public void AttributeChange(DynamicAttribute attribute,Variable preValue)
        {
            // While handlers and dependent formulas run, the attribute is read-only, so a handler
            // that assigns this same attribute throws instead of recursing.
            attribute.IsReadOnly = true;
            if (OnAttributeChanged != null)
            {
                OnAttributeChanged(attribute, preValue);
            }

            ComputeRelativeFormulaAttribute(attribute);
            attribute.IsReadOnly = false;
        }

        /// <summary>
        /// 计算受属性attribute变化的公式属性
        /// </summary>
        /// <param name="kAttribute"></param>
        public void ComputeRelativeFormulaAttribute(DynamicAttribute kAttribute)
        {
            foreach(var item in m_attributeDict)
            {
                if (item.Value.Formula!=null)
                {
                    // A formula is recomputed only when its parameter list contains the changed
                    // attribute's name exactly.
                    bool isContance = item.Value.Formula.ParamNameList.Contains(kAttribute.GetAttributeName());
                    if (isContance)
                        item.Value.ComputeFormulaResult();
                }
            }
        } 

        public void ResetChangedFlags()
        {
            foreach(var item in m_attributeDict)
            {
                item.Value.ChangeType = EChangedType.ECT_NONE;
            }

            // Clearing the deleted list means the next Serialize sends no deletions.
            m_deletedAttributeList.Clear();
        }

        public bool RecordChanged
        {
            get
            {
                return m_recordChanged;
            }
            set
            {
                m_recordChanged = value;
            }
        }

        public Dictionary<string, DynamicAttribute> AttributeDict
        {
            get { return m_attributeDict; }
        }
    }
}
