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

/// <summary>Setting a new value calls onChange.</summary>
public class UIToggle : MonoBehaviour
{
    public Action onChange;
    private bool _value;

    public bool value
    {
        get => _value;
        set
        {
            if (_value == value)
                return;
            _value = value;
            onChange?.Invoke();
        }
    }
}

/// <summary>Setting a new value calls onChange.</summary>
public class UIPopupList : MonoBehaviour
{
    public Action onChange;
    private string _value;

    public string value
    {
        get => _value;
        set
        {
            if (_value == value)
                return;
            _value = value;
            onChange?.Invoke();
        }
    }
}

public class UIButton : MonoBehaviour
{
    public bool isEnabled = true;
    public Action onClick;
}
