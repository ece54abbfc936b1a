// Stand-in for TextMesh Pro, the engine's text package: no glyph is shaped or drawn. GetPreferredValues measures plainly,
// each character half the font size wide, wrapped at the width, one font size a line.
using System;
using UnityEngine;

namespace TMPro;

public class TMP_Text : Component
{
    public TMP_FontAsset font;
    public TMP_SpriteAsset spriteAsset;
    public string text;
    public float fontSize;
    public Color color;
    public bool richText, enableWordWrapping, raycastTarget;
    public TextAlignmentOptions alignment;
    public RectTransform rectTransform => (RectTransform)transform;

    public void ForceMeshUpdate() { }

    public Vector2 GetPreferredValues(string text, float width, float height) =>
        new(width, Math.Max(1, (float)Math.Ceiling(text.Length * fontSize / 2 / width)) * fontSize);
}

public class TextMeshProUGUI : TMP_Text { }

public class TMP_FontAsset : UnityEngine.Object { }

public class TMP_SpriteAsset : UnityEngine.Object { }

public static class TMP_Settings { public static TMP_SpriteAsset defaultSpriteAsset; }

public enum TextAlignmentOptions { TopLeft }
