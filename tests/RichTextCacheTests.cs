using System.Linq;
using BepInEx.Logging;
using MT2CheatGUI;
using TMPro;
using UnityEngine;
using Xunit;

// The stand-in's scene is shared, so no two tests run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RichTextCacheTests
{
    /// <summary>
    /// xUnit builds a new class instance for each test, so every test gets a fresh cache.
    /// </summary>
    readonly RichTextCache cache = new(new ManualLogSource("test"));

    public RichTextCacheTests()
    {
        // Without this, components left by earlier tests would stay in the scene, and CacheText's
        // Single would throw once two cache text objects exist.
        foreach (var c in Object.FindObjectsOfType<Component>()) Object.Destroy(c);
    }

    static TMP_Text AddGameText(string text)
    {
        var t = new GameObject("game text").AddComponent<TMP_Text>();
        t.font = new TMP_FontAsset(); t.text = text;
        return t;
    }

    // The cache's own text object; game texts here are plain TMP_Text.
    static TMP_Text CacheText() => Object.FindObjectsOfType<TextMeshProUGUI>().Single();

    [Fact]
    public void RendersAQueuedTextOnTheNextUpdate()
    {
        AddGameText("Start");
        var text = new string('x', 40);   // 40 characters of 10 pixels wrap to 2 lines at 300
        Assert.False(cache.TryGet(text, 300.4f, 20, Color.white, out _));
        cache.Update();
        Assert.True(cache.TryGet(text, 300.4f, 20, Color.white, out var item));
        // The width 300.4 comes back as 300 for both the texture and the item.
        Assert.Equal((300, 300f, 42, 42f), (item.texture.width, item.width, item.texture.height, item.height));
        Assert.Equal(1, cache.Version);
    }

    [Fact]
    public void PeekFindsWhatTryGetRenderedAndNeverQueues()
    {
        AddGameText("Start");
        cache.TryGet("a", 300, 20, Color.white, out _);
        cache.TryGet("b", 5000, 20, Color.white, out _);
        cache.Update();
        // A request at 299.6 by 20.2 finds the item made at 300 by 20, and "b", asked for at 5000,
        // was made 2048 wide.
        Assert.True(cache.TryPeek("a", 299.6f, 20.2f, out var a));
        Assert.Equal(300, a.width);
        Assert.True(cache.TryPeek("b", 3000, 20, out var b));
        Assert.Equal(2048, b.width);
        Assert.False(cache.TryPeek("c", 300, 20, out _));
        // "c" was only peeked, so this Update renders nothing and Version stays 2.
        cache.Update();
        Assert.Equal(2, cache.Version);
    }

    [Fact]
    public void WaitsForAGameFontAndPrefersOneThatShowsCjk()
    {
        cache.TryGet("a", 300, 20, Color.white, out _);
        cache.Update();
        // With no game text in the scene there is no font to borrow, so the queued text waits.
        Assert.Equal(0, cache.Version);
        AddGameText("Start");
        var cjk = AddGameText("开始");
        cache.Update();
        Assert.Equal(1, cache.Version);
        Assert.Same(cjk.font, CacheText().font);
    }

    [Fact]
    public void EvictsTheLeastRecentlyUsedPast160Items()
    {
        AddGameText("Start");
        // Adds 161 texts, t0 to t160, one per frame. Peeking t0 in the last round marks it used,
        // so when t160 is added, t1 is the least recently used and is evicted.
        for (int i = 0; i <= 160; i++)
        {
            if (i == 160) cache.TryPeek("t0", 300, 20, out _);
            Time.frameCount++;
            cache.TryGet("t" + i, 300, 20, Color.white, out _);
            cache.Update();
        }
        Assert.True(cache.TryPeek("t0", 300, 20, out _));
        Assert.False(cache.TryPeek("t1", 300, 20, out _));
        Assert.True(cache.TryPeek("t2", 300, 20, out _));
    }

    [Fact]
    public void NeverQueuesEmptyTextOrWidthsUnder8()
    {
        AddGameText("Start");
        cache.TryGet("", 300, 20, Color.white, out _);
        cache.TryGet("a", 7.9f, 20, Color.white, out _);
        cache.Update();
        Assert.Equal(0, cache.Version);
    }

    [Fact]
    public void OneTextInTwoColoursSharesATextureInTheFirstColour()
    {
        AddGameText("Start");
        var red = new Color(1, 0, 0, 1);
        // The second request differs only in colour, so it finds the red request's pending entry
        // and adds no render.
        cache.TryGet("a", 300, 20, red, out _);
        cache.TryGet("a", 300, 20, Color.white, out _);
        cache.Update();
        Assert.True(cache.TryGet("a", 300, 20, Color.white, out _));
        Assert.Equal(1, cache.Version);
        Assert.Equal(red, CacheText().color);
    }

    [Fact]
    public void RendersAtMostSixAnUpdate()
    {
        AddGameText("Start");
        // Of seven queued texts, six render on the first Update and the seventh on the next.
        for (int i = 0; i < 7; i++) cache.TryGet("t" + i, 300, 20, Color.white, out _);
        cache.Update();
        Assert.Equal(6, cache.Version);
        cache.Update();
        Assert.Equal(7, cache.Version);
    }

    [Fact]
    public void PluginDrawsItsNameAsALabelThenAsATexture()
    {
        AddGameText("Start");
        var output = new System.IO.StringWriter();
        System.Console.SetOut(output);
        var manager = new GameObject("BepInEx_Manager");
        manager.AddComponent<Plugin>();
        manager.SendMessage("Awake");
        // In frame one, Update has nothing queued and OnGUI's TryGet queues the title, so a label
        // is drawn. In frame two, Update renders the title and OnGUI draws its texture.
        for (int frame = 0; frame < 2; frame++) { manager.SendMessage("Update"); manager.SendMessage("OnGUI"); }
        var drawn = output.ToString().Split('\n');
        Assert.StartsWith("GUI.Label", drawn[0]);
        Assert.StartsWith("GUI.DrawTexture", drawn[1]);
    }
}
