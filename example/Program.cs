// Does the host's part and no more: the game puts a text with its font into the scene, the loader adds the plugin,
// and the engine sends Awake, then Update and OnGUI once a frame.
using System;
using MT2CheatGUI;
using TMPro;
using UnityEngine;

var gameText = new GameObject("Title", typeof(RectTransform)).AddComponent<TextMeshProUGUI>();
gameText.font = new TMP_FontAsset();
gameText.text = "Start";

var manager = new GameObject("BepInEx_Manager");
manager.AddComponent<Plugin>();
manager.SendMessage("Awake");
for (int frame = 1; frame <= 3; frame++)
{
    Time.frameCount = frame;
    Console.WriteLine("frame " + frame);
    manager.SendMessage("Update");
    manager.SendMessage("OnGUI");
}
