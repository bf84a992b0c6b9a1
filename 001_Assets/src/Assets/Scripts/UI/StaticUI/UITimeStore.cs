/*
 * Lists the limited-time store items from TimeStoreMgr in cells of six slots, cloning the cell as
 * needed, and opens a purchase dialog showing the clicked item's name. Start hides the dialog,
 * wires its buttons and the close button, reads the item count and then fills the slots through
 * SetItem.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    class UITimeStore : UILogicBase
    {
        #region UI加载路径
        public static string assetUrl = "UI/UILimited_TimeMall.zwres";

        #endregion
        /// <summary>
        /// Read once in Start; SetItem uses it both to size the cell count and to decide which
        /// slots get filled.
        /// </summary>
        private uint m_itemNum;


        private uint m_itemWindowNum;

        private Transform m_closeButton;

        private Transform m_itemWindow;

        private Transform m_buyItemWindow;

        private Transform m_cancelButton;

        private Transform m_backButton;

        private Transform m_buyButton;

        private UILabel m_buyItemName;

        void Start()
        {          
            ChangeUi(typeof(UITimeStore));
            m_buyItemWindow = transform.FindChild("Camera/Anchor_Goumaicaidan");
            m_buyItemWindow.gameObject.SetActive(false);

            m_buyItemName = m_buyItemWindow.Find("Panel/Label_Biaoti").GetComponent<UILabel>();

            m_cancelButton = m_buyItemWindow.Find("Panel/ImageButton_Quxiao");
            m_backButton = m_buyItemWindow.Find("Panel/Button_Guanbi");
            m_buyButton = m_buyItemWindow.Find("Panel/ImageButton_Goumai");

            UIEventListener.Get(m_cancelButton.gameObject).onClick += this.CancelBuy;
            UIEventListener.Get(m_backButton.gameObject).onClick += this.CancelBuy;
            UIEventListener.Get(m_buyButton.gameObject).onClick += this.BuyItem;
           
            
            m_closeButton = transform.FindChild("Camera/Anchor_Xianshishangcheng/Panel_Di/Button_Guanbi");
            m_itemWindow = transform.FindChild("Camera/Anchor_Xianshishangcheng/Panel/GameObject");
            UIEventListener.Get(m_closeButton.gameObject).onClick += CloseStore;
            m_itemNum = (uint)Singleton<TimeStoreMgr>.Instance.GetItems().Count;
            SetItem();
            BeginUi(gameObject);
        }

        void CloseStore(GameObject button)
        {
            UIMgr.instance.CloseUi<UITimeStore>();
        }

        private void SetItem()
        {
            // One clone for each full group of six: 14 items gives 14/6 = 2, so cell1 is copied to
            // cell2, then cell2 to cell3, each placed 280 right of its source.
            for (int i = 0; i < m_itemNum / 6; i++)
            {
                Transform t_Transform = m_itemWindow.transform.Find("GameObject_cell" + (i + 1));
                // Cloning runs before the fill loop renames slots, so every copy still holds
                // Shangpin1 to Shangpin6 for the Find below.
                GameObject t_Prefab = Instantiate(t_Transform.gameObject) as GameObject;
                t_Prefab.transform.parent = t_Transform.transform.parent;
                t_Prefab.transform.localScale = new Vector3(1, 1, 1);
                t_Prefab.name = ("GameObject_cell" + (i + 2)).ToString();
                t_Prefab.transform.localPosition = new Vector3(t_Transform.localPosition.x + 280, t_Transform.localPosition.y, t_Transform.localPosition.z);
            }
            // A count that is an exact multiple of six, such as 12, gives 3 cells with the last
            // cell's slots all hidden; 0 items gives one hidden cell.
            m_itemWindowNum = m_itemNum / 6 + 1;

            for (int j = 1; j <= m_itemWindowNum; j++)
            {
                Transform cell = m_itemWindow.transform.Find("GameObject_cell" + (j));
                for (int k = 1; k <= 6; k++)
                {
                    Transform shangpin = cell.transform.Find("Shangpin" + k);
                    // Slot k of cell j holds item (j-1)*6 + k, counting from one; with 14 items,
                    // cell3 slot 2 is list index 13 and slots 3 to 6 of that cell are hidden.
                    if ((j - 1) * 6 + k <= m_itemNum)
                    {
                        TimeStoreItem t_TimeStoreItem = Singleton<TimeStoreMgr>.Instance.GetItems()[(j - 1) * 6 + k - 1];
                        shangpin.gameObject.name = t_TimeStoreItem.ItemID.ToString();
                        shangpin.Find("Label_Jiage").GetComponent<UILabel>().text = t_TimeStoreItem.ItemPrice.ToString();
                        shangpin.Find("Label_Shuliang").GetComponent<UILabel>().text = t_TimeStoreItem.ItemNum.ToString();
                        shangpin.Find("Label_Shangpinming").GetComponent<UILabel>().text = t_TimeStoreItem.ItemName.ToString();
                        // MoneyType 2 shows the Jinyuanbao sprite and 3 shows the Yinyuanbao one;
                        // other values leave both as the prefab set them.
                        if (t_TimeStoreItem.MoneyType == 2)
                        {
                            shangpin.Find("Sprite_Jinyuanbao").GetComponent<UISprite>().gameObject.SetActive(true);
                            shangpin.Find("Sprite_Yinyuanbao").GetComponent<UISprite>().gameObject.SetActive(false);
                        }
                        else if (t_TimeStoreItem.MoneyType == 3)
                        {
                            shangpin.Find("Sprite_Jinyuanbao").GetComponent<UISprite>().gameObject.SetActive(false);
                            shangpin.Find("Sprite_Yinyuanbao").GetComponent<UISprite>().gameObject.SetActive(true);
                        }
                        UIEventListener.Get(shangpin.Find("Toggle").GetComponent<UIToggle>().gameObject).onClick += this.BuyWindow;

                    }
                    else
                    {
                        shangpin.gameObject.SetActive(false);
                    }
                }
            }
        }

        void BuyWindow(GameObject toggle)
        {
            // The name is read from the clicked toggle's sibling Label_Shangpinming, the text
            // SetItem wrote there.
            m_buyItemName.text = toggle.transform.parent.Find("Label_Shangpinming").GetComponent<UILabel>().text;
            m_buyItemWindow.gameObject.SetActive(true);
        }

        void CancelBuy(GameObject button)
        {
            m_buyItemWindow.gameObject.SetActive(false);
        }

        void BuyItem(GameObject button)
        {

        }
    }
}
