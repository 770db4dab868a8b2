// Game UI area of the game scene: the GameUISystem object (it builds its own canvas, HUD pause button and panels at
// Start) with its inspector icons and remote URLs, the MobileUIOverride that hands the mobile layout to it and to the
// camera rig (it acts only in a mobile session) and the GamepadCursor (it shows only while a pad drives a blocking
// UI). The GameOverManager comes from the Enemies area; a scene without one gets its own here.
using System.Reflection;
using UnityEngine;

public static partial class GameScenes
{
    public static GameUISystem GameUI;
    public static MobileUIOverride MobileUI;
    public static GamepadCursor PadCursor;

    static partial void BuildGameUI()
    {
        if (GameOver == null) GameOver = new GameObject("GameOverManager").AddComponent<GameOverManager>();

        // Fonts stay empty (TMP's default); every icon slot gets a blank sprite named after it.
        var icons = new GameUISystem.UIIcons();
        foreach (var f in typeof(GameUISystem.UIIcons).GetFields(BindingFlags.Instance | BindingFlags.Public))
            if (f.FieldType == typeof(Sprite)) f.SetValue(icons, BlankSprite(f.Name));

        GameUI = new GameObject("GameUISystem").AddComponent<GameUISystem>();
        GameUI.Icons = icons;
        GameUI.LeaderboardURL = ServerUrl + "/api/leaderboard?limit=10";
        GameUI.FeedbackURL = ServerUrl + "/api/feedback";

        // Built after GameUISystem, so its Start (the line spacing pass) runs after the UI's Start has built the texts.
        MobileUI = new GameObject("MobileUIOverride").AddComponent<MobileUIOverride>();
        MobileUI.GameUI = GameUI;
        MobileUI.AbilityHUD = AbilityHUD;
        MobileUI.PlayerCtrl = PlayerCtrl;
        MobileUI.TopDownCam = CameraRig;
        MobileUI.JoystickCanvas = JoystickCanvas;
        if (LeftJoystick != null) MobileUI.LeftJoystickRect = (RectTransform)LeftJoystick.transform;
        if (RightJoystick != null) MobileUI.RightJoystickRect = MobileUI.FireButtonRect = (RectTransform)RightJoystick.transform;

        PadCursor = new GameObject("GamepadCursor").AddComponent<GamepadCursor>();
    }
}
