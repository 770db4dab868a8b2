// Extras area of the game scene: sound (SoundManager, SceneInjector), music playlist, scene loading, event channels,
// inventory and the small motion/effect components, each placed as the saved scene holds it.
using System;
using System.Collections.Generic;
using Audio;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public static partial class GameScenes
{
    public static SoundManager Sound;
    public static SoundSettings SoundSettings;

    // The scene's Sound Manager (music, sfx and voice sources, the "BG" and "UI_Click" clips, SoundSettings with its
    // mixer) and, after it, the SceneInjector that hands it to every ISoundRequest. Both the Game and Story scenes call
    // this; call it before (or after) the objects that need the sound: the injector runs when the scene is built.
    public static SoundManager BuildSound(float musicVol = 0.5f)
    {
        // Each call builds a new manager object and overwrites the static Sound, so the field
        // always names the most recently built one.
        var go = new GameObject("Sound Manager");
        Sound = go.AddComponent<SoundManager>();
        Sound.musicPlayer = Child("Music", go.transform).AddComponent<AudioSource>();
        Sound.sfxPlayer = Child("SFX", go.transform).AddComponent<AudioSource>();
        Sound.voiceSource = Child("Voice", go.transform).AddComponent<AudioSource>();
        // Only the music volume comes from the caller (0.5 unless given). The effects volume is
        // fixed at 0.8 and the voice volume at 1.
        Sound.musicVol = musicVol; Sound.sfxVol = 0.8f; Sound.voiceVol = 1f;
        // The two entries are looked up by their keys "BG" and "UI_Click". Their clips come from
        // BlankClip, given 180 and 0.2.
        Sound.soundDataList = new List<SoundManager.SoundData>
        {
            new SoundManager.SoundData("BG", BlankClip("BG Music", 180)),
            new SoundManager.SoundData("UI_Click", BlankClip("UI Click", 0.2f)),
        };
        // Unlike the event channels, these settings and their mixer are created anew on every call
        // rather than kept across scenes.
        SoundSettings = ScriptableObject.CreateInstance<SoundSettings>();
        SoundSettings.audioMixer = new AudioMixer { name = "Main Mixer" };
        // The manager's field named "settings" is set through SetSerialized rather than through a
        // public member.
        SetSerialized(Sound, "settings", SoundSettings);
        // The injector is added only after Sound is assigned and filled in, so it has a complete
        // manager to hand out.
        new GameObject("Scene Injector").AddComponent<SceneInjector>();
        return Sound;
    }

    // Event channel assets of the project: made once and kept across scene loads (as Unity keeps loaded assets).
    public static FlagEvent InventoryOpen;
    public static GameEvent FirstInventoryOpen;
    public static FloatEvent LevelProgress;
    public static StringEvent InventoryPulled;
    public static SpriteEvent ItemIconShown;
    public static GameObjectEvent ItemSelected;
    public static intListEvent TabOrder;
    /// <summary>
    /// The transition asset that BuildExtras gives to the SceneLoader as its fade.
    /// </summary>
    public static EasyTransition.TransitionSettings FadeTransition;

    /// <summary>
    /// Music is set in BuildExtras. Inventory, InventoryPanel and Items are set in BuildInventory.
    /// </summary>
    public static MusicPlayer Music;
    public static SceneLoader Loader;
    public static InventoryControl Inventory;
    public static GameObject InventoryPanel;
    public static ItemDatabase Items;

    static void BuildChannelAssets()
    {
        // InventoryOpen serves as the marker for all eight assets, since this method assigns them
        // together. A second call returns here, so listeners built later refer to the same assets
        // that earlier ones raise.
        if (InventoryOpen != null) return;
        // A local helper that creates one ScriptableObject of type T and names it, so each channel
        // shows a readable name.
        T Asset<T>(string name) where T : ScriptableObject { var a = ScriptableObject.CreateInstance<T>(); a.name = name; return a; }
        InventoryOpen = Asset<FlagEvent>("Inventory Open");
        FirstInventoryOpen = Asset<GameEvent>("First Inventory Open");
        LevelProgress = Asset<FloatEvent>("Level Progress");
        InventoryPulled = Asset<StringEvent>("Inventory Pulled");
        ItemIconShown = Asset<SpriteEvent>("Item Icon Shown");
        ItemSelected = Asset<GameObjectEvent>("Item Selected");
        TabOrder = Asset<intListEvent>("Tab Order");
        FadeTransition = Asset<EasyTransition.TransitionSettings>("Fade Transition");
    }

    /// <summary>
    /// Adds a listener of type L to go, points it at channel, and optionally hooks response. The
    /// constraints bind the four types together: for example Listen&lt;FlagEventListener, bool,
    /// FlagEvent, UnityFlagEvent&gt; accepts only a FlagEvent and a bool action.
    /// </summary>
    static L Listen<L, T, E, R>(GameObject go, E channel, UnityEngine.Events.UnityAction<T> response)
        where L : BaseGameEventListener<T, E, R> where E : BaseGameEvent<T> where R : UnityEngine.Events.UnityEvent<T>
    {
        var l = go.AddComponent<L>();
        // The listener learns its channel through its field named "gameEvent", set with
        // SetSerialized.
        SetSerialized(l, "gameEvent", channel);
        // A null response leaves the listener's Response with no added handler.
        if (response != null) l.Response.AddListener(response);
        return l;
    }

    /// <summary>
    /// Creates a child UI rect whose anchors meet at one point. With equal anchors, sizeDelta is
    /// the rect's full size. SetParent with false keeps the new local values instead of preserving
    /// a world position.
    /// </summary>
    static RectTransform ExRect(string name, Transform parent, Vector2 anchor, Vector2 size)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        var rt = (RectTransform)go.transform;
        rt.anchorMin = rt.anchorMax = anchor;
        rt.sizeDelta = size;
        return rt;
    }

    static Text ExLabel(string name, Transform parent, Vector2 anchor, string text, Vector2 size = default)
    {
        // Passing no size, or Vector2.zero, gives the default 400 by 40.
        var t = ExRect(name, parent, anchor, size == default ? new Vector2(400, 40) : size).gameObject.AddComponent<Text>();
        t.text = text;
        // Labels don't catch raycasts, so a label over a button lets the click through.
        t.raycastTarget = false;
        return t;
    }

    static Button ExButton(string name, string label, Transform parent, Vector2 anchor, UnityEngine.Events.UnityAction click, float width = 220)
    {
        // Every button is 56 high. The width is 220 unless given; the track and volume buttons use
        // 140 and the item rows 600.
        var rt = ExRect(name, parent, anchor, new Vector2(width, 56));
        rt.gameObject.AddComponent<Image>().sprite = BlankSprite(name);
        var b = rt.gameObject.AddComponent<Button>();
        var t = ExLabel("Label", rt, new Vector2(0.5f, 0.5f), label);
        // The label is stretched over the whole button: anchors 0 to 1 with zero sizeDelta.
        t.rectTransform.anchorMin = Vector2.zero; t.rectTransform.anchorMax = Vector2.one; t.rectTransform.sizeDelta = Vector2.zero;
        // A null click adds nothing. The item rows in BuildInventory pass null and add their own
        // listeners.
        if (click != null) b.onClick.AddListener(click);
        return b;
    }

    static partial void BuildExtras()
    {
        // The channels must exist before the code below, because Listen and the publisher receive
        // them by value at build time.
        BuildChannelAssets();
        var sound = BuildSound();
        // The music rises while a tower's wave runs and returns after it (the towers' wave events, wired as in the
        // inspector).
        foreach (var p in UnityEngine.Object.FindObjectsOfType<AssetUsagePoint>(true))
        {
            // The wave argument is discarded. Each tower's wave start raises the music pitch, and
            // its completion restores it.
            p.OnWaveStarted.AddListener(_ => sound.SetMusicPitchHigh(1f));
            p.OnWaveCompleted.AddListener(_ => sound.RestoreMusicPitch(1f));
        }

        // Music: the persistent playlist player (the first one survives scene loads; later copies destroy themselves).
        var audio = new GameObject("Music Player");
        audio.AddComponent<AudioSource>();
        Music = audio.AddComponent<MusicPlayer>();
        // Three clips from BlankClip, given 12, 15 and 18.
        Music.Playlist = new[] { BlankClip("Track 1 - Firewall", 12), BlankClip("Track 2 - Packets", 15), BlankClip("Track 3 - Uplink", 18) };
        Music.Volume = 0.35f;
        Music.FadeDuration = 1.5f;

        Loader = new GameObject("Scene Loader").AddComponent<SceneLoader>();
        // Uses the FadeTransition asset that BuildChannelAssets created above.
        Loader.transition = FadeTransition;
        var quit = new GameObject("Quit Game").AddComponent<QuitGame>();

        // HUD side menu inside the safe area: inventory, briefing replay, exit, music controls, leaves and progress.
        var safe = ExRect("Safe Area", HudCanvas.transform, new Vector2(0.5f, 0.5f), Vector2.zero);
        // ExRect gave a zero-size centred rect. Widening the anchors to 0–1 with zero sizeDelta
        // makes it fill the HUD canvas.
        safe.anchorMin = Vector2.zero; safe.anchorMax = Vector2.one;
        safe.gameObject.AddComponent<SafeAreaFitter>();
        var side = safe.transform;
        // Anchors are fractions of the safe area. The menu column sits at x 0.08, and rows step
        // down from y 0.74 by about 0.05–0.06.
        var progress = ExLabel("Progress Text", side, new Vector2(0.08f, 0.74f), "Progress 0%");
        progress.gameObject.AddComponent<UIGlowShadow>();
        var leaves = ExLabel("Leaves Text", side, new Vector2(0.08f, 0.69f), "Leaves: 0");
        // A click raises InventoryOpen with true. The FlagEventListener added below answers by
        // activating InventoryPanel.
        var invButton = ExButton("Inventory Button", "Inventory", side, new Vector2(0.08f, 0.63f), () => InventoryOpen.Raise(true));
        // This publisher is given FirstInventoryOpen and onlyOnce is set to true. Its _Invoke is
        // added after the Raise listener, and UnityEvent listeners run in the order they were
        // added.
        var publisher = invButton.gameObject.AddComponent<GameEventPublisher>();
        SetSerialized(publisher, "Event", FirstInventoryOpen);
        publisher.onlyOnce = true;
        invButton.onClick.AddListener(publisher._Invoke);
        // Replay loads the "Story" scene through Loader. The button starts hidden, and the prefs
        // component below decides whether it shows.
        var replay = ExButton("Replay Briefing Button", "Replay Briefing", side, new Vector2(0.08f, 0.57f), () => Loader.LoadScene("Story"));
        replay.gameObject.SetActive(false);
        ExButton("Exit Button", "Exit App", side, new Vector2(0.08f, 0.51f), quit.CloseApp);
        // The track and volume buttons look up MusicPlayer.Instance at click time rather than
        // using the Music field, so they act on whichever player the singleton names then.
        ExButton("Previous Track", "<< Track", side, new Vector2(0.04f, 0.45f), () => MusicPlayer.Instance.Previous(), 140);
        ExButton("Pause Track", "Track ||", side, new Vector2(0.12f, 0.45f), () => MusicPlayer.Instance.TogglePlayPause(), 140);
        ExButton("Next Track", "Track >>", side, new Vector2(0.20f, 0.45f), () => MusicPlayer.Instance.Next(), 140);
        // Steps the volume by 0.1 from the current value. For example, the starting 0.35 becomes
        // 0.25 on Vol - and 0.45 on Vol +.
        ExButton("Volume Down", "Vol -", side, new Vector2(0.04f, 0.39f), () => MusicPlayer.Instance.SetVolume(MusicPlayer.Instance.Volume - 0.1f), 140);
        ExButton("Volume Up", "Vol +", side, new Vector2(0.12f, 0.39f), () => MusicPlayer.Instance.SetVolume(MusicPlayer.Instance.Volume + 0.1f), 140);
        // The tip starts hidden. It is shown when FirstInventoryOpen is raised and hidden again
        // through the UnityEvent_Delay below.
        var tip = ExLabel("Inventory Tip", side, new Vector2(0.5f, 0.85f), "Tip: pick a tab, then an item to read its id", new Vector2(900, 40));
        tip.gameObject.SetActive(false);

        // The replay button shows once the briefing has been seen (PlayerPrefs "HasSeenBriefing" = 1).
        var prefs = new GameObject("Briefing Prefs").AddComponent<PlayerPrefsEvents>();
        // With CheckBoolOnEnable set and checkValue 1, the stored "HasSeenBriefing" is checked
        // against 1 when the component is enabled.
        prefs.key = "HasSeenBriefing";
        prefs.CheckBoolOnEnable = true;
        prefs.checkValue = 1;
        // The bool event passes its value straight to SetActive.
        prefs.boolEvent.AddListener(replay.gameObject.SetActive);
        // The int event shows the button only when the value is exactly 1; any other value hides
        // it.
        prefs.intEvent.AddListener(v => replay.gameObject.SetActive(v == 1));

        // This must run before the listeners below. The line after it binds
        // InventoryPanel.SetActive at build time, so InventoryPanel has to be set by then.
        BuildInventory();

        // Event channel listeners of the HUD.
        var channels = new GameObject("Event Channels");
        // Raising InventoryOpen with true or false opens or closes the panel directly; the Close
        // button raises false.
        Listen<FlagEventListener, bool, FlagEvent, UnityFlagEvent>(channels, InventoryOpen, InventoryPanel.SetActive);
        var hideTip = channels.AddComponent<UnityEvent_Delay>();
        hideTip._delay = 4f;
        hideTip._event.AddListener(() => tip.gameObject.SetActive(false));
        // The first inventory open shows the tip and starts the 4-unit delay that hides it again.
        // Void is the payload type of the GameEvent channel.
        Listen<GameEventListener, Void, GameEvent, UnityVoidEvent>(channels, FirstInventoryOpen, _ => { tip.gameObject.SetActive(true); hideTip.Invoke(); });
        var levelText = channels.AddComponent<LevelProgressionFloatEvent>();
        levelText.multiplier = 100;
        // Whatever string the progress component produces is placed between "Progress " and "%".
        // The component's multiplier is set to 100.
        levelText.InvokeEvent.AddListener(s => progress.text = "Progress " + s + "%");
        Listen<FloatEventListener, float, FloatEvent, UnityFloatEvent>(channels, LevelProgress, levelText.Invoke);
        // When LeavesChanged is null, no listener is added and the label stays at "Leaves: 0".
        if (LeavesChanged != null) Listen<IntEventListener, int, IntEvent, UnityIntEvent>(channels, LeavesChanged, n => leaves.text = "Leaves: " + n);
        // Only the first entry of the raised order is used, as the tab to select. Inventory is
        // read when the event fires, not now.
        Listen<intListEventListener, int[], intListEvent, UnityintListEvent>(channels, TabOrder, order => Inventory.SelectOption(order[0]));

        // Built last, after the HUD and inventory.
        BuildMotionAndEffects();
    }

    // The inventory window: three tabs (InventoryControl), item rows (InventoryModel) from the ItemDatabase the World
    // area placed, and a detail line fed by the item channels. Starts closed; SceneInjector still hands it the sound.
    static void BuildInventory()
    {
        // Passing true also finds an inactive database. A new one is created only when none exists
        // in the scene.
        Items = UnityEngine.Object.FindObjectOfType<ItemDatabase>(true);
        if (Items == null) Items = new GameObject("Item Database").AddComponent<ItemDatabase>();
        // The two sample weapons, ids 101 and 102, are added only to an empty list. A database
        // that already holds weapons keeps its own.
        if (Items.Weapons.Count == 0)
        {
            Items.Weapons.Add(new Weapon { ItemName = "Packet Blaster", ItemId = 101, WeaponClass = Weapon.WeaponType.Ranged, ItemImage = BlankSprite("Packet Blaster") });
            Items.Weapons.Add(new Weapon { ItemName = "Firewall Baton", ItemId = 102, WeaponClass = Weapon.WeaponType.Melee, ItemImage = BlankSprite("Firewall Baton") });
        }

        var canvas = new GameObject("Inventory Canvas", typeof(RectTransform));
        var c = canvas.AddComponent<Canvas>();
        c.renderMode = RenderMode.ScreenSpaceOverlay;
        c.sortingOrder = 30;   // a window over the game UI while open
        canvas.AddComponent<CanvasScaler>();
        canvas.AddComponent<GraphicRaycaster>();
        // A centred 1000 by 640 window. Its anchors below are fractions of this panel.
        var panel = ExRect("Inventory Panel", canvas.transform, new Vector2(0.5f, 0.5f), new Vector2(1000, 640));
        panel.gameObject.AddComponent<Image>().sprite = BlankSprite("Inventory Panel");
        InventoryPanel = panel.gameObject;
        ExLabel("Inventory Title", panel, new Vector2(0.5f, 0.94f), "INVENTORY");
        var detail = ExLabel("Item Detail", panel, new Vector2(0.5f, 0.08f), "Select an item", new Vector2(800, 40));
        var detailIcon = ExRect("Item Icon", panel, new Vector2(0.1f, 0.08f), new Vector2(48, 48)).gameObject.AddComponent<Image>();
        // An item row raises InventoryPulled with its id string, and the detail line shows it
        // after "Item: ".
        Listen<StringEventListener, string, StringEvent, UnityStringEvent>(panel.gameObject, InventoryPulled, id => detail.text = "Item: " + id);
        Listen<SpriteEventListener, Sprite, SpriteEvent, UnitySpriteEvent>(panel.gameObject, ItemIconShown, s => detailIcon.sprite = s);
        var marker = ExRect("Selected Marker", panel, new Vector2(0f, 0.5f), new Vector2(16, 16));
        var mi = marker.gameObject.AddComponent<Image>();
        mi.sprite = BlankSprite("Selected Marker");
        mi.raycastTarget = false;
        // The 16 by 16 marker is moved under the clicked row. SetParent with false keeps its local
        // anchor at the left middle, so it sits at that row's left edge.
        Listen<GameObjectEventListener, GameObject, GameObjectEvent, UnityGameObjectEvent>(panel.gameObject, ItemSelected, go => marker.SetParent(go.transform, false));
        // Raises false, which the InventoryOpen listener turns into hiding the panel.
        var close = ExButton("Close Inventory", "Close Inventory", panel, new Vector2(0.85f, 0.94f), () => InventoryOpen.Raise(false));
        close.gameObject.AddComponent<ButtonClickEvent>();

        Inventory = panel.gameObject.AddComponent<InventoryControl>();
        var highlighter = new GameObject("Option Highlighter", typeof(RectTransform));
        var hl = highlighter.AddComponent<Image>();
        hl.sprite = BlankSprite("Highlighter");
        hl.raycastTarget = false;
        ((RectTransform)highlighter.transform).sizeDelta = new Vector2(200, 6);
        Inventory.optionHighlighter = EngineHost.Prefab(highlighter);
        string[] tabs = { "Assets", "Weapons", "Intel" };
        for (int i = 0; i < tabs.Length; i++)
        {
            // option takes a copy of i for each tab. A C# for loop shares one i across iterations,
            // so without the copy every tab's lambda would see 3, its value after the loop.
            int option = i;
            // Tabs sit at x 0.2, 0.45 and 0.7 for i = 0, 1, 2, all at y 0.82.
            var tab = ExButton(tabs[i] + " Tab", tabs[i] + " Tab", panel, new Vector2(0.2f + 0.25f * i, 0.82f), () => Inventory.SelectOption(option));
            ExRect("Highlight Slot", tab.transform, new Vector2(0.5f, 0f), new Vector2(200, 6));
            // Options and windows are added in the same order, so index i of accessOptions and of
            // accessWindows name the same tab. All three windows share one centred 900 by 400
            // rect.
            Inventory.accessOptions.Add(tab.gameObject);
            var window = ExRect(tabs[i] + " Window", panel, new Vector2(0.5f, 0.45f), new Vector2(900, 400));
            Inventory.accessWindows.Add(window.gameObject);
        }
        var rows = new List<BaseItem>(Items.Assets);
        // Only windows 0 (Assets) and 1 (Weapons) get item rows. The Intel window at index 2 gets
        // just the text label below.
        for (int w = 0; w < 2; w++)
        {
            var list = w == 0 ? rows : new List<BaseItem>(Items.Weapons);
            // Each list shows at most six rows. They fall at y 0.9, 0.75, 0.6, 0.45, 0.3 and 0.15
            // for r = 0 to 5.
            for (int r = 0; r < list.Count && r < 6; r++)
            {
                var item = list[r];
                var row = ExButton("Item " + item.ItemName, item.ItemName, Inventory.accessWindows[w].transform, new Vector2(0.5f, 0.9f - 0.15f * r), null, 600);
                var model = row.gameObject.AddComponent<InventoryModel>();
                // The id joins a prefix to ItemId. For example, the seeded Packet Blaster becomes
                // "weapon_101".
                model.thisInventory = new InventoryModel.Inventory { inventory_Id = (w == 0 ? "asset_" : "weapon_") + item.ItemId, name = item.ItemName, Icon = item.ItemImage, desc = item.Description };
                model.OnInventoryPulled = InventoryPulled;
                // One click runs PullAndDisplay, then raises the icon, then raises the selected
                // row, in that order.
                row.onClick.AddListener(model.PullAndDisplay);
                row.onClick.AddListener(() => ItemIconShown.Raise(model.thisInventory.Icon));
                row.onClick.AddListener(() => ItemSelected.Raise(row.gameObject));
            }
        }
        ExLabel("Intel Text", Inventory.accessWindows[2].transform, new Vector2(0.5f, 0.8f), "Intel cards you have seen are in the Knowledge Dome", new Vector2(860, 40));
        // The window is built active and then closed, so it starts hidden until InventoryOpen
        // raises true.
        panel.gameObject.SetActive(false);
    }

    // Drifting data packets, a bobbing beacon, a leaf spawner whose leaves expire, a minimap camera fitted to the
    // arena width, the ground sonar (SonarEffect), the scan wave with object highlights (SonarEffect3D) and the sonar
    // sphere (reused if the World area placed one).
    const int HighlightLayer = 10;   // the project's "SonarHighlight" layer

    static void BuildMotionAndEffects()
    {
        var fx = new GameObject("Ambient FX");
        for (int i = 0; i < 3; i++)
        {
            // The three packets start at x −30, 0 and 30, at height 8 and z 30. Each is given the
            // same three directions.
            var packet = Child("Data Packet " + (i + 1), fx.transform, new Vector3(-30 + 30 * i, 8, 30));
            packet.AddComponent<MoveObject>().MovementDirection = new[] { new Vector3(1, 0, 0), new Vector3(-1, 0, 0), new Vector3(0, 0, -1) };
        }
        var beacon = Child("Beacon", fx.transform, new Vector3(0, 3, 25));
        var osc = beacon.AddComponent<Oscillator>();
        // A bob of amplitude 0.5 with a period of 2.
        osc.m_Amplitude = 0.5f; osc.m_Period = 2f;

        var leaf = new GameObject("Leaf Pickup");
        leaf.AddComponent<MeshRenderer>();
        // The leaf template is given TimeToDestroy 6 before it is turned into the prefab, so each
        // spawned copy carries that setting.
        leaf.AddComponent<DestroyByTime>().TimeToDestroy = 6f;
        var spawner = Child("Leaf Spawner", fx.transform, new Vector3(20, 0.5f, 20));
        spawner.AddComponent<SpawnItem>().Item = EngineHost.Prefab(leaf);

        var mini = Child("Minimap Camera", fx.transform, new Vector3(0, 60, 0));
        // The minimap camera is 60 above the origin, pitched 90 degrees to look straight down, and
        // orthographic. MatchWidth is given a scene width of 60.
        mini.transform.rotation = Quaternion.Euler(90, 0, 0);
        var miniCam = mini.AddComponent<Camera>();
        miniCam.orthographic = true;
        miniCam.enabled = false;   // renders into the minimap only when shown
        mini.AddComponent<MatchWidth>().sceneWidth = 60;

        // When Player is null, both sonar effects use the Ambient FX object as their origin
        // instead.
        var origin = Player != null ? Player.transform : fx.transform;
        var ground = Child("Ground Sonar", fx.transform);
        var groundMat = new Material(Shader.Find("Custom/SonarGround")) { name = "Sonar Ground" };
        ground.AddComponent<MeshRenderer>().sharedMaterial = groundMat;
        var sonar = ground.AddComponent<SonarEffect>();
        SetSerialized(sonar, "sonarMaterial", groundMat);
        SetSerialized(sonar, "sonarOrigin", origin);

        var wave = Child("Sonar Wave", fx.transform);
        var waveMat = new Material(Shader.Find("Custom/SonarWave")) { name = "Sonar Wave" };
        var sonar3d = wave.AddComponent<SonarEffect3D>();
        SetSerialized(sonar3d, "sonarWaveMaterial", waveMat);
        SetSerialized(sonar3d, "sonarOrigin", origin);
        // The mask 1 << 10, that is 1024, selects only layer 10.
        SetSerialized(sonar3d, "objectLayers", (LayerMask)(1 << HighlightLayer));   // only the scan-highlighted props
        var highlight = new Material(Shader.Find("Custom/SonarObjectHighlight")) { name = "Sonar Highlight" };
        // The beacon is given the highlight material and put on layer 10. Among these objects, it
        // is the only one the wave's objectLayers mask matches.
        beacon.AddComponent<MeshRenderer>().sharedMaterial = highlight;
        beacon.layer = HighlightLayer;
    }
}
