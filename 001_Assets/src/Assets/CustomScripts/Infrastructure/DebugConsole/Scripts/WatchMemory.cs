/*
 * Named watch values: WatchVar keeps a display name and returns its value boxed as object through
 * GetValue, so float, int, bool and string watches can be read the same way. Each subclass stores
 * one typed value that is set and read through Value.
 */
using UnityEngine;

public abstract class WatchVar
{
    public abstract object GetValue();
    string _name = "Default WatchVar";
    public WatchVar(string name)
    {
        _name = name;
    }

    public string Name
    {
        get { return _name; }
        set { _name = value; }
    }
}

public class WatchFloat : WatchVar
{
    float _value;

    public WatchFloat(string name)
        : base(name)
    {

    }

    public float Value
    {
        get { return _value; }
        set { _value = value; }
    }

    public override object GetValue()
    {
        return _value;
    }
}

public class WatchInt : WatchVar
{
    int _value;
    public WatchInt(string name)
        : base(name)
    {

    }

    public int Value
    {
        get { return _value; }
        set { _value = value; }
    }
    public override object GetValue()
    {
        return _value;
    }
}

public class WatchBool : WatchVar
{
    bool _value;

    public WatchBool(string name)
        : base(name)
    {

    }

    public bool Value
    {
        get { return _value; }
        set { _value = value; }
    }
    public override object GetValue()
    {
        return _value;
    }
}

public class WatchString : WatchVar
{
    string _value;

    public WatchString(string name)
        : base(name)
    {

    }

    public string Value
    {
        get { return _value; }
        set { _value = value; }
    }
    /// <summary>
    /// Returns null until a value is set, whereas the other watch types start at zero or false.
    /// </summary>
    public override object GetValue()
    {
        return _value;
    }
}
