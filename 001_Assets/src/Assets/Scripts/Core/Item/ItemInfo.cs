/*
 * Plain data holder that pairs an item template id with a count and has no logic of its own.
 */
namespace AssemblyCSharp
{

public class ItemInfo
{
    private uint m_itemId;
    private uint m_count;

    public ItemInfo()
    {

    }

    public uint ItemId
    {
        get { return m_itemId; }
        set { m_itemId = value; }
    }

    public uint Count
    {
        get { return m_count; }
        set { m_count = value; }
    }
}

}
