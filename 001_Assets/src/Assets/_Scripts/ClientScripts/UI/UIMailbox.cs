/*
 * Drives the mailbox window. On Awake it requests the mail list, and LoadMails later builds one
 * list cell per entry in MailboxMgr.MailList. The window shows the selected mail's title, body and
 * single attachment, and sends read, delete and claim requests through MailboxMgr. Each cell is
 * cloned from the hidden template named Toggle1 and then renamed to its mail ID, so the
 * delete-all, claim-all and response handlers recover IDs by parsing child names and skip the
 * template. The selected mail's ID is kept in m_SelectMailGuid, and the attachment toggle's name
 * carries the attachment item ID for the tip panel. DeleteMails and ReceiveMails apply the
 * server's replies to MailboxMgr before redrawing cells or rebuilding the list, and OnDestroy
 * recomputes the badge state from what remains.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
    public class UIMailbox : UILogicBase
    {
        public static string assetUrl = "UI/UIMailbox.zwres";

        /// <summary>
        /// Temporary name given to newly cloned cells; ShowMailCell replaces it with the mail ID,
        /// and OnMailCellClick treats a cell still carrying it as no selection.
        /// </summary>
        const string CLONE = "clone";

        Transform m_tMailList;
        Transform m_tMailContent;
        Transform m_tMailCellTemplate;

        Transform m_tYouJianBiaoTi;
        Transform m_tYouJianNeRong;
        Transform m_tFuJianMingCheng;
        Transform m_tFuJianNum;
        Transform m_tFuJianToggle;

        Transform m_tDeleteButton;
        Transform m_tDeleteAllButton;
        Transform m_tReceiveButton;
        Transform m_tReceiveAllButton;

        Transform m_tPanel_Tips;
        /// <summary>
        /// ID of the mail whose content is shown; it starts at 0, is set only by OnMailCellClick,
        /// and is the mail that OnDelete and OnReceive act on.
        /// </summary>
        UInt64 m_SelectMailGuid;
        /// <summary>
        /// Sign of the small vertical nudge applied by SpringThePanel; it is flipped on each call,
        /// so successive nudges alternate between +0.1 and -0.1 instead of adding up in one
        /// direction.
        /// </summary>
        int m_SpringNum = 1;
 
        void Awake()
        {
            // Requests the mail list before the UI is wired up; no cells exist until LoadMails
            // runs.
            Singleton<MailboxMgr>.Instance.SendMailListMsg();
            Init();
        }

        void Init()
        {
            Transform tAnchor = transform.FindChild("Camera/Anchor");

            m_tMailList = tAnchor.FindChild("Panel_MailList");
            // The first cell in the list is the template for every mail cell and stays hidden;
            // every loop over the list's children skips it by its name Toggle1.
            m_tMailCellTemplate = m_tMailList.FindChild("Toggle1");
            m_tMailCellTemplate.gameObject.SetActive(false);
            // Dragging is disabled when the cells fit, and drags have no elastic effect; LoadMails
            // also switches the scroll view off when there are fewer than five mails.
            m_tMailList.GetComponent<UIScrollView>().disableDragIfFits = true;
            m_tMailList.GetComponent<UIScrollView>().dragEffect = UIScrollView.DragEffect.None;

            m_tMailContent = tAnchor.FindChild("Panel_Di/MailContent");
            m_tYouJianBiaoTi = m_tMailContent.FindChild("Label_YouJianBiaoTi");
            m_tYouJianNeRong = m_tMailContent.FindChild("Label_YouJianNeRong");
            m_tFuJianMingCheng = m_tMailContent.FindChild("Label_FuJianMingCheng");
            m_tFuJianNum = m_tMailContent.FindChild("Label_FuJianNum");
            m_tFuJianToggle = m_tMailContent.FindChild("Toggle_FuJian");
            m_tFuJianToggle.gameObject.SetActive(false);

            m_tDeleteButton = tAnchor.FindChild("Panel_Di/ImageButton_Delete");
            m_tDeleteAllButton = tAnchor.FindChild("Panel_Di/ImageButton_DeleteAll");
            m_tReceiveButton = tAnchor.FindChild("Panel_Di/ImageButton_Receive");
            m_tReceiveAllButton = tAnchor.FindChild("Panel_Di/ImageButton_ReceiveAll");

            UIEventListener.Get(tAnchor.FindChild("Panel_Di/ImageButton_X").gameObject).onClick += OnClose;
            UIEventListener.Get(m_tDeleteButton.gameObject).onClick += OnDelete;
            UIEventListener.Get(m_tReceiveButton.gameObject).onClick += OnReceive;
            UIEventListener.Get(m_tDeleteAllButton.gameObject).onClick += OnDeleteAll;
            UIEventListener.Get(m_tReceiveAllButton.gameObject).onClick += OnReceiveAll;

            // Starts with an empty content pane: all content labels, the attachment toggle and the
            // claim button stay hidden until a mail is picked.
            ClearMailContent();

            m_tPanel_Tips = tAnchor.FindChild("Panel_Tips");

            UIEventListener.Get(m_tFuJianToggle.gameObject).onClick += OnFuJianClick;

            // Delete is disabled, including its collider so it receives no clicks, until
            // OnMailCellClick selects a mail.
            UIImageButton button = m_tDeleteButton.GetComponent<UIImageButton>();
            button.isEnabled = false;
            button.GetComponent<BoxCollider>().enabled = false;
        }

        //附件提示tips
        void OnFuJianClick(GameObject go)
        {
            m_tPanel_Tips.gameObject.SetActive(true);
            // ShowMailContent renames the attachment toggle to the attachment's item ID, so the
            // clicked object's name is parsed back into that ID; OnPressScreen hides the tip panel
            // again.
            uint nItemId = (uint)UInt64.Parse(go.name);
            UILabel itemname = m_tPanel_Tips.FindChild("Label_name").GetComponent<UILabel>();
            UILabel itemdes = m_tPanel_Tips.FindChild("Label_Description").GetComponent<UILabel>();

            LabelColor color = LabelColor.WHITE;
            // Item ID 1 is not looked up through ItemFactory; its name and description are fixed
            // strings, and the name is shown in white.
            if (nItemId == 1)
            {
                itemname.text = LabelColorType.GetLabelColorValue(color) + "帮贡" + "[-]";
                itemdes.text = "使用后获得帮贡";
            }
            else
            {
                Item item = Singleton<ItemFactory>.Instance.CreateItem(nItemId);
                // The name colour comes from the item's itemcolor attribute cast to LabelColor,
                // and the description comes from itemtips1.
                color = (LabelColor)item.GetAttribute("itemcolor").AttributeValue.AsInt();
                string colorStr = LabelColorType.GetLabelColorValue(color);
                itemname.text = colorStr + item.GetAttribute("name").AttributeValue.AsString();
                string des = item.GetAttribute("itemtips1").AttributeValue.AsString();
                itemdes.text = des;
            }
        }

        void ClearMailContent()
        {
            // Passing true includes inactive labels, so every label under the content pane is
            // hidden, including the static captions that ShowMailContent turns back on.
            UILabel[] mailLableArray = m_tMailContent.gameObject.GetComponentsInChildren<UILabel>(true);
            for (int i = 0; i < mailLableArray.Length; ++i)
            {
                mailLableArray[i].gameObject.SetActive(false);
            }

            m_tFuJianToggle.gameObject.SetActive(false);
            m_tReceiveButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Fills the content pane for one mail; a null mail leaves the pane as ClearMailContent
        /// left it.
        /// </summary>
        void ShowMailContent(vallerel.Mail_Info mail)
        {
            if (mail == null)
            {
                return;
            }

            m_tMailContent.FindChild("Label_NeiRong").gameObject.SetActive(true);
            m_tMailContent.FindChild("Label_BiaoTi").gameObject.SetActive(true);
            m_tYouJianBiaoTi.gameObject.SetActive(true);
            m_tYouJianNeRong.gameObject.SetActive(true);

            UILabel mailBiaoTi = m_tYouJianBiaoTi.GetComponent<UILabel>();
            UILabel mailNeRong = m_tYouJianNeRong.GetComponent<UILabel>();
            mailBiaoTi.text = mail.sTitle;
            mailNeRong.text = mail.sContent;

            // The attachment section is shown for any value other than eIfHasAttachment_No, which
            // covers both unclaimed and already claimed attachments.
            if (mail.eHasAttachment != vallerel.IfHasAttachment.eIfHasAttachment_No)
            {
                m_tFuJianMingCheng.gameObject.SetActive(true);
            
                m_tFuJianNum.gameObject.SetActive(true);
                m_tFuJianToggle.gameObject.SetActive(true);
                m_tReceiveButton.gameObject.SetActive(true);              
                m_tMailContent.FindChild("Label_FuJianShuLiang").gameObject.SetActive(true);

                UILabel fuJianMingCheng = m_tFuJianMingCheng.GetComponent<UILabel>();
                UILabel fuJianNum = m_tFuJianNum.GetComponent<UILabel>();
                UISprite backGround = m_tFuJianToggle.FindChild("Background").GetComponent<UISprite>();
                UISprite icon = m_tFuJianToggle.FindChild("Sprite").GetComponent<UISprite>();
                // As in OnFuJianClick, item ID 1 uses a fixed sprite from the material atlas and a
                // fixed name instead of an ItemFactory item.
                if (mail.nItemID == 1)
                {
                    backGround.atlas = Singleton<AtlasMgr>.Instance.GetAtlas(AtlasMap.CailiaoAtlas);
                    backGround.spriteName = IconName.BangGong;
                    icon.color = ItemQualityBoxSpriteName.QualityBox_WHITE;
                    fuJianMingCheng.text = "帮贡";
                    fuJianNum.text = mail.nItemCounts.ToString();
                }
                else
                {
                    Item item = Singleton<ItemFactory>.Instance.CreateItem(mail.nItemID);
                    fuJianMingCheng.text = item.GetAttribute("name").AttributeValue.AsString();
                    fuJianNum.text = mail.nItemCounts.ToString();
                    Singleton<UIAuxiliaryFunction>.Instance.SetItemIconAndQualityBox(backGround, icon, item);
                }

                UIImageButton receiveButton = m_tReceiveButton.GetComponent<UIImageButton>();
                UILabel receiveLabel = m_tReceiveButton.FindChild("Label").GetComponent<UILabel>();
                Transform receivebg = m_tReceiveButton.FindChild("Background");

                // Stores the item ID in the toggle's name so that OnFuJianClick can parse it.
                m_tFuJianToggle.name = mail.nItemID.ToString();

                // An unclaimed attachment (Exist) enables the button and its collider. A claimed
                // one (Get) disables both and relabels the button. Any other value leaves the
                // button as it was.
                if (mail.eHasAttachment == vallerel.IfHasAttachment.eIfHasAttachment_Exist)
                {
                    receiveButton.isEnabled = true;
                    receiveLabel.text = "领  取";
                    receiveButton.GetComponent<BoxCollider>().enabled = true;
                }
                else if (mail.eHasAttachment == vallerel.IfHasAttachment.eIfHasAttachment_Get)
                {
                    receiveButton.isEnabled = false;
                    receiveLabel.text = "已领取";
                    receiveButton.GetComponent<BoxCollider>().enabled = false;
                }
            }
        }

        /// <summary>
        /// Draws one list cell and renames it to the mail ID, which is how the list handlers and
        /// response handlers find cells later. All three status icons are hidden first, so a redraw
        /// after a state change shows only the current one.
        /// </summary>
        void ShowMailCell(GameObject mailcell, vallerel.Mail_Info mail)
        {
            if (mail == null || mailcell == null)
            {
                return;
            }

            UITexture readIcon = mailcell.transform.FindChild("Background/Sprite_Read").GetComponent<UITexture>();
            UITexture unreadIcon = mailcell.transform.FindChild("Background/Sprite_Unread").GetComponent<UITexture>();
            UITexture fuJianIcon = mailcell.transform.FindChild("Background/Sprite_Unread/Sprite_FuJian").GetComponent<UITexture>();
            readIcon.gameObject.SetActive(false);
            unreadIcon.gameObject.SetActive(false);
            fuJianIcon.gameObject.SetActive(false);

            UILabel mailCellDate = mailcell.transform.FindChild("Background/Label_Date").GetComponent<UILabel>();
            UILabel mailCellExpired = mailcell.transform.FindChild("Background/Label_Expired").GetComponent<UILabel>();
            UILabel mailCellTitle = mailcell.transform.FindChild("Background/Label_Title").GetComponent<UILabel>();
            mailCellTitle.text = mail.sTitle;

            // Mails expire 15 days after sending, counted in whole days. A mail sent 3 days and 20
            // hours ago has difference.Days 3 and shows 12天后过期. A mail sent 15 or more days ago
            // gets a day value of 0 or less and shows 已过期.
            DateTime nowTime = BtDateTime.GetNowDateTime();
            DateTime sendMailTime = BtDateTime.Time_tToDateTime(mail.nSendDataTime);
            string stSendMailTime = sendMailTime.ToString("MM月dd日");
            mailcell.name = mail.nMailID.ToString();

            TimeSpan difference = nowTime - sendMailTime;
            int day = 15 - difference.Days;
            if (day > 0)
            {
                string tempdays = day.ToString() + "天后过期";
                mailCellExpired.text = tempdays;
            }
            else
            {
                string tempdays = "已过期";
                mailCellExpired.text = tempdays;
            }
            mailCellDate.text = stSendMailTime;

            UIEventListener.Get(mailcell.gameObject).onClick += OnMailCellClick;

            // Read mails end with the gray background and the read icon. Unread mails get the
            // green background and the unread icon, and they show the attachment marker only while
            // the attachment is unclaimed.
            if (mail.eReadStatus == vallerel.MailReadState.eMailState_Read)
            {
                mailcell.transform.FindChild("Background").GetComponent<UISprite>().color = ListItemBgSpriteName.Verdancy;
                mailcell.transform.FindChild("Background").GetComponent<UISprite>().color = ListItemBgSpriteName.Gray;
                readIcon.gameObject.SetActive(true);    
            }
            else
            {
                mailcell.transform.FindChild("Background").GetComponent<UISprite>().color = ListItemBgSpriteName.Verdancy;
                unreadIcon.gameObject.SetActive(true);
                
                if (mail.eHasAttachment == vallerel.IfHasAttachment.eIfHasAttachment_Exist)
                {
                    fuJianIcon.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Registers for screen presses so that taps outside the tip panel can close it; OnDestroy
        /// removes this handler.
        /// </summary>
        void Start()
        {
            ChangeUi(typeof(UIMailbox));
            EventCenter.Instance.m_dPressScreenEvent += OnPressScreen;
            
            BeginUi(gameObject);
        }

        /// <summary>
        /// Sets a button's enabled state and tints its Background sprite to match: white when
        /// enabled, darkened gray when disabled.
        /// </summary>
        void ShowButton(UIButton button, bool isEnabled)
        {
            UILabel label = button.gameObject.transform.FindChild("Label").GetComponent<UILabel>();
            Transform background = button.gameObject.transform.FindChild("Background");
            if (isEnabled)
            {              
                button.isEnabled = true;
                SetSpriteColor(background, Color.white);
            }
            else
            {
                button.isEnabled = false;               
                SetSpriteColor(background, Color.gray * 0.6f);
            }
        }

        /// <summary>
        /// Hides the tip panel on any press that lands neither on the panel nor on one of its
        /// children; presses inside the panel leave it open.
        /// </summary>
        void OnPressScreen(GameObject kGameObject)
        {
            if (kGameObject != null && kGameObject.transform != null && m_tPanel_Tips != null)
            {
                bool bIsSelfClick = kGameObject.transform.IsChildOf(m_tPanel_Tips);
                bool bIsPressSelf = (kGameObject == m_tPanel_Tips.gameObject);
                if (bIsSelfClick == false && bIsPressSelf == false)
                {
                    m_tPanel_Tips.gameObject.SetActive(false);
                }
            }

        }

        void OnClose(GameObject btn)
        {
            UIMgr.instance.CloseUi<UIMailbox>();
        }

        /// <summary>
        /// Deletes only the selected mail and refuses while its attachment is unclaimed. After the
        /// request is sent, the pane is cleared and Delete is disabled; the list itself is rebuilt
        /// only when DeleteMails handles the server's reply.
        /// </summary>
        void OnDelete(GameObject btn)
        {
            List<UInt64> mailids = new List<UInt64>();
            mailids.Add(m_SelectMailGuid);
            vallerel.Mail_Info mail = Singleton<MailboxMgr>.Instance.GetMailInfo(m_SelectMailGuid);

            if (mail.eHasAttachment == vallerel.IfHasAttachment.eIfHasAttachment_Exist)
            {
                //邮件中存在未领取的附件，不可删除
                UIMgr.instance.CallAlertWindow("邮件中还有附件，请先领取。");
            }
            else
            {
                //删除后选择删除按钮不可按
                UIImageButton deleteButton = m_tDeleteButton.GetComponent<UIImageButton>();
                deleteButton.isEnabled = false;
                deleteButton.GetComponent<BoxCollider>().enabled = false;

                Singleton<MailboxMgr>.Instance.SendDeleteMailMsg(mailids);
                ClearMailContent();
            }
        }

        void OnReceive(GameObject btn)
        {            
            // GetMailInfo is used without a null check, so a mail must be selected and still known
            // to MailboxMgr before this runs.
            vallerel.Mail_Info mail = Singleton<MailboxMgr>.Instance.GetMailInfo(m_SelectMailGuid);
            DateTime nowTime = BtDateTime.GetNowDateTime();
            DateTime sendMailTime = BtDateTime.Time_tToDateTime(mail.nSendDataTime);
            //计算时间相隔天数
            TimeSpan difference = nowTime - sendMailTime;
            // Uses TotalDays, so a mail 14.9 days old can still be claimed; its cell shows 1天后过期
            // at that age, because Days is 14.
            if (difference.TotalDays >= 15)
            {
                UIMgr.instance.ShowToast("邮件已经过期！");
            }
            else
            {
                List<UInt64> mailids = new List<UInt64>();
                mailids.Add(m_SelectMailGuid);
                Singleton<MailboxMgr>.Instance.SendReceiveMailMsg(mailids);
            }
        }

        /// <summary>
        /// Collects the ID of every cell by parsing its name. If any mail still has an unclaimed
        /// attachment, the whole request is cancelled with an alert, so one such mail blocks
        /// deleting all the others.
        /// </summary>
        void OnDeleteAll(GameObject btn)
        {
            bool bCanDelete = true;
            List<UInt64> mailids = new List<UInt64>();
            for (int idx = 0; idx < m_tMailList.childCount; idx++)
            {
                Transform mailcell = m_tMailList.GetChild(idx);
                if (mailcell.gameObject.name == "Toggle1")
                {
                    continue;
                }

                UInt64 nMailId = UInt64.Parse(mailcell.gameObject.name);
                mailids.Add(nMailId);

                vallerel.Mail_Info mail = Singleton<MailboxMgr>.Instance.GetMailInfo(nMailId);
                if (mail.eHasAttachment == vallerel.IfHasAttachment.eIfHasAttachment_Exist)
                {
                    //存在未领取的附件无法删除
                    bCanDelete = false;
                }
            }

            if(bCanDelete == false)
            {
                UIMgr.instance.CallAlertWindow("邮件中还有附件，请先领取。");
                return;
            }

            Singleton<MailboxMgr>.Instance.SendDeleteMailMsg(mailids);
            ClearMailContent();
            UIImageButton deleteButton = m_tDeleteButton.GetComponent<UIImageButton>();
            deleteButton.isEnabled = false;
            deleteButton.GetComponent<BoxCollider>().enabled = false;
        }

        /// <summary>
        /// Claims every listed mail that has an unclaimed attachment, all in one request.
        /// </summary>
        void OnReceiveAll(GameObject btn)
        {
            Dictionary<UInt64, vallerel.Mail_Info> mailList = Singleton<MailboxMgr>.Instance.MailList;
            List<UInt64> mailids = new List<UInt64>();
            List<Item> items = new List<Item>();

            for (int idx = 0; idx < m_tMailList.childCount; idx++)
            {
                Transform mailcell = m_tMailList.GetChild(idx);
                if (mailcell.gameObject.name == "Toggle1")
                {
                    continue;
                }

                UInt64 nMailId = UInt64.Parse(mailcell.gameObject.name);
                vallerel.Mail_Info mailInfo = null;
                mailList.TryGetValue(nMailId, out mailInfo);
                // Mails missing from MailList, and mails whose attachment is absent or already
                // claimed, are left out of both lists.
                if (mailInfo != null && mailInfo.eHasAttachment == vallerel.IfHasAttachment.eIfHasAttachment_Exist)
                {
                    Item item = Singleton<ItemFactory>.Instance.CreateItem(mailInfo.nItemID);

                    mailids.Add(nMailId);
                    items.Add(item);
                }
            }

            KitBag bag = GameClient.Instance.SelfPlayer.Data.KitBagSys;
            // Bag space is checked for all collected items together; if they do not all fit,
            // nothing is sent and an alert built from the reported page is shown.
            KitBagPageInfo pageinfo = bag.HaveFreeCountForItems(items);
            if (pageinfo.IsFree)
            {
                Singleton<MailboxMgr>.Instance.SendReceiveMailMsg(mailids);
            }
            else
            {
                string strInfo = Singleton<UIAuxiliaryFunction>.Instance.GetBagInfoStr(pageinfo.Page);
                UIMgr.instance.CallAlertWindow(strInfo);
            }
        }

        /// <summary>
        /// Rebuilds the list from MailList: it destroys the old cells and clones one cell from the
        /// template for each mail, in the dictionary's enumeration order. An empty list disables
        /// the delete-all and claim-all buttons, and this method never re-enables them.
        /// </summary>
        public void LoadMails()
        {
            ClearMailCell();
            Dictionary<UInt64, vallerel.Mail_Info> mailList = Singleton<MailboxMgr>.Instance.MailList;            
            int count = mailList.Count;
            if (count == 0)
            {
                UIImageButton deleteButton = m_tDeleteAllButton.GetComponent<UIImageButton>();
                deleteButton.isEnabled = false;
                deleteButton.GetComponent<BoxCollider>().enabled = false;

                UIImageButton receivebutton = m_tReceiveAllButton.GetComponent<UIImageButton>();
                receivebutton.isEnabled = false;
                receivebutton.GetComponent<BoxCollider>().enabled = false;
            }
            
            GameObject[] cellGoArray = new GameObject[count];
            
            // Fewer than five mails fit without scrolling, so the scroll view is switched off.
            if (count < 5)
            {
                m_tMailList.GetComponent<UIScrollView>().enabled = false;
            }
            else
            {
                m_tMailList.GetComponent<UIScrollView>().enabled = true;
            }
           
            Vector3 vTempPos = m_tMailCellTemplate.localPosition;
            int idx = 0;
            foreach (var item in mailList)
            {
                cellGoArray[idx] = UnityEngine.Object.Instantiate(m_tMailCellTemplate.gameObject) as GameObject;
                cellGoArray[idx].transform.parent = m_tMailCellTemplate.parent;
                cellGoArray[idx].transform.localScale = new Vector3(1, 1, 1);
                cellGoArray[idx].transform.name = CLONE;
                // Cells are stacked 100 units apart, starting at the template's position: with the
                // template at y=0, the third mail (idx 2) lands at y=-200.
                cellGoArray[idx].transform.localPosition = new Vector3(vTempPos.x, vTempPos.y - idx * 100, vTempPos.z);
                cellGoArray[idx].SetActive(true);

                vallerel.Mail_Info mail = item.Value;                
                ShowMailCell(cellGoArray[idx], mail);
                idx++;
            }

            /*collider delay 1 frame, so need to spring the panel next frame,thus mailcell's collider will be effective*/
            StartCoroutine(SpringThePanel());
        }

        /// <summary>
        /// Waits one frame so the new cells' colliders take effect. It then springs the panel 0.1
        /// units up or down from its current position with strength 8. Because the sign alternates,
        /// two rebuilds bring the panel back near where it started.
        /// </summary>
        IEnumerator SpringThePanel()
        {
            yield return null;
            Vector3 pos1 = m_tMailList.localPosition;
            SpringPanel.Begin(m_tMailList.gameObject, new Vector3(pos1.x, pos1.y + m_SpringNum * 0.1f, pos1.z), 8f);
            m_SpringNum = -1 * m_SpringNum;
        }

        /// <summary>
        /// Destroys every cell except the template. Unity's Destroy takes effect at the end of the
        /// frame, so childCount and the child indices stay unchanged while the loop runs.
        /// </summary>
        public void ClearMailCell()
        {
            for (int idx = 0; idx < m_tMailList.childCount; idx++)
            {
                Transform mailcell = m_tMailList.GetChild(idx);
                if (mailcell.gameObject.name == "Toggle1")
                {
                    continue;
                }
                UnityEngine.Object.Destroy(mailcell.gameObject);
            }
        }

        /// <summary>
        /// Selects a mail; clicking the mail that is already selected does nothing. An unread mail
        /// is reported to the server and marked read locally before its cell is redrawn, so the
        /// cell shows the read style at once.
        /// </summary>
        void OnMailCellClick(GameObject tog)
        {
            if (tog.name != CLONE)
            {
                UInt64 nMailId = UInt64.Parse(tog.name);
                if (nMailId == m_SelectMailGuid)
                {
                    return;
                }

                ClearMailContent();
                m_SelectMailGuid = UInt64.Parse(tog.name);

                Dictionary<UInt64, vallerel.Mail_Info> mailList = Singleton<MailboxMgr>.Instance.MailList;
                vallerel.Mail_Info mail = null;
                mailList.TryGetValue(m_SelectMailGuid, out mail);
                if ( mail != null)
                {
                    if (mail.eReadStatus != vallerel.MailReadState.eMailState_Read)
                    {
                        Singleton<MailboxMgr>.Instance.SendReadMailMsg(m_SelectMailGuid);
                        Singleton<MailboxMgr>.Instance.UpdateMailReadByID(m_SelectMailGuid, vallerel.MailReadState.eMailState_Read);
                    }
                    ShowMailCell(tog, mail);           
                    ShowMailContent(mail);
                }
            }

            //选择邮件内容后可以按删除邮件
            UIImageButton deleteButton = m_tDeleteButton.GetComponent<UIImageButton>();
            deleteButton.isEnabled = true;
            deleteButton.GetComponent<BoxCollider>().enabled = true;
        }

        /// <summary>
        /// Handles the server's delete reply: a nonzero uRetCode shows a failure toast and changes
        /// nothing. On success, each returned ID that still has a cell is removed from MailboxMgr,
        /// and then the whole list is rebuilt.
        /// </summary>
        public void DeleteMails(vallerel.S2C_Delete_Mail_Respond kRespond)
        {
            uint ret = kRespond.uRetCode;
            List<UInt64> mailIDList = kRespond.mailIDList;

            if (ret == 0)
            {
                UIMgr.instance.ShowToast("删除邮件成功！");
            }
            else
            {
                UIMgr.instance.ShowToast("删除邮件失败！");
                return;
            }

            foreach (var mailid in mailIDList)
            {
                Transform mailCell = m_tMailList.FindChild(mailid.ToString());
                if (mailCell != null)
                {
                    Singleton<MailboxMgr>.Instance.DeleteMailByID(mailid);
                }
            }
            LoadMails();            
        }

        /// <summary>
        /// Removes the handler added in Start, then recomputes the badge state before the mailbox
        /// red-point message is sent.
        /// </summary>
        public void OnDestroy()
        {
            EventCenter.Instance.m_dPressScreenEvent -= OnPressScreen;
            CheckMail();
            Singleton<RedPointEvent>.Instance.SendMessage(SystemType.MailBox);
        }

        /// <summary>
        /// Sets MailboxMgr.HasNewMail to MailState_New if any mail is unread, otherwise to
        /// MailState_Show if any mail has an unclaimed attachment, otherwise to MailState_Hide. For
        /// example, a read mail with an attachment gives Show, and a later unread mail raises it to
        /// New, which the loop never lowers.
        /// </summary>
        public void CheckMail()
        {
            Dictionary<UInt64, vallerel.Mail_Info> mailList = Singleton<MailboxMgr>.Instance.MailList;            
            int count = mailList.Count;
            MailboxMgr.MailState hasNewMail = MailboxMgr.MailState.MailState_Hide;
            foreach (var item in mailList)
            {
                if ( item.Value.eReadStatus == vallerel.MailReadState.eMailState_Unread)
                {
                    hasNewMail = MailboxMgr.MailState.MailState_New;
                }

                if (item.Value.eHasAttachment == vallerel.IfHasAttachment.eIfHasAttachment_Exist && hasNewMail != MailboxMgr.MailState.MailState_New)
                {
                    hasNewMail = MailboxMgr.MailState.MailState_Show;
                }
            }
            Singleton<MailboxMgr>.Instance.HasNewMail = hasNewMail;
        }

        /// <summary>
        /// Handles the server's claim reply: on failure only a toast is shown. On success, each
        /// returned mail that has a cell is marked read and claimed in MailboxMgr, and its cell is
        /// redrawn.
        /// </summary>
        public void ReceiveMails(vallerel.S2C_Get_Mail_Attach_Respond kRespond)
        {
            uint ret = kRespond.uRetCode;
            List<UInt64> mailIDList = kRespond.mailIDList;

            if (ret == 0)
            {
                UIMgr.instance.ShowToast("领取邮件成功！");            
            }
            else
            {
                UIMgr.instance.ShowToast("领取邮件失败！");
                return;
            }

            foreach (var mailid in mailIDList)
            {
                Transform mailCell = m_tMailList.FindChild(mailid.ToString());
                if (mailCell != null)
                {
                    Singleton<MailboxMgr>.Instance.UpdateMailReadByID(mailid, vallerel.MailReadState.eMailState_Read);
                    Singleton<MailboxMgr>.Instance.UpdateMailReceiveByID(mailid, vallerel.IfHasAttachment.eIfHasAttachment_Get);
                    ShowMailCell(mailCell.gameObject, Singleton<MailboxMgr>.Instance.GetMailInfo(mailid));
                }
            }

            // When exactly one mail was claimed, the content pane is redrawn for it, which
            // switches its claim button to the disabled 已领取 state; when several mails were
            // claimed, the pane is left as it is.
            if (mailIDList.Count == 1)
            {
                ShowMailContent(Singleton<MailboxMgr>.Instance.GetMailInfo(mailIDList[0]));
            }
        }
    }
}
