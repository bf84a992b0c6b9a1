// Replacement of NGUI (UIEventListener): per-GameObject delegates that answer the messages UICamera sends (OnClick, OnPress, OnDrag, OnDrop, OnInput).
using UnityEngine;

/// <summary>
/// Passes five UICamera messages to per-object delegates while NGUITools.IsColliderEnabled(this)
/// holds; unlike NGUI's UIEventListener, it has no hover, select, submit, key or scroll delegates.
/// </summary>
public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);
    public delegate void VectorDelegate(GameObject go, Vector2 delta);
    public delegate void ObjectDelegate(GameObject go, GameObject draggedObject);
    public delegate void StringDelegate(GameObject go, string text);

    public VoidDelegate onClick;
    public BoolDelegate onPress;
    public VectorDelegate onDrag;
    public ObjectDelegate onDrop;
    public StringDelegate onInput;

    private void OnClick()
    {
        if (onClick != null && NGUITools.IsColliderEnabled(this)) onClick(gameObject);
    }

    private void OnPress(bool isPressed)
    {
        if (onPress != null && NGUITools.IsColliderEnabled(this)) onPress(gameObject, isPressed);
    }

    private void OnDrag(Vector2 delta)
    {
        if (onDrag != null && NGUITools.IsColliderEnabled(this)) onDrag(gameObject, delta);
    }

    private void OnDrop(GameObject go)
    {
        if (onDrop != null && NGUITools.IsColliderEnabled(this)) onDrop(gameObject, go);
    }

    private void OnInput(string text)
    {
        if (onInput != null && NGUITools.IsColliderEnabled(this)) onInput(gameObject, text);
    }

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener == null)
        {
            listener = go.AddComponent<UIEventListener>();
        }
        return listener;
    }
}
