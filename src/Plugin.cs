using BepInEx;
using UnityEngine;

namespace MT2CheatGUI;

// The class that the loader creates: it owns the rich text cache, lets it render once a frame and draws the mod's name through it.
[BepInPlugin("mt2cheatgui", Name, "1.0.0")]
public sealed class Plugin : BaseUnityPlugin
{
    const string Name = "MT2CheatGUI";
    const string Title = "<b>" + Name + "</b>";
    RichTextCache richText;

    void Awake() => richText = new RichTextCache(Logger);

    void Update() => richText.Update();

    // Plain IMGUI until the cache has rendered the title, or when rendering is off.
    void OnGUI()
    {
        if (richText.TryGet(Title, 300, 20, Color.white, out var item))
            GUI.DrawTexture(new Rect(10, 10, item.width, item.height), item.texture);
        else
            GUI.Label(new Rect(10, 10, 300, 30), Title);
    }
}
