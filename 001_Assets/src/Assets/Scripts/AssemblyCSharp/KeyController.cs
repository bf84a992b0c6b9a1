/*
 * Singleton created at static initialization. When its Update is called each frame, it sends the
 * open chat window a SendWord message whenever Enter or keypad Enter is pressed; nothing happens
 * while chat is closed.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    public class KeyController
    {
        public KeyController()
        {
        }

        private static KeyController m_kKeyController = new KeyController();

        public static KeyController Instance
        {
            get
            {
                return m_kKeyController;
            }
        }

        public void Update(float fDeltaTime)
        {
            if (Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return))
            {
                if (UIMgr.instance.IsOpen<UIChat>())
                {
                    UIMgr.instance.SendMessage<UIChat, GameObject>("SendWord", GameClient.Instance.gameObject);
                }
            }
        }
    }
}
