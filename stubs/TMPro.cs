// Stand-in for TextMeshPro: TMP_Text and TextMeshProUGUI hold their text.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro;

/// <summary>
/// TextMeshPro declares TMP_Text abstract; this stub's TMP_Text can be added directly.
/// </summary>
public class TMP_Text : Graphic
{
    [SerializeField] private string _text = "";

    public virtual string text
    {
        get => _text;
        set => _text = value;
    }
}

public class TextMeshProUGUI : TMP_Text
{
}
