/*
 * Tests for the game scene's UI. Each test calls Load first, then drives the scene through typed
 * commands passed to Do and through GameUISystem's static entry points, then checks what OnScreen
 * reports, Time.timeScale, objects under GameUICanvas and what the test server recorded. The
 * helpers UI, Canvas and Toasts look the system up again on each access. Do runs its commands in
 * order, and its waits let game time pass, so the animations and timers under test run between the
 * steps and the asserts.
 */
using System.Linq;
using System.Net.Http;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Game UI (jobs 1-10): GameUISystem's flows in the example's game scene, driven by the typed commands and the calls
// the game itself makes (ShowEnemyPrompt, ShowAssetModal, TriggerWin, GameOverManager.TriggerGameOver).
public class UITests : GameTest
{
    static GameUISystem UI => GameScenes.GameUI;
    static Transform Canvas => UI.transform.Find("GameUICanvas");
    /// <summary>
    /// Counts only direct children of the canvas whose names start with "Toast_" and that are
    /// active themselves, so a card that was hidden or dismissed drops out of the count.
    /// </summary>
    static int Toasts => Canvas.Cast<Transform>().Count(t => t.name.StartsWith("Toast_") && t.gameObject.activeSelf);

    /// <summary>
    /// A blocking GET for up to 100 entries that returns the raw JSON text. Callers match
    /// substrings rather than parsing, so an entry only matches when "player_name" is followed
    /// directly by "score".
    /// </summary>
    static string Leaderboard => new HttpClient().GetStringAsync(Server.BaseUrl + "/api/leaderboard?limit=100").Result;

    // Steers the gamepad cursor by px along a stick axis: the axis command itself runs 4 frames at 1400 px/s.
    void Steer(string axis, float px)
    {
        // step is the cursor travel per frame at 60 fps, about 23.3 px, and frames is the number
        // of frames needed to cover px. For example, 236 px gives round(10.1) = 10 frames.
        float step = 1400f / 60f, frames = Mathf.Round(Mathf.Abs(px) / step);
        // Under four frames, the deflection is scaled so that the command's four frames cover
        // exactly px: 50 px gives 2 frames, so v = 50 / 93.3 ≈ 0.54. Otherwise the stick is pushed
        // fully, with the sign of px.
        float v = frames < 4 ? px / (4 * step) : Mathf.Sign(px);
        // The wait covers only the frames beyond the four the axis command runs itself; 10 frames
        // leave 6, about 0.099 s. Setting the axis back to 0 then stops the cursor.
        Do($"axis {axis} {v}", $"wait {Mathf.Max(0, frames - 4) / 60f - 0.001f}", $"axis {axis} 0");
    }

    [Fact]
    public void Start_BuildsThePauseButtonAndTheOnboardingStepsFloatOverThePlayer()
    {
        Load();
        Do("wait 2");
        Assert.True(Canvas.Find("PauseBtn").gameObject.activeInHierarchy);
        Assert.True(OnScreen("WASD") && OnScreen("Move around"));
        var head = Camera.main.WorldToScreenPoint(GameScenes.Player.transform.position + Vector3.up * UI.OnboardingHeadOffset);
        var card = (RectTransform)Canvas.Find("Onboarding");
        // anchoredPosition is measured from the canvas centre, so the head's screen point is
        // shifted by (960, 540) before the two are compared, within 1 px.
        Assert.Equal(head.x - 960, card.anchoredPosition.x, 1f);
        Assert.Equal(head.y - 540, card.anchoredPosition.y, 1f);
        // Five seconds after Load, the cards have moved on to the jump step, and the move step is
        // gone.
        Do("wait 3");
        Assert.True(OnScreen("Jump & double jump"));
        Assert.False(OnScreen("Move around"));
    }

    [Fact]
    public void Toasts_OneCardPerNewKeyAtMostFour_TapOpensTheIntelSidebarPausedUntilClose()
    {
        Load();
        // These calls bring five distinct keys. ShowEnemyPrompt("Crown") repeats a key already
        // shown, so it adds no card, and the cap of four drops the first card.
        foreach (var k in new[] { "Drone", "LogicBomb", "Trojan" }) GameUISystem.ShowEnemyPrompt(k);
        GameUISystem.ShowAssetPrompt("CrownJewel");
        GameUISystem.ShowAssetPrompt("Crown");
        GameUISystem.ShowEnemyPrompt("Crown");
        Do("wait 0.5");
        Assert.Equal(4, Toasts);
        Assert.False(OnScreen("Worm"));            // the oldest card made room
        Assert.True(OnScreen("Crown Jewel") && OnScreen("Tap for intel"));

        // Clicking a card by its shown title opens the sidebar, and time stops while it is open.
        Do("click Trojan Horse");
        Assert.Equal(0f, Time.timeScale);
        Assert.True(OnScreen("DISGUISED THREAT") && OnScreen("THREAT BRIEF"));
        Do("click Close", "wait 1");
        Assert.Equal(1f, Time.timeScale);
        Assert.False(OnScreen("DISGUISED THREAT"));
        // The card that was tapped is gone after Close, which leaves three of the four.
        Assert.Equal(3, Toasts);
        Do("wait 7");
        Assert.Equal(0, Toasts);                   // auto-hidden
    }

    [Fact]
    public void LearnMoreAndQuiz_FirstCorrectAnswerHealsThePlayerAndShowsTheReward()
    {
        Load();
        // Health falls to 70, so the 30 HP reward from the first correct answer brings it back to
        // exactly 100.
        PlayerHitPoint.Instance.ApplyDamage(30);
        GameUISystem.ShowAssetPrompt("CrownJewel");
        Do("wait 0.5", "click Crown Jewel", "click Learn More", "wait 0.5");
        Assert.True(OnScreen("Crown Jewel — Deep Dive"));
        // Learn More is pressed again 0.1 s after Back, while the panel is still sliding shut, and
        // the panel must still end up open.
        Do("click Back", "wait 0.1", "click Learn More", "wait 0.5");   // reopened inside its 0.3 s close slide
        Assert.True(OnScreen("Crown Jewel — Deep Dive"));
        Do("click Take the Quiz", "wait 0.6");
        Assert.True(OnScreen("Which tower keeps the Crown Jewel safe from being 'revealed' or 'exposed'?"));
        Do("click The Confidentiality Tower", "click Submit", "wait 0.3");
        Assert.True(OnScreen("✓  Correct!") && OnScreen("+30 HP  ♥"));
        Assert.Equal(100f, PlayerHitPoint.Instance.CurrentHealth);
        Do("click See Results");
        Assert.True(OnScreen("Quiz Complete!") && OnScreen("Score: 1 / 1") && OnScreen("Perfect score! Outstanding."));
    }

    [Fact]
    public void QuizRules_WrongAnswerShowsTheRightOne_RepeatCorrectAnswerGivesNoSecondReward()
    {
        Load();
        GameUISystem.ShowAssetPrompt("CrownJewel");
        Do("wait 0.5", "click Crown Jewel", "click Learn More", "wait 0.5", "click Take the Quiz", "wait 0.6");
        // Submit is pressed before any option has been picked.
        Do("click Submit");
        Assert.False(OnScreen("Correct"));                 // nothing picked: Submit waits
        Do("click The Availability Tower", "click Submit", "wait 0.3");
        Assert.True(OnScreen("✗  Not quite — the right answer is highlighted."));
        Do("click See Results", "click Done", "wait 0.6");   // Done closes the whole intel stack and resumes
        Assert.Equal(1f, Time.timeScale);

        // The same question answered right twice (the second time from the Knowledge Dome) heals once.
        PlayerHitPoint.Instance.ApplyDamage(30);
        GameUISystem.ShowAssetPrompt("Crown");
        Do("wait 0.5", "click Crown", "click Learn More", "wait 0.5", "click Take the Quiz", "wait 0.6",
           "click Great confusion", "click Submit", "wait 0.3");
        Assert.True(OnScreen("+30 HP  ♥"));
        Do("click See Results", "click Done", "wait 0.6");
        PlayerHitPoint.Instance.ApplyDamage(30);
        // The same Crown question is reached a second time, through the pause menu, the Knowledge
        // Dome and its "Crown INTEGRITY" row.
        Do("click PauseBtn", "wait 0.5", "click Knowledge Dome", "wait 0.6", "click Crown INTEGRITY", "wait 0.6", "click Learn More",
           "wait 0.5", "click Take the Quiz", "wait 0.6", "click Great confusion", "click Submit", "wait 0.3");
        Assert.True(OnScreen("★  Already answered"));
        // Health stays at 70 because the repeat answer gives no reward.
        Assert.Equal(70f, PlayerHitPoint.Instance.CurrentHealth);
    }

    [Fact]
    public void PauseMenu_RowsMuteThemeInstructAndQuitAfterConfirm()
    {
        Load();
        Do("click PauseBtn", "wait 0.5");
        Assert.Equal(0f, Time.timeScale);
        Assert.True(OnScreen("Paused") && OnScreen("Give Feedback") && OnScreen("Restart"));
        // Mute pauses AudioListener and relabels the row "Unmute"; Dark Mode likewise relabels
        // itself "Light Mode".
        Do("click Mute");
        Assert.True(AudioListener.pause && OnScreen("Unmute"));
        Do("click Dark Mode");
        Assert.True(UI.DarkMode && OnScreen("Light Mode"));
        Do("click Instructions", "wait 0.5");
        Assert.True(OnScreen("Controls") && OnScreen("Switch to first weapon") && OnScreen("Place asset / scan / open crate"));
        Do("click Resume", "wait 0.5");
        Assert.Equal(1f, Time.timeScale);
        Assert.False(OnScreen("Paused") || OnScreen("Controls"));

        Do("click PauseBtn", "wait 0.5", "click Quit Game", "wait 0.5");
        Assert.True(OnScreen("Quit Game?") && OnScreen("Are you sure you want to quit?"));
        // After 0.5 s the confirm dialog's pop-in has reached full scale.
        Assert.Equal(Vector3.one, Canvas.Find("QuitConfirm").localScale);
        var shadow = Canvas.Find("QuitConfirm/Card/QuitBtn").GetComponent<Coffee.UIEffects.UIEffect>();
        // The Quit button carries a UIEffect shadow offset 2 px downward with a non-zero alpha.
        Assert.True(shadow.shadowDistance == new Vector2(0f, -2f) && shadow.shadowColor.a > 0f);
        Do("click Cancel", "wait 0.3");
        Assert.False(OnScreen("Quit Game?") || EngineHost.QuitRequested);
        // Cancel closed only the dialog, so Quit Game is clicked again straight from the pause
        // menu, which is still open.
        Do("click Quit Game", "wait 0.5", "click Quit");
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void PauseMenu_RestartReloadsTheScene()
    {
        Load();
        var first = UI;
        Do("click PauseBtn", "wait 0.5", "click Restart", "wait 0.2");
        // After the reload, a fresh GameUISystem is found, time runs again and the pause menu is
        // gone.
        Assert.NotSame(first, Find<GameUISystem>());
        Assert.Equal(1f, Time.timeScale);
        Assert.False(OnScreen("Paused"));
    }

    [Fact]
    public void KnowledgeDome_ListsTheSeenIntelAndARowOpensItsSidebar()
    {
        Load();
        // Showing the modal marks Secret Vault as seen. The Dome lists only seen entries, so
        // Trojan Horse, which was never shown, stays out of it.
        GameUISystem.ShowAssetModal("SecretVault");
        Do("wait 0.5", "click Continue", "wait 0.5", "click PauseBtn", "wait 0.5", "click Knowledge Dome", "wait 0.6");
        Assert.True(OnScreen("Knowledge Dome") && OnScreen("Secret Vault") && OnScreen("Encryption"));
        Assert.False(OnScreen("Trojan Horse") || OnScreen("Paused"));
        Do("click Secret Vault", "wait 0.6");
        Assert.True(OnScreen("The Secret Vault is the kingdom's ultimate safe!"));
        Assert.Equal(0f, Time.timeScale);
        // Closing a sidebar opened from the Dome returns to the Dome rather than to the game.
        Do("click Close", "wait 0.6");            // back to the dome it came from
        Assert.True(OnScreen("Knowledge Dome") && !OnScreen("The Secret Vault is"));
    }

    [Fact]
    public void AssetModal_PausesAndContinueCloseOrPadAClosesIt()
    {
        Load(gamepad: true);
        GameUISystem.ShowAssetModal("SecretVault");
        Do("wait 0.5");
        Assert.True(UI.IsAssetModalOpen && OnScreen("Secret Vault") && OnScreen("Continue"));
        Assert.True(OnScreen("The Secret Vault is the kingdom's ultimate safe!"));
        Assert.Equal(0f, Time.timeScale);
        Do("click Continue", "wait 0.5");
        Assert.False(UI.IsAssetModalOpen || OnScreen("Continue"));
        Assert.Equal(1f, Time.timeScale);

        GameUISystem.ShowAssetModal("Crown");
        // Both XBtn and pad button 0 close the modal the same way Continue does.
        Do("wait 0.5", "click XBtn", "wait 0.5");
        Assert.False(UI.IsAssetModalOpen);
        GameUISystem.ShowAssetModal("Crown");
        Do("wait 0.5", "press JoystickButton0", "wait 0.5");
        Assert.False(UI.IsAssetModalOpen || OnScreen("Continue"));
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void GameOver_CountsUpTheScoreSubmitsItAndOffersRestartFeedbackAndLeaderboard()
    {
        // The name is stored before Load, and the leaderboard entry for this run is looked up
        // under it.
        PlayerPrefs.SetString("PlayerName", "GameOverTester");
        Load();
        GameUISystem.ShowAssetPrompt("CrownJewel");
        GameUISystem.ShowAssetPrompt("Crown");
        GameScenes.GameOver.TriggerGameOver();
        Do("wait 3");
        Assert.Equal(0f, Time.timeScale);
        // The count-up has reached the final score of 200 within the 3 s wait.
        Assert.True(OnScreen("System Compromised") && OnScreen("FINAL SCORE") && OnScreen("200"));
        Assert.Contains("{\"rank\":", Leaderboard);
        Assert.Contains("\"player_name\":\"GameOverTester\",\"score\":200", Leaderboard);

        var output = new System.IO.StringWriter();
        var stdout = System.Console.Out;
        // Console output is captured so that the OpenURL line logged by See Leaderboard can be
        // checked. The finally block restores the old writer even if the click throws.
        System.Console.SetOut(output);
        try { Do("click See Leaderboard"); } finally { System.Console.SetOut(stdout); }
        Assert.Contains("OpenURL: " + Server.BaseUrl + "/api/leaderboard", output.ToString());
        Do("click Please Leave Us Some Feedback", "wait 0.5");
        Assert.True(OnScreen("Share Your Feedback"));
        Do("click X", "wait 0.5", "click Restart", "wait 0.2");
        Assert.False(OnScreen("System Compromised"));
        // Restart leaves the stored player name in place.
        Assert.Equal("GameOverTester", PlayerPrefs.GetString("PlayerName"));
    }

    [Fact]
    public void Win_FillsRowsBarStarsVerdictAndTime_RecordsAndSubmitsTheWin()
    {
        PlayerPrefs.SetString("PlayerName", "WinTester");
        Load();
        int wins = LeaderboardManager.Instance.TotalWins;
        PlayerHitPoint.Instance.ApplyDamage(50);
        // The 4 s of play is what the time row's 2 points are based on.
        Do("wait 4");
        GameUISystem.TriggerWin();
        Do("wait 5");
        Assert.Equal(0f, Time.timeScale);
        Assert.True(OnScreen("Kingdom Defended!") && OnScreen("SCORE BREAKDOWN") && OnScreen("Score out of 1,200"));
        // 4 s of play give 2 time points, half the player's health 100; towers (if the scene has them) 100 each alive
        // plus 400 times their mean health.
        int alive = 0; float hp = 0;
        var mgr = TowerGameManager.Instance;
        if (mgr != null)
            foreach (var t in new[] { mgr.IntegrityTowerhitPoint, mgr.ConfidentialityTowerhitPoint, mgr.AvailabilityTowerhitPoint })
                if (t != null && t.gameObject.activeInHierarchy) { alive++; hp += t.HealthPercent; }
        // Worked example: three live towers at full health give 300 + round(1 × 400) = 700, so the
        // total is 2 + 700 + 100 = 802, which earns "2 / 3". With no live tower, the total is 102,
        // which earns "1 / 3" and the "Barely made it" verdict.
        int towers = alive * 100 + (alive > 0 ? Mathf.RoundToInt(hp / alive * 400) : 0), total = 2 + towers + 100;
        Assert.True(OnScreen("2 pts") && OnScreen("100 pts") && OnScreen($"{towers} pts") && OnScreen("4s"));
        Assert.True(OnScreen("TOWER + PLAYER") && OnScreen($"{towers + 100} pts"));   // the running subtotal's cell
        Assert.True(OnScreen($"{total:N0}") && OnScreen(total >= 900 ? "3 / 3" : total >= 600 ? "2 / 3" : "1 / 3"));
        if (alive == 0) Assert.True(OnScreen("Barely made it — train harder!"));
        // The win adds exactly one to the stored win count.
        Assert.Equal(wins + 1, LeaderboardManager.Instance.TotalWins);
        Assert.Contains($"\"player_name\":\"WinTester\",\"score\":{total}", Leaderboard);
        var bar = (RectTransform)Canvas.Find("WinScreen/Card/BarTrack/Fill");
        // The fill's width is total / 1200 of the track's width; 802 points fill about two thirds
        // of it.
        Assert.Equal(total / 1200f * ((RectTransform)bar.parent).rect.width, bar.sizeDelta.x, 1f);
        Do("click Please Leave Us Some Feedback", "wait 0.5");
        Assert.True(OnScreen("Share Your Feedback"));
    }

    [Fact]
    public void FeedbackForm_NeedsANameThenPostsTheAnswersShowsSuccessAndCloses()
    {
        Load();
        int before = Server.Feedback.Count;
        Do("wait 26");                                   // the onboarding cards, drawn over the menus, are done
        // With the name empty, Submit shows the warning and nothing is posted, so the feedback
        // count stays the same.
        Do("click PauseBtn", "wait 0.5", "click Give Feedback", "wait 0.5", "click Submit Feedback", "wait 0.2");
        Assert.True(OnScreen("⚠  Display name is required."));
        Assert.Equal(before, Server.Feedback.Count);

        // Clicking the placeholder text focuses the name field. "4" picks that rating, and the bug
        // text contains a tab character.
        Do("click CyberDefender42", "type Form Tester", "click Female", "click 13-15", "click Weekly", "click 4",
           "click Anything else", "type Great game", "click Report any glitches", "type Stuck\tin wave 2",
           "click Submit Feedback", "wait 0.3");
        Assert.True(OnScreen("Submitted  ✓") && OnScreen("Thank you! Your feedback has been recorded."));
        string posted = Server.Feedback.Last();
        Assert.Contains("\"username\":\"Form Tester\"", posted);
        Assert.Contains("\"gender\":\"Female\",\"age_group\":\"13-15\",\"gaming_frequency\":\"Weekly\"", posted);
        Assert.Contains("\"disappointment_level\":4", posted);
        Assert.Contains("\"general_feedback\":\"Great game\"", posted);
        Assert.Contains("\"bugs_reported\":\"Stuck\\u0009in wave 2\"", posted);
        // 2.6 s after success the form closes on its own.
        Do("wait 2.6");
        Assert.False(OnScreen("Share Your Feedback"));
        Assert.True(OnScreen("Paused"));                 // the pause menu under it stays
    }

    [Fact]
    public void DarkMode_RethemesEveryPanel()
    {
        Load();
        // Panels are found by path under the canvas even when they are hidden, so each one can be
        // checked without being opened.
        Image Panel(string path) => Canvas.Find(path).GetComponent<Image>();
        var panels = new[] { "PauseMenu", "Dome", "Sidebar/Card", "AssetModal", "WinScreen/Card", "GameOver/Card" };
        var light = panels.Select(p => Panel(p).color).ToArray();
        Do("click PauseBtn", "wait 0.5", "click Dark Mode");
        // A red channel under 0.2 counts as dark. SetDarkMode(false) must then bring back exactly
        // the colours read before.
        foreach (var p in panels) Assert.True(Panel(p).color.r < 0.2f, p);
        GameUISystem.SetDarkMode(false);
        Assert.Equal(light, panels.Select(p => Panel(p).color).ToArray());
    }

    [Fact]
    public void WeaponSwitchTip_ShowsAfterTheOnboarding()
    {
        Load();
        // Twenty seconds in, the onboarding is still on its aim step, so the weapon tip has not
        // shown yet. It shows by 26 s and is gone by 31 s.
        Do("wait 20");
        Assert.False(OnScreen("Switch to first weapon"));
        Assert.True(OnScreen("Aim with the mouse cursor."));
        Do("wait 6");
        Assert.True(OnScreen("WEAPONS") && OnScreen("Switch to first weapon") && OnScreen("Switch to second weapon"));
        Do("wait 5");
        Assert.False(OnScreen("WEAPONS"));

        // After a restart (no tutorial) it shows over the player once the camera has come to the player.
        Do("click PauseBtn", "click Restart", "wait 1.5");
        var tip = (RectTransform)Canvas.Find("WeaponSwitchTip");
        Vector3 head = GameScenes.MainCamera.WorldToScreenPoint(GameScenes.Player.transform.position + Vector3.up * UI.OnboardingHeadOffset);
        // tip.position is in screen space here and is compared with the head's screen point,
        // allowing 25 px.
        Assert.Equal(head.x, tip.position.x, 25f);
        Assert.Equal(head.y, tip.position.y, 25f);
    }

    [Fact]
    public void Mobile_OverrideHandsItsLayoutToTheUIAndCamera_AndSetsLineSpacingAfterTheBuild()
    {
        Load(mobile: true);
        Assert.True(UI.IsMobile);
        Assert.Same(GameScenes.LeftJoystick.transform, GameScenes.CameraRig.LeftJoystickRect);
        Assert.Equal(GameScenes.MobileUI.PinchSensitivity, GameScenes.CameraRig.PinchSensitivity);
        GameUISystem.ShowEnemyPrompt("Trojan");
        Do("wait 0.5");
        Assert.Equal(GameScenes.MobileUI.PromptW, ((RectTransform)Canvas.Find("Toast_Trojan Horse")).sizeDelta.x);
        // The mobile tutorial; its stick step sits above the left joystick.
        Assert.True(OnScreen("L.STICK") && OnScreen("Drag the left stick to move your character"));
        var c = new Vector3[4];
        ((RectTransform)GameScenes.LeftJoystick.transform).GetWorldCorners(c);
        // GetWorldCorners lists the bottom-left, top-left, top-right and bottom-right corners, so
        // corners 1 and 2 give the midpoint of the joystick's top edge, and the card is centred
        // above it.
        Assert.Equal((c[1].x + c[2].x) / 2 - 960, ((RectTransform)Canvas.Find("Onboarding")).anchoredPosition.x, 1f);
        foreach (var p in new[] { "Onboarding/Msg", "LearnMorePanel/Card/Viewport/Content" })
            Assert.Equal(8f, Canvas.Find(p).GetComponent<TextMeshProUGUI>().lineSpacing);
    }

    [Fact]
    public void Gamepad_StartPausesCursorClicksWithA_BackOpensAToast_FeedbackArrowsPage()
    {
        Load(gamepad: true);
        GameUISystem.ShowEnemyPrompt("Trojan");
        // Pad button 6 opens the toast's sidebar, and button 7 opens the pause menu.
        Do("wait 0.5", "press JoystickButton6", "wait 0.6");
        Assert.True(OnScreen("DISGUISED THREAT"));
        Do("click Close", "wait 0.6", "press JoystickButton7", "wait 0.5");
        Assert.True(OnScreen("Paused"));
        // The cursor shows at the screen centre; steer it onto the Dark Mode row (right edge, 5th row) and press A.
        Steer("Horizontal", 720); Steer("Vertical", 236);
        Do("press JoystickButton0");
        Assert.True(UI.DarkMode && OnScreen("Light Mode") && OnScreen("Paused"));
        // Down to Give Feedback (8th row), A; then onto the form's down arrow just right of the card.
        Steer("Vertical", -150);
        Do("press JoystickButton0", "wait 0.5");
        Assert.True(OnScreen("Share Your Feedback") && OnScreen("▼"));
        Assert.False(OnScreen("General Feedback"));
        Steer("Horizontal", -378); Steer("Vertical", -146);
        // Each A press on the ▼ arrow pages the form down; after two presses, General Feedback is
        // on screen.
        Do("press JoystickButton0", "wait 0.3", "press JoystickButton0", "wait 0.3");
        Assert.True(OnScreen("General Feedback"));
    }
}
