// The host's view of the screen: lists the active widgets (NGUI's and the last OnGUI pass), clicks and types as
// NGUI's camera would (the "OnClick" message to the GameObject; a UIInput's value).
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class HostScreen
{
    public static void Show(TextWriter output)
    {
        foreach (GameObject kRoot in EngineLoop.Roots)
        {
            if (kRoot.activeSelf)
            {
                Show(output, kRoot.transform, kRoot.name);
            }
        }
        foreach (string sControl in EngineLoop.GuiControls)
        {
            output.WriteLine("GUI " + sControl);
        }
    }

    private static void Show(TextWriter output, Transform kNode, string sPath)
    {
        string sValue = Describe(kNode.gameObject);
        if (sValue != null)
        {
            output.WriteLine(sPath + " " + sValue);
        }
        for (int i = 0; i < kNode.childCount; i++)
        {
            Transform kChild = kNode.GetChild(i);
            if (kChild.gameObject.activeSelf)
            {
                Show(output, kChild, sPath + "/" + kChild.name);
            }
        }
    }

    private static string Describe(GameObject kGo)
    {
        UIInput kInput = Existing<UIInput>(kGo);
        if (kInput != null) return "input=\"" + kInput.value + "\"";
        UIToggle kToggle = Existing<UIToggle>(kGo);
        if (kToggle != null) return "toggle=" + (kToggle.value ? "on" : "off");
        UISlider kSlider = Existing<UISlider>(kGo);
        if (kSlider != null) return "slider=" + kSlider.value.ToString("0.##");
        UILabel kLabel = Existing<UILabel>(kGo);
        if (kLabel != null) return "label=\"" + kLabel.text.Replace("\n", "\\n") + "\"";
        UISprite kSprite = Existing<UISprite>(kGo);
        if (kSprite != null && !string.IsNullOrEmpty(kSprite.spriteName)) return "sprite=" + kSprite.spriteName;
        if (Existing<UIButton>(kGo) != null || Existing<UIEventListener>(kGo) != null) return "button";
        return null;
    }

    // the component the object holds, without adding one to a blank placeholder as GetComponent would
    private static T Existing<T>(GameObject kGo) where T : Component
    {
        T[] aFound = kGo.GetComponents<T>();
        return aFound.Length > 0 ? aFound[0] : null;
    }

    // the GameObject at that path from a root ("GameClient/UI/..."), or the only active one whose path ends so
    public static GameObject Find(string sPath)
    {
        List<GameObject> kFound = new List<GameObject>();
        foreach (GameObject kRoot in EngineLoop.Roots)
        {
            Collect(kRoot.transform, kRoot.name, sPath, kFound);
        }
        foreach (GameObject kGo in kFound)
        {
            if (Path(kGo.transform) == sPath) return kGo;
        }
        return kFound.Count == 1 ? kFound[0] : null;
    }

    private static void Collect(Transform kNode, string sPath, string sWanted, List<GameObject> kFound)
    {
        if (!kNode.gameObject.activeSelf) return;
        if (sPath == sWanted || sPath.EndsWith("/" + sWanted)) kFound.Add(kNode.gameObject);
        for (int i = 0; i < kNode.childCount; i++)
        {
            Transform kChild = kNode.GetChild(i);
            Collect(kChild, sPath + "/" + kChild.name, sWanted, kFound);
        }
    }

    private static string Path(Transform kNode)
    {
        return kNode.parent == null ? kNode.name : Path(kNode.parent) + "/" + kNode.name;
    }

    public static void Click(TextWriter output, string sPath)
    {
        GameObject kGo = Find(sPath);
        if (kGo == null && EngineLoop.GuiControls.Contains("Button: " + sPath))
        {
            EngineLoop.ClickGui(sPath);   // the button the last OnGUI pass drew with that text
            return;
        }
        if (kGo == null)
        {
            output.WriteLine("no such object: " + sPath);
            return;
        }
        UICamera.selectedObject = kGo;
        // Only OnClick is sent. NGUI's camera also sends OnPress(true) and OnPress(false) around a
        // click.
        kGo.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
    }

    // a tap on a widget that answers OnPress, as NGUI's camera sends it: OnPress(true) on touch down, OnPress(false) on release
    public static void Press(TextWriter output, string sPath, bool bPressed)
    {
        GameObject kGo = Find(sPath);
        if (kGo == null)
        {
            if (bPressed) output.WriteLine("no such object: " + sPath);
            return;
        }
        UICamera.selectedObject = kGo;
        // A release sends only OnPress(false). NGUI's camera would also send OnClick when a press
        // is released without a drag.
        kGo.SendMessage("OnPress", bPressed, SendMessageOptions.DontRequireReceiver);
    }

    // what a developer does in the editor: adds a script of the game by its class name to a scene object
    public static void Attach(TextWriter output, string sType, string sPath)
    {
        System.Type kType = System.Array.Find(typeof(GameClient).Assembly.GetTypes(), t => t.Name == sType || t.FullName == sType);
        GameObject kGo = Find(sPath);
        if (kType == null || kGo == null || !typeof(MonoBehaviour).IsAssignableFrom(kType))
        {
            output.WriteLine("cannot attach " + sType + " to " + sPath);
            return;
        }
        kGo.AddComponent(kType);
    }

    // NGUI's camera on a drag from FROM released over TO: press, drag start, a move, drag end, release, then OnDrop(FROM) on TO
    public static void Drag(TextWriter output, string sFrom, string sTo)
    {
        GameObject kFrom = Find(sFrom), kTo = Find(sTo);
        if (kFrom == null || kTo == null)
        {
            output.WriteLine("no such object: " + (kFrom == null ? sFrom : sTo));
            return;
        }
        kFrom.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
        kFrom.SendMessage("OnDragStart", SendMessageOptions.DontRequireReceiver);
        kFrom.SendMessage("OnDrag", new Vector2(1f, 1f), SendMessageOptions.DontRequireReceiver);
        kFrom.SendMessage("OnDragEnd", SendMessageOptions.DontRequireReceiver);
        kFrom.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
        // TO gets no OnDragOver before the drop, though NGUI's camera sends one while a drag
        // passes over an object.
        kTo.SendMessage("OnDrop", kFrom, SendMessageOptions.DontRequireReceiver);
    }

    public static void Type(TextWriter output, string sPath, string sText)
    {
        GameObject kGo = Find(sPath);
        UIInput kInput = kGo != null ? kGo.GetComponent<UIInput>() : null;   // a blank placeholder holds the input its prefab would
        if (kInput == null)
        {
            output.WriteLine("no input at: " + sPath);
            return;
        }
        UICamera.selectedObject = kGo;
        kInput.value = sText;
        kGo.SendMessage("OnInput", sText, SendMessageOptions.DontRequireReceiver);
    }
}
