/*
 * Data holder describing one bag page: which page it is, and whether it is free.
 */
namespace AssemblyCSharp
{

public class KitBagPageInfo
{
	private KitBagePageDefine m_Page;		// 包裹页索引
    private bool m_IsFree;                  // 是否免费
	public KitBagPageInfo (){}
	
	public KitBagePageDefine Page
	{
		get{ return m_Page;}
		set{ m_Page = value;}
	}

    public bool IsFree
    {
        get { return m_IsFree; }
        set { m_IsFree = value; }
    }
}

}
