using System;
using UnityEngine;
using GoogleMobileAds.Api;

/// <summary>
/// Does the engine's part for the Collection screen: starts GameManager, writes the saved progress given as
/// name=value arguments, builds the scene, then runs one second of frames for each input line.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        GameManager manager = GameManager.Instance;
        foreach (string arg in args)
        {
            string[] pair = arg.Split('=');
            EncryptedPlayerPrefs.SetInt(pair[0], int.Parse(pair[1]));
        }
        BuildCollection();

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            Console.WriteLine("> " + line);
            if (line == "Escape") Input.pressed.Add(KeyCode.Escape);
            else if (line == "reward") RewardBasedVideoAd.Instance.Show();
            else if (line == "Collection") BuildCollection();
            // As an NGUI button click: the message goes to the object, with the clicked object as argument.
            else GameObject.Find(words[0]).SendMessage(words[1], words.Length > 2 ? GameObject.Find(words[2]) : null);
            RunSecond();

            foreach (UILabel label in GameObject.FindObjectsOfType(typeof(UILabel)))
                Console.WriteLine("  label " + label.text);
            foreach (UI2DSprite sprite in GameObject.FindObjectsOfType(typeof(UI2DSprite)))
                Console.WriteLine($"  sprite {sprite.sprite2D?.name} {sprite.width}x{sprite.height} y scale {sprite.transform.localScale.y:0.##}");
            GameObject view = GameObject.Find("ScrollView");
            if (view != null) Console.WriteLine("  view x " + view.transform.localPosition.x);
        }
        foreach (GameObject go in GameObject.FindObjectsOfType(typeof(GameObject))) go.SendMessage("OnApplicationQuit");
    }

    /// <summary>
    /// The Collection scene as its scene file holds it; CollectionScene's Awake runs once its fields are set.
    /// </summary>
    public static GameObject BuildCollection()
    {
        Make("Main Camera", null, typeof(Camera));
        GameObject view = Make("ScrollView", null, typeof(UIScrollView), typeof(UIPanel));
        GameObject grid = Make("Grid", view.transform, typeof(UIGrid), typeof(UICenterOnChild));
        for (int i = 1; i < 6; i++)
        {
            GameObject chapter = Make("chapter" + i, grid.transform);
            chapter.transform.localPosition = new Vector3(450 * (i - 1), 0f, 0f);
            Transform stages = Make("grid", chapter.transform).transform;
            for (int k = 1; k <= (i < 5 ? 9 : 1); k++)
            {
                Transform stage = Make("stage" + k, stages).transform;
                Make("bg", stage);
                GameObject dino = Make("dino", stage, typeof(UI2DSprite));
                Make("opennum", dino.transform, typeof(UILabel));
                dino.SetActive(false);
            }
        }

        GameObject collection = Make("Collection", null);
        collection.SetActive(false);
        Make("next", collection.transform);
        Make("back", collection.transform);
        GameObject info = Make("InfoPopUp", collection.transform);
        GameObject infoDino = Make("dino", Make("Bg", info.transform).transform, typeof(UI2DSprite));
        Make("dinodesc", infoDino.transform, typeof(UI2DSprite));
        info.SetActive(false);

        CollectionScene scene = collection.AddComponent<CollectionScene>();
        scene.grid = grid.GetComponent<UIGrid>();
        scene.center = grid.GetComponent<UICenterOnChild>();
        scene.sv = view.GetComponent<UIScrollView>();
        scene.showInfoPopUp = info;
        collection.SetActive(true);
        return collection;
    }

    /// <summary>
    /// One second of 30 frames; each sends Update to every active object. A pressed key lasts one frame.
    /// </summary>
    public static void RunSecond()
    {
        for (int frame = 0; frame < 30; frame++)
        {
            Time.deltaTime = Time.timeScale / 30f;
            foreach (GameObject go in GameObject.FindObjectsOfType(typeof(GameObject)))
            {
                if (go != null) go.SendMessage("Update");
            }
            Input.pressed.Clear();
        }
    }

    static GameObject Make(string name, Transform parent, params Type[] components)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent;
        foreach (Type type in components) go.AddComponent(type);
        return go;
    }
}
