/*
 * An item instance holds a template id, a per-instance guid, its owning ItemSet, and the dynamic
 * attributes it inherits from LogicObj. Clone builds copies, which ItemFactory uses to make
 * instances from templates. The Get...CompoundAttribute methods combine the item's own attributes,
 * refining-hole attributes and percentage-based attributes into a caller's Variable.
 */
using System;
using System.Collections.Generic;

namespace AssemblyCSharp
{
public class Item : LogicObj
{
    /// <summary>
    /// Template id shared by every item of one kind; m_itemGuid is what tells instances apart.
    /// </summary>
    private uint m_Id;
    private ulong m_itemGuid;

    /// <summary>
    /// Set by ItemSet.AddItem.
    /// </summary>
    private ItemSet m_parent;

    public Item()
    {
    }

    public Item(uint itemId)
    {
        m_Id = itemId;
    }

    public Item Clone()
    {
        Item newItem = null;
        // When a Creator is registered it chooses the concrete type for the id; without one, a
        // plain Item is made.
        if (ItemFactory.Instance.Creator != null)
        {
            newItem = ItemFactory.Instance.Creator.CreateItem(m_Id);
        }
        else
        {
            newItem = new Item(m_Id);
        }
        newItem.ItemGuid = m_itemGuid;

        // Each attribute is cloned, so the copy and the source share no attribute objects. Parent
        // is not copied.
        foreach (KeyValuePair<string, DynamicAttribute> item in AttributeDict)
        {
            newItem.AddAttribute(item.Value.Clone());
        }

        return newItem;
    }

    public void GetSelfCompoundAttribute(string attributeName, Variable variable)
    {
        DynamicAttribute localReferAttribute = GetAttribute(attributeName);
        if (localReferAttribute != null)
        {
            // A clone is added so that the stored attribute value itself is not what gets combined
            // into the caller's variable.
            Variable temp = localReferAttribute.AttributeValue.Clone();
            variable += temp;
        }
    }

    public void GetRefiningCompoundAttribute(string attributeName, Variable variable)
    {
        // Checks the holes baptizehole1 to baptizehole3, each holding "name,value". When the name
        // matches, the value is parsed and added; for example "atk,12.5" adds 12.5 for
        // attributeName atk. A matching entry with no second field, or with a non-numeric one,
        // throws.
        for (int i = 1; i < 4; i++)
        {
            string strName = "baptizehole";
            DynamicAttribute localReferAttribute = GetAttribute(strName + i);
            if (localReferAttribute != null)
            {
                string baptizeDate = localReferAttribute.AttributeValue.AsString();
                string[] data = baptizeDate.Split(',');
                if (attributeName == data[0])
                {
                    variable += new Variable(float.Parse(data[1]));
                }
            }
        }
    }

    public void GetMonsterCompoundAttribute(string attributeName, Variable variable)
    {
        string prefix = "mgskill";
        Variable monsterAttribute = new Variable(0f);
        DynamicAttribute localReferAttribute = GetAttribute(prefix + attributeName);
        if (localReferAttribute != null)
        {
            Variable temp = localReferAttribute.AttributeValue;
            monsterAttribute += temp.Clone();
        }
        // The attribute is a percentage of the incoming value. With variable 200 and an mgskill
        // value of 10 this adds 20; with no such attribute it adds 0.
        variable += (monsterAttribute.AsFloat() * variable.AsFloat()) / 100.0f;
    }

    public void GetCompoundAttribute(string attributeName, Variable variable)
    {
        // Adds the item's own value first and then the refining holes; the mgskill percentage is
        // not part of this sum.
        GetSelfCompoundAttribute(attributeName, variable);
        GetRefiningCompoundAttribute(attributeName, variable);
    }

    public uint ID
    {
        get { return m_Id; }
        set { m_Id = value; }
    }

    public ulong ItemGuid
    {
        get { return m_itemGuid; }
        set { m_itemGuid = value; }
    }

    public ItemSet Parent
    {
        get { return m_parent; }
        set { m_parent = value; }
    }
}

}
