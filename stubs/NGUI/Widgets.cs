// Stand-in for NGUI's widgets and controls (UIWidget, UILabel, UISprite, UIToggle, UIPopupList,
// UIButton): they keep their state and call their handlers; nothing is drawn.
using System;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
    public int depth;

    public float alpha
    {
        get => color.a;
        set => color.a = value;
    }
}

public class UILabel : UIWidget
{
    public string text = string.Empty;
}

public class UISprite : UIWidget
{
    public string spriteName;
}

/// <summary>A control holding a value; setting a new value calls onChange.</summary>
public abstract class UIValueControl<T> : MonoBehaviour
{
    public Action onChange;
    private T _value;

    public T value
    {
        get => _value;
        set
        {
            if (Equals(_value, value))
                return;
            _value = value;
            onChange?.Invoke();
        }
    }
}

public class UIToggle : UIValueControl<bool>
{
}

public class UIPopupList : UIValueControl<string>
{
}

public class UIButton : MonoBehaviour
{
    public bool isEnabled = true;
    public Action onClick;
}
