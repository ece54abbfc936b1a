using System.Linq;
using BepInEx.Logging;
using TMPro;
using UnityEngine;

namespace MT2CheatGUI;

// Renders rich text through a separate TMP_Text with the game's font into RenderTextures, so every size/color/sprite tag works while IMGUI still owns
// input, focus and mouse handling. The text object lives far away at y=-30000 on its own layer, which only the cache's own camera renders.
internal sealed class RichTextCache
{
    const int CanvasSize = 2048;
    const int Layer = 31;            // the only layer the cache camera renders
    const int MaxItems = 160;
    const int RendersPerFrame = 6;
    readonly ManualLogSource log;
    GameObject root;
    Camera cam;
    TextMeshProUGUI tmp;
    TMP_FontAsset font;
    TMP_SpriteAsset sprites;
    bool failed;

    public int Version { get; private set; }   // bumped after every new render

    internal sealed class Item { public RenderTexture texture; public float width, height; public int lastUsed; }
    readonly System.Collections.Generic.Dictionary<string, Item> items = new();
    readonly System.Collections.Generic.Dictionary<string, (string text, float w, float fontPx, Color color)> pending = new();

    public RichTextCache(ManualLogSource log) => this.log = log;

    /// <summary>
    /// Color is not part of the key, so the same text in two colors shares one texture.
    /// </summary>
    static string Key(string text, float w, float f) => Mathf.Round(w) + "|" + Mathf.Round(f) + "|" + text;

    // Looks up an already rendered item without queueing a render
    public bool TryPeek(string text, float pixelWidth, float pixelFont, out Item item)
    {
        item = null;
        if (failed || string.IsNullOrEmpty(text)) return false;
        // The width and font size must be rounded and clamped exactly as in TryGet, or the keys
        // never match.
        if (!items.TryGetValue(Key(text, Mathf.Min(Mathf.Round(pixelWidth), CanvasSize), Mathf.Round(pixelFont)), out item)) return false;
        item.lastUsed = Time.frameCount;
        return true;
    }

    // pixelWidth is in pixels and clamped to the canvas size; a miss queues the text for rendering in Update.
    public bool TryGet(string text, float pixelWidth, float pixelFont, Color color, out Item item)
    {
        item = null;
        // Widths below 8 pixels are never rendered or queued.
        if (failed || string.IsNullOrEmpty(text) || pixelWidth < 8) return false;
        pixelWidth = Mathf.Min(Mathf.Round(pixelWidth), CanvasSize);
        var key = Key(text, pixelWidth, Mathf.Round(pixelFont));
        if (items.TryGetValue(key, out item)) { item.lastUsed = Time.frameCount; return true; }
        if (!pending.ContainsKey(key))
            pending[key] = (text, pixelWidth, Mathf.Round(pixelFont), color);    // the first requested color per key wins
        return false;
    }

    // Call once a frame outside any GUI pass; does at most RendersPerFrame so a list of colored names doesn't become an OnGUI-phase hitch
    public void Update()
    {
        if (pending.Count == 0 || failed) return;
        try
        {
            if (!Setup()) return;
            // ToList takes a snapshot, so removing entries inside the loop does not break the
            // enumeration.
            foreach (var kv in pending.Take(RendersPerFrame).ToList())
            {
                pending.Remove(kv.Key);
                Render(kv.Key, kv.Value.text, kv.Value.w, kv.Value.fontPx, kv.Value.color);
            }
            Evict();
        }
        catch (System.Exception e) { log.LogWarning("rich text rendering off: " + e.Message); failed = true; pending.Clear(); }   // plain IMGUI thereafter
    }

    void Render(string key, string text, float w, float fontPx, Color color)
    {
        tmp.fontSize = fontPx; tmp.color = color;
        tmp.rectTransform.sizeDelta = new Vector2(w, CanvasSize);
        tmp.text = text;
        tmp.ForceMeshUpdate();
        // Two pixels of padding, with the height held between 4 and the canvas size.
        float h = Mathf.Clamp(Mathf.Ceil(tmp.GetPreferredValues(text, w, 0f).y) + 2, 4, CanvasSize);
        var rt = new RenderTexture((int)w, (int)h, 0, RenderTextureFormat.ARGB32) { hideFlags = HideFlags.HideAndDontSave };
        // Half the texture height, so one world unit maps to one texture pixel at canvas scale 1.
        cam.orthographicSize = h / 2;
        // Puts the camera over the top-left w by h block of the canvas, where the text is pinned.
        // For w=300, h=40 it sits at (-874, 1004), and z=-100 falls inside the 1 to 1000 clip
        // range.
        cam.transform.localPosition = new Vector3(-CanvasSize / 2 + w / 2, CanvasSize / 2 - h / 2, -100);
        cam.targetTexture = rt;
        // Rebuilds the canvas geometry for the new text before the manual render; without it the
        // previous layout could be drawn.
        Canvas.ForceUpdateCanvases();
        cam.Render();
        cam.targetTexture = null;
        items[key] = new Item { texture = rt, width = w, height = h, lastUsed = Time.frameCount };
        Version++;
    }

    void Evict()
    {
        if (items.Count <= MaxItems) return;
        // Oldest lastUsed goes first. ToList is needed because items is changed while the loop
        // runs.
        foreach (var kv in items.OrderBy(k => k.Value.lastUsed).Take(items.Count - MaxItems).ToList())
        { kv.Value.texture.Release(); UnityEngine.Object.Destroy(kv.Value.texture); items.Remove(kv.Key); }
    }

    bool Setup()
    {
        if (root != null) return true;
        FindGameFont();
        // Returning false keeps the pending queue, so the setup is retried on later frames until
        // some game text has a font.
        if (font == null) return false;
        root = new GameObject("MT2CheatGUI_RichText");
        UnityEngine.Object.DontDestroyOnLoad(root);
        root.hideFlags = HideFlags.HideAndDontSave; root.layer = Layer;
        root.transform.position = new Vector3(0, -30000, 0);
        var camGo = new GameObject("Camera") { layer = Layer };
        camGo.transform.SetParent(root.transform, false);
        cam = camGo.AddComponent<Camera>();
        cam.enabled = false; cam.orthographic = true; cam.clearFlags = CameraClearFlags.SolidColor;
        cam.backgroundColor = new Color(0, 0, 0, 0); cam.cullingMask = 1 << Layer; cam.nearClipPlane = 1; cam.farClipPlane = 1000;
        var canvasGo = new GameObject("Canvas", typeof(RectTransform)) { layer = Layer };
        canvasGo.transform.SetParent(root.transform, false);
        var canvas = canvasGo.AddComponent<Canvas>();
        canvas.renderMode = RenderMode.WorldSpace; canvas.worldCamera = cam;
        var canvasRt = (RectTransform)canvasGo.transform;
        canvasRt.sizeDelta = new Vector2(CanvasSize, CanvasSize);
        canvasRt.localPosition = Vector3.zero; canvasRt.localScale = Vector3.one;
        var go = new GameObject("Text", typeof(RectTransform)) { layer = Layer };
        go.transform.SetParent(canvasGo.transform, false);
        tmp = go.AddComponent<TextMeshProUGUI>();
        tmp.font = font;
        if (sprites != null) tmp.spriteAsset = sprites;
        tmp.richText = true; tmp.enableWordWrapping = true;
        tmp.alignment = TextAlignmentOptions.TopLeft; tmp.raycastTarget = false;
        var r = tmp.rectTransform; r.pivot = r.anchorMax = r.anchorMin = new Vector2(0, 1); r.anchoredPosition = Vector2.zero;
        return true;
    }

    // Borrows the font and sprite asset of a text object already in the game, preferring one that shows CJK text
    void FindGameFont()
    {
        foreach (var t in UnityEngine.Object.FindObjectsOfType<TMP_Text>())
        {
            if (t == null || t.font == null || string.IsNullOrEmpty(t.text)) continue;
            // Range of CJK Unified Ideographs.
            bool cjk = t.text.Any(ch => ch >= 0x4E00 && ch <= 0x9FFF);
            if (font == null || cjk) { font = t.font; sprites = t.spriteAsset; }   // keep first, prefer CJK
            if (cjk) break;
        }
        if (sprites == null) sprites = TMP_Settings.defaultSpriteAsset;
    }
}
