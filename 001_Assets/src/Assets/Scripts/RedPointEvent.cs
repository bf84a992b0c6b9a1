/*
 * Hooks player attribute changes, kit bag item events and the end of scene loading, and turns them
 * into messages for the city UI: red point refreshes for named systems, and a level-up effect
 * after loading. InitEvent attaches the handlers and DestroyEvent detaches them, so each InitEvent
 * needs a matching DestroyEvent or every handler runs twice. Messages reach the city UI only while
 * it is open; otherwise they are not sent.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 红点处理逻辑
    /// </summary>
    class RedPointEvent : Singleton<RedPointEvent>
    {
        /// <summary>
        /// 注册事件处理红点设置
        /// </summary>

        public void InitEvent()
        {
            // DestroyEvent removes these only when SelfPlayer is not null, so the same player's
            // data must still be set when it runs.
            GameClient.Instance.SelfPlayer.Data.OnAttributeChanged += AttributeChanged;
            GameClient.Instance.SelfPlayer.Data.KitBagSys.OnObtainItem += ObtainNewItem;
            GameClient.Instance.SelfPlayer.Data.KitBagSys.OnUpdateItem += UpdataItem;
            GameClient.Instance.SelfPlayer.Data.KitBagSys.OnRemovedItem += RemovedItem;
            ProgressScene.INSTANCE.m_dEnd += LoadingEnd;
        }

        private void LoadingEnd()
        {
            uint nowLevel = GameClient.Instance.SelfPlayer.Data.GetAttribute("level").AttributeValue.AsUInt();
            // A before level of zero means nothing was recorded, so no effect plays: before 0 and
            // now 12 skips, while before 11 and now 12 plays the effect and raises a combat power
            // change.
            if (RecordDungeonInfo.instance.PlayerBeforeLvl != nowLevel
                &&RecordDungeonInfo.instance.PlayerBeforeLvl != 0) //检查升级
            {
                UIMgr.instance.SendMessage<UICity>("PlayLevelUpEffect");
                EventCenter.Instance.OnPlayerCombatPowerChangedEvent(CombatPowerType.ShengJi);
            }
            // Sent after any level-up effect, whether or not a level-up happened.
            UIMgr.instance.SendMessage<UICity>("CityStartFunc");
        }

        private void AttributeChanged(DynamicAttribute attribute, Variable preVariable)
        {
            // Attributes not listed leave red points unchanged; a level change refreshes both the
            // Shop and HuoDong points.
            switch (attribute.GetAttributeName())
            {
                case "mgfragmenttimes":
                    SendMessage(SystemType.HuaMo);
                    break;
                case "level":
                    SendMessage(SystemType.Shop);
                    SendMessage(SystemType.HuoDong);
                    break;
                case "viplevel":
                    SendMessage(SystemType.Shop);
                    SendMessage(SystemType.Vip);
                    break;
                case "vipgift":
                    SendMessage(SystemType.Vip);
                    break;
                case "jiutiancount":
                case "jiutianrewardstate":
                    SendMessage(SystemType.NineSword);
                    break;
            }
        }

        private void ObtainNewItem(Item newitem)
        {
            // The itempgid attribute is read as the kit bag page; only the HUAMO and MOCHONG part
            // pages refresh a point, HuaMo and FengMo respectively.
            KitBagePageDefine moveitem = (KitBagePageDefine)(int)newitem.GetAttribute("itempgid").AttributeValue.AsUInt();
            if (moveitem == KitBagePageDefine.HUAMO_PART_KITBAG)
            {
                SendMessage(SystemType.HuaMo);
            }

            if (moveitem == KitBagePageDefine.MOCHONG_PART_KITBAG)
            {
                SendMessage(SystemType.FengMo);
            }
        }

        private void UpdataItem(Item updateItem, Item oldItem)
        {
            // The page is taken from the updated item.
            KitBagePageDefine moveitem = (KitBagePageDefine)(int)updateItem.GetAttribute("itempgid").AttributeValue.AsUInt();
            if (moveitem == KitBagePageDefine.HUAMO_PART_KITBAG)
            {
                SendMessage(SystemType.HuaMo);
            }

            if (moveitem == KitBagePageDefine.MOCHONG_PART_KITBAG)
            {
                SendMessage(SystemType.FengMo);
            }
        }

        private void RemovedItem(Item newitem)
        {
            KitBagePageDefine moveitem = (KitBagePageDefine)(int)newitem.GetAttribute("itempgid").AttributeValue.AsUInt();
            if (moveitem == KitBagePageDefine.HUAMO_PART_KITBAG)
            {
                SendMessage(SystemType.HuaMo);
            }

            if (moveitem == KitBagePageDefine.MOCHONG_PART_KITBAG)
            {
                SendMessage(SystemType.FengMo);
            }
        }


        public void SendMessage(SystemType type)
        {
            // Without the city UI open the request is not sent.
            if (UIMgr.instance.IsOpen<UICity>() == true)
            {
                UIMgr.instance.SendMessage<UICity, SystemType>("SetRedPoint", type);
            }
        }

        /// <summary>
        /// Packs type and visibility into one object array so UICity's SetRedPoint receives both in
        /// a single argument.
        /// </summary>
        public void SendMessage(SystemType type, bool isShow)
        {
            object[] param = new object[2];
            param[0] = type;
            param[1] = isShow;

            if (UIMgr.instance.IsOpen<UICity>() == true)
            {
                UIMgr.instance.SendMessage<UICity, object[]>("SetRedPoint", param);
            }
        }

        public void DestroyEvent()
        {
            if (GameClient.Instance.SelfPlayer != null)
            {
                GameClient.Instance.SelfPlayer.Data.OnAttributeChanged -= AttributeChanged;
                GameClient.Instance.SelfPlayer.Data.KitBagSys.OnObtainItem -= ObtainNewItem;
                GameClient.Instance.SelfPlayer.Data.KitBagSys.OnUpdateItem -= UpdataItem;
                GameClient.Instance.SelfPlayer.Data.KitBagSys.OnRemovedItem -= RemovedItem;
            }
            // Detached regardless of SelfPlayer, matching its unconditional attachment in
            // InitEvent.
            ProgressScene.INSTANCE.m_dEnd -= LoadingEnd;
        }
    }
}
