/*
 * Keeps one lazily created HideOthers whose IsHide flag, false until set, is shared by every
 * caller reading it through instance.
 */
namespace AssemblyCSharp
{
    //隐藏其他窗口
    public class HideOthers
    {
        public HideOthers()
        {
        }

        static private HideOthers _singleton = null;
        static public HideOthers instance //属性
        {
            get
            {
                // Created on first read.
                if (_singleton == null)
                {
                    _singleton = new HideOthers();
                }
                return _singleton;
            }
        }

        private bool m_flag = false;
        public bool IsHide
        {
            get { return m_flag; }
            set { m_flag = value; }
        }

    }
}
