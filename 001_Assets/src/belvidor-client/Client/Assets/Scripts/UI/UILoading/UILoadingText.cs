/*
 * Shows a loading caption over a picture: SetText turns on the Camera node, writes the text and
 * picks a background texture from the loading tip table.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    public class UILoadingText : UILogicBase
    {
        public static string assetUrl = "UI/UILoadingText.zwres";
        public void SetText(string sText)
        {
            Transform kCamera = transform.FindChild("Camera");
            kCamera.gameObject.SetActive(true);
            Transform label = GetNodeInUniqueLeafNodeName("Label");
            UILabel lab = label.gameObject.GetComponent<UILabel>();
            lab.text = sText;
            Transform kTexObj = GetNodeInUniqueLeafNodeName("GameObject");
            UITexture kTexture = kTexObj.GetComponent<UITexture>();
            LoadingTipTable kTab = Singleton<DataTableMgr>.Instance.GetDataTable<LoadingTipTable>(DataTableName.LOADING_TIP_TABLE);
            string sTexName = null;
            // A texture is chosen only when a world exists, either the fixed one for its world id
            // or else a random one; with no world the current texture stays.
            if (GameClient.Instance.p_kWorld != null)
            {
                uint worldID = GameClient.Instance.p_kWorld.p_uWorldID;
                sTexName = kTab.GetFixTexName(worldID);
                if (string.IsNullOrEmpty(sTexName))
                {
                    sTexName = kTab.GetRandTexName();
                }
            }
            if (sTexName != null)
            {
                kTexture.mainTexture = Resources.Load("Loading/Texture/" + sTexName, typeof(Texture)) as Texture;
            }
        }
    }
}
