/*
 * Tests the audio, music, scene-loading, event-channel, inventory and small motion and effect
 * components of the Game scene. Each fact starts with Load("Game"). It then drives the game
 * through Do steps (clicks, waits, scene loads) or through direct calls on shared singletons such
 * as SoundManager, MusicPlayer and SceneLoader, and on event assets reached through GameScenes.
 * The helpers find a named AudioSource under the sound manager, the music player's first
 * AudioSource, and whether a named object can be found. With these, the assertions read volumes,
 * clips, pitch, mixer values and what is shown.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Jobs 29-34: sound, music, scene loading, event channels, inventory and the small motion/effect components.
public class ExtrasTests : GameTest
{
    static SoundManager Sound => GameScenes.Sound;
    /// <summary>
    /// Finds the child with that name under the sound manager; the tests use Music, SFX and Voice.
    /// </summary>
    static AudioSource Source(string name) => GameScenes.Sound.transform.Find(name).GetComponent<AudioSource>();
    /// <summary>
    /// The first AudioSource on the music player, whose volume the track and volume buttons change.
    /// </summary>
    static AudioSource MusicSource => MusicPlayer.Instance.GetComponents<AudioSource>()[0];
    static bool Shown(string objectName) => GameObject.Find(objectName) != null;

    [Fact]
    public void Sound_manager_fades_in_music_plays_ids_and_voice_shifts_pitch_mutes_groups_and_reaches_inactive_requests()
    {
        Load("Game");
        var music = Source("Music");
        Assert.True(music.isPlaying);
        Assert.Equal("BG Music", music.clip.name);
        // Music starts near silent and fades to 0.5, to two decimals, by 5.1 s.
        Assert.True(music.volume < 0.1f);
        Do("wait 5.1");
        Assert.Equal(0.5f, music.volume, 2);

        // The inventory starts closed: SceneInjector handed it the service anyway, so its tab click sounds.
        Do("click Inventory", "click Weapons Tab");
        Assert.True(Source("SFX").isPlaying);
        Assert.Equal("UI Click", Source("SFX").lastClipPlayed.name);
        // StopSound with no argument stops the SFX source; the form taking true stops the Voice
        // source.
        Sound.StopSound();
        Assert.False(Source("SFX").isPlaying);

        var voice = GameScenes.BlankClip("Briefing Line", 3);
        // A raw clip goes to the Voice source, which plays that very clip object.
        Sound.PlaySoundClip(voice);
        Assert.True(Source("Voice").isPlaying);
        Assert.Same(voice, Source("Voice").clip);
        Sound.StopSound(true);
        Assert.False(Source("Voice").isPlaying);

        // Raising with 0.5 reaches pitch 1.25 within 0.6 s, and restoring with 0.5 returns it to 1
        // in the same time.
        Sound.SetMusicPitchHigh(0.5f);
        Do("wait 0.6");
        Assert.Equal(1.25f, music.pitch, 2);
        Sound.RestoreMusicPitch(0.5f);
        Do("wait 0.6");
        Assert.Equal(1f, music.pitch, 2);

        // Toggle index 1 with true writes -80 to the mixer's MusicVolume, and false writes 0 back.
        Sound.TriggerToggle(1, true);
        GameScenes.SoundSettings.audioMixer.GetFloat("MusicVolume", out float muted);
        Assert.Equal(-80f, muted);
        Sound.TriggerToggle(1, false);
        GameScenes.SoundSettings.audioMixer.GetFloat("MusicVolume", out float back);
        Assert.Equal(0f, back);
    }

    [Fact]
    public void Music_player_steps_pauses_sets_volume_advances_at_track_end_and_survives_a_scene_load()
    {
        Load("Game");
        var player = MusicPlayer.Instance;
        Assert.Equal("Track 1 - Firewall", player.CurrentTrackName);
        Assert.True(player.IsPlaying);

        // Next track and 2 s: Track 2 plays at volume 0.35.
        Do("click Track >>", "wait 2");
        Assert.Equal("Track 2 - Packets", player.CurrentTrackName);
        Assert.Equal(0.35f, MusicSource.volume, 2);
        Do("click << Track", "wait 2");
        Assert.Equal("Track 1 - Firewall", player.CurrentTrackName);

        // The pause button toggles: the first click pauses and the second resumes.
        Do("click Track ||", "wait 1");
        Assert.False(player.IsPlaying);
        Do("click Track ||");
        Assert.True(player.IsPlaying);
        // One Vol - click lowers the volume from 0.35 to 0.25.
        Do("click Vol -");
        Assert.Equal(0.25f, MusicSource.volume, 2);

        // Counting 2 s before the pause and 11 s here, Track 1 has run 13 s, past its 12 s length,
        // so the player has moved on.
        Do("wait 11");   // Track 1 is 12 s long
        Assert.Equal("Track 2 - Packets", player.CurrentTrackName);

        // Reloading Game keeps the same MusicPlayer, playing and with no second copy.
        Do("scene Game", "wait 1");
        Assert.Same(player, MusicPlayer.Instance);
        Assert.Single(Object.FindObjectsOfType<MusicPlayer>());
        Assert.True(player.IsPlaying);
    }

    [Fact]
    public void Scene_loader_with_and_without_transition_briefing_pref_shows_replay_and_exit_quits()
    {
        Load("Game");
        // Replay Briefing appears only after HasSeenBriefing is 1 and the scene has been loaded
        // again.
        Assert.False(OnScreen("Replay Briefing"));
        PlayerPrefs.SetInt("HasSeenBriefing", 1);
        Do("scene Game");
        Assert.True(OnScreen("Replay Briefing"));

        Do("click Replay Briefing");   // EasyTransition waits its 0.2 s start delay
        Assert.Equal("Game", SceneManager.GetActiveScene().name);
        // Right after the click the scene is still Game; 0.3 s later it is Story.
        Do("wait 0.3");
        Assert.Equal("Story", SceneManager.GetActiveScene().name);

        // With no transition set, LoadScene switches scenes within 0.1 s.
        SceneLoader.Instance.transition = null;
        SceneLoader.Instance.LoadScene("Game");
        Do("wait 0.1");
        Assert.Equal("Game", SceneManager.GetActiveScene().name);

        var prefs = Object.FindObjectOfType<PlayerPrefsEvents>();
        PlayerPrefs.SetInt("HasSeenBriefing", 0);
        prefs.enabled = false; prefs.enabled = true;   // enabled with the briefing unseen: the check raises false
        Assert.False(OnScreen("Replay Briefing"));
        PlayerPrefs.SetInt("HasSeenBriefing", 1);
        // After the pref is set to 1, a direct CheckIntKey call shows the button without
        // re-enabling.
        prefs.CheckIntKey();
        Assert.True(OnScreen("Replay Briefing"));

        Do("click Exit App");
        // Exit App is checked through the host's QuitRequested flag.
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void Event_channels_raise_to_their_listeners_publisher_once_and_delayed_hide_runs_while_paused()
    {
        Load("Game");
        Do("click Inventory");   // FlagEvent true opens it; the publisher's GameEvent shows the tip once
        Assert.True(Shown("Inventory Panel"));
        Assert.True(OnScreen("Tip: pick a tab"));
        // With timeScale 0 the tip still hides after 4.1 s; timeScale is then set back to 1 so
        // later waits advance game time again.
        Time.timeScale = 0f;
        Do("wait 4.1");          // UnityEvent_Delay runs on real time
        Assert.False(OnScreen("Tip: pick a tab"));
        Time.timeScale = 1f;

        // Picking Packet Blaster shows its id text and its sprite in Item Icon, and moves Selected
        // Marker under its item entry.
        Do("click Weapons Tab", "click Packet Blaster");   // InventoryModel -> StringEvent; Sprite and GameObject events
        Assert.True(OnScreen("Item: weapon_101"));
        Assert.Same(GameScenes.Items.GetWeaponByName("Packet Blaster").ItemImage, GameObject.Find("Item Icon").GetComponent<Image>().sprite);
        Assert.Equal("Item Packet Blaster", GameObject.Find("Selected Marker").transform.parent.name);

        // Raising 2 on TabOrder opens the Intel window.
        GameScenes.TabOrder.Raise(new[] { 2 });
        Assert.True(OnScreen("Intel cards you have seen"));
        GameScenes.LevelProgress.Raise(0.35f);   // LevelProgressionFloatEvent x100
        Assert.True(OnScreen("Progress 35%"));
        GameScenes.LeavesChanged.Raise(7);
        Assert.True(OnScreen("Leaves: 7"));

        // Closing through ButtonClickEvent.Click hides the panel, and reopening it must not bring
        // the tip back.
        GameObject.Find("Close Inventory").GetComponent<ButtonClickEvent>().Click();
        Assert.False(Shown("Inventory Panel"));
        Do("click Inventory");
        Assert.True(Shown("Inventory Panel"));
        Assert.False(OnScreen("Tip: pick a tab"));   // once-only publisher
    }

    [Fact]
    public void Inventory_tabs_show_one_window_and_one_highlighter_and_item_database_finds_items()
    {
        Load("Game");
        Do("click Inventory");
        // The first asset's name shows on opening, so the assets window is the default; the
        // weapons tab replaces it.
        Assert.True(OnScreen(GameScenes.Items.Assets[0].ItemName));
        Do("click Weapons Tab");
        Assert.True(OnScreen("Firewall Baton"));
        Assert.False(OnScreen(GameScenes.Items.Assets[0].ItemName));
        Do("click Intel Tab", "click Intel Tab");   // the open tab clicked again
        // Only one access window is active, the one at index 2, and only one Option Highlighter
        // exists, under the Intel Tab entry (its grandparent).
        Assert.Single(GameScenes.Inventory.accessWindows, w => w.activeSelf);
        Assert.True(GameScenes.Inventory.accessWindows[2].activeSelf);
        var highlights = Object.FindObjectsOfType<Image>().Where(i => i.name.StartsWith("Option Highlighter")).ToList();
        Assert.Single(highlights);
        Assert.Equal("Intel Tab", highlights[0].transform.parent.parent.name);
        // After a raise of 3, clicking Weapons Tab still activates window 1.
        GameScenes.TabOrder.Raise(new[] { 3 });   // an option with no window, then a tab
        Do("click Weapons Tab");
        Assert.True(GameScenes.Inventory.accessWindows[1].activeSelf);

        var db = GameScenes.Items;
        var asset = db.Assets[0];
        // Lookups by name, type, id and weapon type agree on the same objects, and an unknown name
        // gives null.
        Assert.Same(asset, db.GetItemByName(asset.ItemName));
        Assert.Same(asset, db.GetAssetByName(asset.ItemName));
        Assert.Contains(asset, db.GetAssetsByType(asset.AssetClass));
        Assert.IsType<Weapon>(db.GetItemById(101));
        Assert.Equal("Firewall Baton", db.GetWeaponsByType(Weapon.WeaponType.Melee).Single().ItemName);
        Assert.Null(db.GetItemByName("No Such Item"));
        // GetAllItems holds as many entries as the three lists combined.
        Assert.Equal(db.Weapons.Count + db.Consumables.Count + db.Assets.Count, db.GetAllItems().Count);
    }

    [Fact]
    public void Motion_and_effect_components_move_spawn_expire_fit_and_drive_their_materials()
    {
        Load("Game");
        var packet = GameObject.Find("Data Packet 1").transform;
        var beacon = GameObject.Find("Beacon").transform;
        Vector3 p0 = packet.position;
        // A safe area starting 90 px in gives the Safe Area panel anchorMin.x = 90 / 1920 ≈
        // 0.0469.
        Screen.safeArea = new Rect(90, 0, 1740, 1080);
        Do("wait 0.4");
        // The packet moves about 0.4 units in 0.4 s, to one decimal; the beacon has left height 3
        // but stays within 0.5 of it.
        Assert.Equal(0.4f, (packet.position - p0).magnitude, 1);
        Assert.NotEqual(3f, beacon.position.y);
        Assert.InRange(beacon.position.y, 2.5f, 3.5f);
        Assert.Equal(90f / 1920f, ((RectTransform)GameObject.Find("Safe Area").transform).anchorMin.x, 4);
        Screen.safeArea = new Rect(0, 0, 1920, 1080);
        // The expected minimap size is 0.5 × 60 / 1920 × 1080 = 16.875.
        Assert.Equal(0.5f * 60f / 1920f * 1080f, GameObject.Find("Minimap Camera").GetComponent<Camera>().orthographicSize, 3);

        var sphere = Object.FindObjectOfType<SonarSphereController>();   // the World area's, pulsed by a scan
        // A pulse grows the sphere within 0.5 s and turns on its secondary particle emission.
        sphere.TriggerPulse();
        float s0 = sphere.transform.localScale.x;
        Do("wait 0.5");
        Assert.True(sphere.transform.localScale.x > s0);
        Assert.True(sphere.secondaryFX.emission.enabled);

        // The waits add up to 0.4 + 0.5 + 3.5 = 4.4 s, past the first leaf at 4 s.
        Do("wait 3.5");   // SpawnItem's first leaf at 4 s; SonarEffect pulses every 2 s
        Assert.NotNull(GameObject.Find("Leaf Pickup(Clone)"));
        var ground = GameObject.Find("Ground Sonar").GetComponent<MeshRenderer>().sharedMaterial;
        Assert.True(ground.GetFloat("_SonarTime") > 0f);
        Assert.Equal(5f, ground.GetFloat("_WaveSpeed"));
        // The Vector4 casts give w = 0 and the comparison is exact, so the shader origin must
        // equal the player position precisely.
        Assert.Equal((Vector4)GameScenes.Player.transform.position, ground.GetVector("_SonarOrigin"));
        var highlight = beacon.GetComponent<MeshRenderer>().materials[0];
        Assert.Equal(20f, highlight.GetFloat("_MaxDistance"));
        Assert.Equal((Vector4)GameScenes.Player.transform.position, highlight.GetVector("_SonarOrigin"));
        // A renderer registered after Start through AddObjectToHighlight must get, within 0.1 s,
        // the beacon's sonar colour, intensity 2 and width 0.5.
        var added = new GameObject("Added Prop").AddComponent<MeshRenderer>();   // registered after Start
        added.sharedMaterial = new Material(Shader.Find("Custom/SonarObjectHighlight"));
        Object.FindObjectOfType<SonarEffect3D>().AddObjectToHighlight(added);
        Do("wait 0.1");
        Assert.Equal(highlight.GetColor("_SonarColor"), added.materials[0].GetColor("_SonarColor"));
        Assert.Equal(2f, added.materials[0].GetFloat("_HighlightIntensity"));
        Assert.Equal(0.5f, added.materials[0].GetFloat("_HighlightWidth"));
        Do("wait 6");     // DestroyByTime after 6 s
        Assert.Null(GameObject.Find("Leaf Pickup(Clone)"));

        var vh = new VertexHelper();
        // Six default vertices, two triangles, stand in for the text.
        vh.AddUIVertexTriangleStream(Enumerable.Repeat(UIVertex.simpleVert, 6).ToList());
        // ModifyMesh must leave 6 × 21 = 126 vertices.
        GameObject.Find("Progress Text").GetComponent<UIGlowShadow>().ModifyMesh(vh);
        Assert.Equal(6 * 21, vh.currentVertCount);   // text + 16 glow + 4 shadow copies
    }

    [Fact]
    public void Channel_rules_skip_disabled_listeners_keep_order_when_one_unsubscribes_and_sound_errors_are_quiet()
    {
        Load("Game");
        var ch = ScriptableObject.CreateInstance<IntEvent>();
        IntEventListener Listener(string name)   // wired to the channel as the inspector does, then enabled
        {
            var go = new GameObject(name);
            // The object is inactive while the component is added and gameEvent is set, so the
            // component's enable step runs only after the channel is assigned.
            go.SetActive(false);
            var l = go.AddComponent<IntEventListener>();
            GameScenes.SetSerialized(l, "gameEvent", ch);
            go.SetActive(true);
            return l;
        }
        var a = Listener("A");
        var b = Listener("B");
        int got = 0;
        a.Response.AddListener(v => got += v);
        b.Response.AddListener(v => { got += 10 * v; b.gameObject.SetActive(false); });   // unregisters while raising
        // On the first raise A adds 1 and B adds 10, giving 11, and B deactivates itself
        // mid-raise; the second raise reaches only A, giving 12.
        ch.Raise(1);
        Assert.Equal(11, got);
        ch.Raise(1);
        Assert.Equal(12, got);

        // A second SoundManager destroys itself; unknown ids play nothing and stop nothing; bad mixer index is ignored.
        var copy = new GameObject("Copy").AddComponent<SoundManager>();
        Do("wait 0.1");
        Assert.True(copy == null);
        Assert.Same(GameScenes.Sound, SoundManager.Instance);
        // An unknown id passed to StopSound leaves the UI_Click sound playing, and an unknown
        // voice id plays nothing.
        Sound.PlaySound("UI_Click");
        Sound.StopSound("Nope");
        Assert.True(Source("SFX").isPlaying);
        Sound.PlaySound("Nope", true);
        Assert.False(Source("Voice").isPlaying);
        // Index 9 is ignored, so MasterVolume stays 0.
        Sound.TriggerToggle(9, true);
        GameScenes.SoundSettings.audioMixer.GetFloat("MasterVolume", out float master);
        Assert.Equal(0f, master);

        MusicPlayer.Instance.Previous();   // wraps from the first track to the last
        Assert.Equal("Track 3 - Uplink", MusicPlayer.Instance.CurrentTrackName);

        // A playlist whose slots are all left empty plays nothing.
        var music = MusicPlayer.Instance;
        // Stopped, given three empty slots and played again, the player reports not playing after
        // 0.1 s.
        music.Stop();
        music.Playlist = new AudioClip[3];
        music.Play();
        Do("wait 0.1");
        Assert.False(music.IsPlaying);
    }
}
