/*
 * Tests for the Story scene's briefing, narrative dialog and glossary. Each test loads the scene
 * through GameTest.Load, drives it with host commands such as clicks and waits, and checks
 * on-screen text, sprites and PlayerPrefs. The briefing's notes come from the in-process server,
 * or from local JSON when that is chosen or the request fails. The briefing's end hands over to
 * the narrative's intro script, whose messages add glossary entries that carry quizzes. Components
 * are looked up with Find only after Load, because they exist only in the loaded scene.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The Story scene: briefing (stand-in server or local JSON), narrative dialog with glossary words, glossary quiz.
public class StoryTests : GameTest
{
    // Mission 1's notes of src/Data/briefing.json in sequence order (the file lists them out of order, with a
    // mission 2 note in between).
    static readonly string[] Mission1 =
    {
        "Welcome, defender. Attackers are probing our network tonight.",
        "Everything we guard rests on three ideas: confidentiality, integrity and availability.",
        "Confidentiality keeps data secret: only the right people may read it.",
        "Integrity keeps data correct: nobody may change it without permission.",
        "Availability keeps systems running, so people can use them when they need them.",
    };
    /// <summary>
    /// Checked as absent throughout mission 1's walk, and as the first text after
    /// PrepareMissionBrief(1), so a leak between missions shows up either way.
    /// </summary>
    const string Mission2 = "Mission two: a wave of fake emails is coming.";
    /// <summary>
    /// First message of the "intro" narrative script; its appearance shows that the briefing,
    /// whether completed, skipped or loaded locally, has moved on to the narrative.
    /// </summary>
    const string Intro1 = "Good work, defender. Now meet the threats you will face.";

    /// <summary>
    /// Looked up on every access rather than cached, so after a `scene Story` reload the assertions
    /// read the new scene's controller.
    /// </summary>
    static BriefingController Briefing => Find<BriefingController>();
    /// <summary>
    /// Indexes are the mission first, then the illustration in that mission's list; for example,
    /// LocalPicture(1) is mission 1's second picture, which the third note shows.
    /// </summary>
    static Sprite LocalPicture(int i, int mission = 0) => Find<BriefingManager>().missionLocalIllustrations[mission].localIllustrations[i].illustration;

    /// <summary>
    /// Matches the exact title in each item's first TextMeshProUGUI; First throws when nothing
    /// matches, which fails the test.
    /// </summary>
    static GlossaryItem Entry(string title) => Find<GlossaryController>().contentContainer.GetComponentsInChildren<GlossaryItem>()
        .First(e => e.GetComponentInChildren<TextMeshProUGUI>().text == title);

    [Fact]
    public void BriefingFromServer_AfterALaterMission_ShowsSpeakerAndEachMissionsServedImages_NextWalksSortedMissionNotes_CompletionIsRemembered()
    {
        PlayerPrefs.SetInt("LastMissionID", 2);   // a later mission was played: every mission's rows still load
        Load("Story");
        // Skip starts hidden; after completion sets HasSeenBriefing and the scene reloads, the
        // same check expects it shown.
        Assert.False(Briefing.briefingSkip.gameObject.activeSelf);
        int completed = 0;
        // The counter is asserted 0 before every Next, so the event fires only on the last note's
        // Next, exactly once.
        Find<BriefingManager>().OnBriefingCompleted.AddListener(() => completed++);

        Do("click Begin", "wait 1");
        Assert.True(OnScreen("Commander Reyes"));
        Assert.Same(GameScenes.StoryCommander.speakerPortrait, Briefing.speakerPortrait.sprite);
        // Texture width tells the served images apart: notes 1 and 2 expect width 16, note 5
        // expects 48.
        int[] imageWidth = { 16, 16, 32, 32, 48 };   // briefing-0/1/2.png as served, one per sequence
        for (int i = 0; i < Mission1.Length; i++)
        {
            Assert.True(OnScreen(Mission1[i]), Mission1[i]);
            Assert.Equal(imageWidth[i], Briefing.dialogSubjectImage.sprite.texture.width);
            Assert.False(OnScreen(Mission2));
            Assert.Equal(0, completed);
            Do("click Next");
        }
        Assert.Equal(1, completed);
        Assert.False(OnScreen(Mission1[4]));
        Assert.True(OnScreen(Intro1));
        Assert.Equal(1, PlayerPrefs.GetInt("HasSeenBriefing"));
        // Mission 2's step shares sequence 0 with mission 1's first, but has its own image (briefing-2.png).
        Briefing.PrepareMissionBrief(1);
        Briefing.StartBriefing();
        Assert.StartsWith(Mission2, Briefing.dialogText.text);
        Assert.Equal(48, Briefing.dialogSubjectImage.sprite.texture.width);

        // The reload keeps PlayerPrefs, so the saved HasSeenBriefing now makes Skip visible.
        Do("scene Story", "wait 0.5");
        Assert.True(Briefing.briefingSkip.gameObject.activeSelf);
    }

    [Fact]
    public void BriefingFromLocalJson_WhenChosenOrTheServerFailsOrSendsNoData_UsesEachMissionsIllustrations_PreparedAgainDropsOldNotes()
    {
        Load("Story");
        // Set after Load but before Begin, which is enough for the briefing to take the local path
        // when it starts.
        Find<BriefingManager>().goLocalBriefing = true;
        Do("click Begin", "wait 1");
        // The loading text shows first; the local notes are checked only after two more seconds.
        Assert.True(OnScreen("Loading the briefing..."));
        Do("wait 2");
        Assert.True(OnScreen(Mission1[0]));
        Assert.Same(LocalPicture(0), Briefing.dialogSubjectImage.sprite);
        Do("click Next", "click Next");
        Assert.True(OnScreen(Mission1[2]));
        Assert.Same(LocalPicture(1), Briefing.dialogSubjectImage.sprite);
        // Prepared again midway, for mission 2: its note and picture, nothing left of mission 1.
        Briefing.PrepareMissionBrief(1);
        Briefing.StartBriefing();
        Assert.True(OnScreen(Mission2));
        Assert.Same(LocalPicture(0, mission: 1), Briefing.dialogSubjectImage.sprite);
        Do("click Next");
        Assert.True(OnScreen(Intro1));

        GameScenes.ServerUrl = "http://127.0.0.1:1";   // nothing listens: the request fails
        // Only Load resets ServerUrl, so this reload keeps the dead address; the four-second wait
        // lets the failed request fall back before the check.
        Do("scene Story", "wait 0.5", "click Begin", "wait 4");
        Assert.True(OnScreen(Mission1[0]));
        Assert.Same(LocalPicture(0), Briefing.dialogSubjectImage.sprite);

        // The script URL answers successfully but with no briefing data (here the leaderboard's reply).
        Do("scene Story", "wait 0.5");
        // Writes the serialized field by name after the reload and before Begin, so this scene's
        // manager requests the leaderboard endpoint instead.
        GameScenes.SetSerialized(Find<BriefingManager>(), "m_appsScriptUrl", Server.BaseUrl + "/api/leaderboard");
        Do("click Begin", "wait 4");
        Assert.True(OnScreen(Mission1[0]));
        Assert.Same(LocalPicture(0), Briefing.dialogSubjectImage.sprite);
    }

    [Fact]
    public void SkipBriefing_StopsTheVoice_SavesHasSeenBriefing_AndMovesOnToTheNarrative()
    {
        // Preset so that the Skip button is available on the first run.
        PlayerPrefs.SetInt("HasSeenBriefing", 1);
        Load("Story");
        Do("click Begin", "wait 1");
        var voice = GameScenes.Sound.voiceSource;
        Assert.True(voice.isPlaying);
        Assert.Equal("Briefing Voice 1", voice.clip.name);
        Briefing.ResetBriefing();

        Do("click Skip");
        Assert.False(voice.isPlaying);
        Assert.Equal(1, PlayerPrefs.GetInt("HasSeenBriefing"));
        Assert.False(OnScreen(Mission1[0]));
        Assert.True(OnScreen(Intro1));
    }

    [Fact]
    public void NarrativeScript_ShowsPortraitAndMessages_GlossaryWordsBecomeEntries_ExitsAfterTheLast()
    {
        Load("Story");
        Do("wait 1");
        var narrative = Find<NarrativeManager>();
        var glossary = Find<GlossaryController>();
        int added = 0;
        // Counts StoryWordAdded raises; it stays 0 on intro's first message, which therefore
        // introduces no new word.
        GameScenes.StoryWordAdded.RegisterListener(_ => added++);
        // The glossary holds only CIA Triad before any script runs.
        Assert.Equal(new[] { "CIA Triad" }, glossary.glossaryItems.Select(g => g.title));

        narrative.ReadScriptByID("intro");
        Do("wait 0.1");
        Assert.True(OnScreen(Intro1));
        Assert.Same(GameScenes.StoryCommander.speakerPortrait, narrative.speakerIcon.sprite);
        Assert.Equal(0, added);

        Do("click Continue");
        Assert.True(OnScreen("Phishing is a fake message"));
        Assert.Equal(1, added);
        Assert.True(OnScreen("New word added to the glossary!"));
        Do("click Continue");
        Assert.Equal(3, added);   // "Malware" and "firewall" (found in lower case)
        // Entries are appended in the order their words are met, after the initial one.
        Assert.Equal(new[] { "CIA Triad", "Phishing", "Malware", "Firewall" }, glossary.glossaryItems.Select(g => g.title));
        Assert.StartsWith("A guard between networks", glossary.glossaryItems[3].info);

        Do("click Continue");
        Assert.True(OnScreen("Every new word goes to your glossary."));
        Do("click Continue", "wait 1");
        // After the last message the dialog closes, and the count stays at 3 because closing adds
        // no words.
        Assert.False(narrative.dialogBox.activeSelf);
        Assert.False(OnScreen("Every new word goes to your glossary."));
        Assert.Equal(3, added);
    }

    [Fact]
    public void TimedNarrativeScript_CountsDownThroughItsMessagesAndCloses_UnknownScriptShowsNothing()
    {
        Load("Story");
        var narrative = Find<NarrativeManager>();
        // An unknown id leaves the dialog closed and does not stop the run.
        narrative.ReadScriptByID("no-such-script");
        Do("wait 0.5");
        Assert.False(narrative.dialogBox.activeSelf);

        narrative.ReadScriptByID("reward");
        Do("wait 1.5");
        Assert.True(OnScreen("Correct! You earned a reward."));
        Assert.Same(GameScenes.StoryAnalyst.speakerPortrait, narrative.speakerIcon.sprite);
        // Partway through the first message's countdown, neither just started nor finished.
        Assert.InRange(narrative.dialogFillImage.fillAmount, 0.1f, 0.9f);
        Do("wait 3");
        Assert.True(OnScreen("Every word you learn makes the network safer."));
        Do("wait 5");
        Assert.False(narrative.dialogBox.activeSelf);
    }

    [Fact]
    public void TimedNarrative_APressGivesTheNextMessageItsOwnCountdown_AnotherScriptStopsTheOldOne()
    {
        Load("Story");
        var narrative = Find<NarrativeManager>();
        narrative.ReadScriptByID("reward");
        // Continue at 1 s, then 2.8 s more: the fill is nearly empty rather than already past its
        // end, so the second message's countdown started at the press; 1.5 s later the dialog has
        // closed.
        Do("wait 1", "click Continue", "wait 2.8");
        Assert.True(OnScreen("Every word you learn makes the network safer."));
        Assert.InRange(narrative.dialogFillImage.fillAmount, 0.02f, 0.3f);
        Do("wait 1.5");
        Assert.False(narrative.dialogBox.activeSelf);

        narrative.ReadScriptByID("reward");
        Do("wait 1");
        // Read while the timed script runs; three seconds later Intro1 is still shown, so the old
        // countdown no longer advances or closes the dialog.
        narrative.ReadScriptByID("intro");   // untimed
        Do("wait 3");
        Assert.True(OnScreen(Intro1));
    }

    [Fact]
    public void GlossaryWords_CountOnlyAsWholeWords_AndOnlyOnce()
    {
        Load("Story");
        Do("wait 1");
        var narrative = Find<NarrativeManager>();
        var glossary = Find<GlossaryController>();
        int added = 0;
        GameScenes.StoryWordAdded.RegisterListener(_ => added++);
        // Added at runtime to the first narrative; "Antimalware" holds "malware" inside a longer
        // word, and "phishing" also appears in the intro.
        narrative.gameNarratives[0].scripts.Add(new NarrativeManager.Script
        {
            id = "tips", speaker = GameScenes.StoryAnalyst,
            messages = new List<string> { "Antimalware tools help, but phishing mail still needs your eyes." },
        });

        narrative.ReadScriptByID("tips");
        // Read straight after tips with no wait; the asserts below show that Malware is not added
        // and Phishing is added once.
        narrative.ReadScriptByID("intro");
        Do("click Continue");   // "Phishing is a fake message ..."
        Assert.Equal(new[] { "CIA Triad", "Phishing" }, glossary.glossaryItems.Select(g => g.title));
        Assert.Equal(1, added);
    }

    [Fact]
    public void GlossaryEntry_ShowsDetailsArtAndQuiz_OnlyTheCorrectOptionRewards_ButtonsLockAfterAPick_UnusedOptionsHide()
    {
        Load("Story");
        GameScenes.StoryGlossaryKey.DictionaryWords[2].quiz.options.RemoveAt(2);   // Malware's quiz has two options
        Do("wait 1");
        Find<NarrativeManager>().ReadScriptByID("intro");
        // Two Continues reach the message that adds Malware and Firewall, so their entries exist
        // for the clicks below.
        Do("click Continue", "click Continue");
        var glossary = Find<GlossaryController>();
        int rewards = 0;
        GameScenes.StoryQuizReward.RegisterListener(_ => rewards++);
        // The dot marks an unopened entry; opening Phishing clears only its own dot.
        Assert.True(Entry("Phishing").notifDot.activeSelf);

        Do("click Phishing");
        Assert.False(Entry("Phishing").notifDot.activeSelf);
        Assert.True(Entry("CIA Triad").notifDot.activeSelf);
        Assert.True(OnScreen("A fake message that pretends to come from someone you trust"));
        Assert.Same(GameScenes.StoryGlossaryKey.DictionaryWords[1].art, glossary.glossaryItemImageRef.sprite);
        Assert.True(OnScreen("An email asks for your password. What do you do?"));
        Assert.False(OnScreen("Correct answer"));

        // A wrong pick gives no reward, reveals the correct answer and locks every option;
        // UIHost.Click returns false for the locked Report it.
        Do("click Reply with it");
        Assert.Equal(0, rewards);
        Assert.True(OnScreen("Correct answer"));
        Assert.All(glossary.quizOptionButtons, b => Assert.False(b.interactable));
        Assert.False(UIHost.Click("Report it"));

        // Reopening the entry makes the options clickable again, and the correct pick raises one
        // reward.
        Do("click Phishing", "click Report it");
        Assert.Equal(1, rewards);
        Assert.All(glossary.quizOptionButtons, b => Assert.False(b.interactable));
        Do("wait 1");
        // The reward script's first message follows the reward.
        Assert.True(OnScreen("Correct! You earned a reward."));

        // Malware's two options after Firewall's three (its third, correct): no third button is left to click.
        Do("click Firewall", "click Malware");
        Assert.True(OnScreen("Turning off the antivirus"));
        // Malware's removed third option leaves no button to click, and the reward count is
        // unchanged.
        Assert.False(UIHost.Click("Blocks unwanted traffic"));
        Assert.Equal(1, rewards);
    }
}
