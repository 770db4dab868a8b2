// The Story scene: the mission briefing (BriefingManager + BriefingController, loaded from the stand-in server's briefing
// script or the local src/Data/briefing.json), the narrative dialog (NarrativeManager with DictionaryBase and its
// DictionaryKey) and the glossary (GlossaryController with its entry prefab and quiz), on one screen-space canvas, with
// the SoundManager and SceneInjector. Flow as the scene wires it: Begin Briefing -> notes with Next (or Skip) -> the
// "intro" narrative, whose glossary words become glossary entries -> a correct quiz answer plays the timed "reward" script.
using System;
using System.Collections.Generic;
using System.IO;
using BrunoMikoski.AnimationSequencer;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class GameScenes
{
    /// <summary>
    /// Builds the Story scene entirely in code. It first creates the speaker, event and
    /// glossary-key assets, then three UI areas on one overlay canvas: the briefing panels, the
    /// narrative dialog box and the glossary with its quiz. Every area is built from StoryPanel,
    /// which stretches a RectTransform over an anchor range; StoryText, StoryImage and StoryButton
    /// each add one component on top of it. The listener block at the end ties the areas together.
    /// When the briefing ends, by Skip or by completion, the narrative reads "intro", and the
    /// quiz-reward event makes it read "reward". The public fields keep the created assets
    /// reachable after the build.
    /// </summary>
    public static SpeakerData StoryCommander, StoryAnalyst;
    public static DictionaryKey StoryGlossaryKey;
    public static GameEvent StoryWordAdded, StoryQuizReward;

    /// <summary>
    /// The listener section at the end captures objects made earlier in this method, so it has to
    /// stay after all of them.
    /// </summary>
    static partial void BuildStoryScene()
    {
        BuildSound();

        // The RectTransform is requested at creation so the root is a UI transform from the start.
        // The GraphicRaycaster is what lets the buttons on this canvas receive clicks.
        var canvasGo = new GameObject("Story Canvas", typeof(RectTransform));
        var canvas = canvasGo.AddComponent<Canvas>();
        canvas.renderMode = RenderMode.ScreenSpaceOverlay;
        canvasGo.AddComponent<CanvasScaler>();
        canvasGo.AddComponent<GraphicRaycaster>();
        var root = canvasGo.transform;

        // ── Project assets: speakers, event channels, the glossary key ──
        StoryCommander = Speaker(1, "Commander Reyes", "Leads the network defence team.");
        StoryAnalyst = Speaker(2, "Analyst Kim", "Watches the logs for attacks.");
        StoryWordAdded = ScriptableObject.CreateInstance<GameEvent>();
        StoryWordAdded.name = "On Glossary Word Added";
        StoryQuizReward = ScriptableObject.CreateInstance<GameEvent>();
        StoryQuizReward.name = "On Quiz Reward";
        // Unlike the two events above, this event stays local; only the narrative manager holds
        // it.
        var scriptPrepared = ScriptableObject.CreateInstance<GameEvent>();
        scriptPrepared.name = "Script Prepared";
        StoryGlossaryKey = ScriptableObject.CreateInstance<DictionaryKey>();
        StoryGlossaryKey.name = "Cyber Basics";
        // Each word has three options, matching the three option buttons built below, and the
        // index picks the correct one. For example, Phishing with index 1 is "Report it", and
        // Firewall with index 2 is "Blocks unwanted traffic".
        StoryGlossaryKey.DictionaryWords = new List<DictionaryKey.WordDescription>
        {
            Word("CIA Triad", "Confidentiality, Integrity and Availability: the three goals of keeping information safe.",
                "Which part of the CIA triad keeps data secret?", 0, "Confidentiality", "Integrity", "Availability"),
            Word("Phishing", "A fake message that pretends to come from someone you trust, to steal a password or money.",
                "An email asks for your password. What do you do?", 1, "Reply with it", "Report it", "Forward it to friends"),
            Word("Malware", "Harmful software, such as viruses and ransomware, that damages or spies on a computer.",
                "Which of these helps keep malware out?", 0, "Installing updates", "Turning off the antivirus", "Opening every attachment"),
            Word("Firewall", "A guard between networks that blocks traffic which the rules do not allow.",
                "What does a firewall do?", 2, "Speeds up the internet", "Stores passwords", "Blocks unwanted traffic"),
        };

        // ── Briefing: start panel, then the dialog with image, speaker, note, Next and Skip ──
        var startPanel = StoryPanel("Briefing Start", root, new Vector2(0.02f, 0.3f), new Vector2(0.58f, 0.97f), new Color(0.1f, 0.12f, 0.18f));
        StoryText("Briefing Title", startPanel.transform, new Vector2(0.1f, 0.65f), new Vector2(0.9f, 0.85f), "Mission Briefing");
        // Hidden until Begin is clicked; the Begin listener shows it while the briefing data
        // loads.
        var loading = StoryText("Loading Text", startPanel.transform, new Vector2(0.1f, 0.15f), new Vector2(0.9f, 0.3f), "Loading the briefing...").gameObject;
        loading.SetActive(false);
        var begin = StoryButton("Begin Button", startPanel.transform, new Vector2(0.3f, 0.35f), new Vector2(0.7f, 0.5f), "Begin Briefing");

        // Same anchors and colour as the start panel, so the dialog takes its exact place once the
        // start panel is hidden.
        var briefingPanel = StoryPanel("Briefing Dialog", root, new Vector2(0.02f, 0.3f), new Vector2(0.58f, 0.97f), new Color(0.1f, 0.12f, 0.18f));
        briefingPanel.SetActive(false);
        var bt = briefingPanel.transform;
        var next = StoryButton("Next Button", bt, new Vector2(0.55f, 0.05f), new Vector2(0.75f, 0.2f), "Next");
        var skip = StoryButton("Skip Button", bt, new Vector2(0.78f, 0.05f), new Vector2(0.95f, 0.2f), "Skip");

        var managerGo = new GameObject("Briefing Manager");
        var manager = managerGo.AddComponent<BriefingManager>();
        SetSerialized(manager, "m_appsScriptUrl", ServerUrl + "/api/briefing");
        manager.MissionsToLoad = 1;
        // Read synchronously at build time from the Data folder next to the running assembly;
        // File.ReadAllText throws if the file is missing, which stops the scene build.
        manager.localJsonFile = new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "briefing.json"))) { name = "briefing" };
        var pictures = new List<BriefingManager.missionIllustrationsLocal.localIllustration>();
        // Mission one gets pictures for steps 0, 1 and 2; mission two gets a single picture for
        // step 0.
        for (int i = 0; i < 3; i++)
            pictures.Add(new BriefingManager.missionIllustrationsLocal.localIllustration { stepID = i, illustration = BlankSprite("Briefing Picture " + i) });
        var mission2Picture = new BriefingManager.missionIllustrationsLocal.localIllustration { stepID = 0, illustration = BlankSprite("Mission 2 Briefing Picture 0") };
        manager.missionLocalIllustrations = new List<BriefingManager.missionIllustrationsLocal>   // one slot per mission of the JSON
        {
            new BriefingManager.missionIllustrationsLocal { localIllustrations = pictures },
            new BriefingManager.missionIllustrationsLocal { localIllustrations = new List<BriefingManager.missionIllustrationsLocal.localIllustration> { mission2Picture } },
        };
        manager.speakers = new List<SpeakerData> { StoryCommander, StoryAnalyst };

        var controller = managerGo.AddComponent<BriefingController>();
        controller.briefingManager = manager;
        controller.dialogBox = briefingPanel;
        controller.dialogSubjectImage = StoryImage("Subject Image", bt, new Vector2(0.05f, 0.35f), new Vector2(0.45f, 0.95f));
        controller.speakerPortrait = StoryImage("Speaker Portrait", bt, new Vector2(0.5f, 0.75f), new Vector2(0.62f, 0.95f));
        controller.speakerNameText = StoryText("Speaker Name", bt, new Vector2(0.64f, 0.8f), new Vector2(0.95f, 0.92f));
        controller.dialogText = StoryText("Briefing Text", bt, new Vector2(0.5f, 0.3f), new Vector2(0.95f, 0.72f));
        controller.dialogText.gameObject.AddComponent<TextMeshProEffect>();
        controller.briefingSkip = skip;
        controller.hardCodedVoice = new List<AudioClip> { BlankClip("Briefing Voice 1", 8), BlankClip("Briefing Voice 2", 8), BlankClip("Briefing Voice 3", 8) };

        // ── Narrative dialog box with its dictionary ──
        var dialogBox = StoryPanel("Narrative Dialog", root, new Vector2(0.02f, 0.02f), new Vector2(0.58f, 0.27f), new Color(0.08f, 0.08f, 0.12f));
        dialogBox.SetActive(false);
        var dt = dialogBox.transform;
        var narrativeGo = new GameObject("Narrative Manager");
        // The dictionary sits on the same GameObject as the NarrativeManager and holds the one
        // glossary key created above.
        var words = narrativeGo.AddComponent<DictionaryBase>();
        words.dictionaryKeys = new List<DictionaryKey> { StoryGlossaryKey };
        var narrative = narrativeGo.AddComponent<NarrativeManager>();
        narrative.dialogBox = dialogBox;
        narrative.speakerIcon = StoryImage("Speaker Icon", dt, new Vector2(0.01f, 0.1f), new Vector2(0.12f, 0.9f));
        narrative.message = StoryText("Message", dt, new Vector2(0.14f, 0.3f), new Vector2(0.8f, 0.9f));
        narrative.message.gameObject.AddComponent<TextMeshProEffect>();
        narrative.dialogFillImage = StoryImage("Time Left", dt, new Vector2(0.14f, 0.08f), new Vector2(0.8f, 0.18f));
        // Filled is the Image type that draws only its fillAmount share, so the bar can shrink as
        // time runs out.
        narrative.dialogFillImage.type = Image.Type.Filled;
        var cont = StoryButton("Continue Button", dt, new Vector2(0.83f, 0.3f), new Vector2(0.98f, 0.7f), "Continue");
        // The sequencer lives on the dialog box itself; its finished event, wired below, hides the
        // box.
        narrative.exitAnim = dialogBox.AddComponent<AnimationSequencerController>();
        narrative.OnGlossaryWordAdded = StoryWordAdded;
        narrative.ScriptPrepared = scriptPrepared;
        // Matches the missionID of the single narrative below, and testID names that narrative's
        // first script.
        narrative.missionID = 1;
        narrative.testID = "intro";
        narrative.defaultGlossaryItems = new List<string> { "CIA Triad" };
        narrative.gameNarratives = new List<NarrativeManager.Narrative>
        {
            new NarrativeManager.Narrative
            {
                missionID = 1,
                scripts = new List<NarrativeManager.Script>
                {
                    new NarrativeManager.Script
                    {
                        // Both script ids are used by the listeners below: "intro" after the
                        // briefing and "reward" after a correct quiz answer.
                        id = "intro", speaker = StoryCommander, isStopDialog = true,
                        messages = new List<string>
                        {
                            "Good work, defender. Now meet the threats you will face.",
                            "Phishing is a fake message that tricks you into giving away a password.",
                            "Malware is harmful software. Updates and a firewall help keep it out.",
                            "Every new word goes to your glossary. Open one and try its quiz.",
                        },
                    },
                    new NarrativeManager.Script
                    {
                        id = "reward", speaker = StoryAnalyst, isTimedDialog = true, timeToNext = 3,
                        messages = new List<string> { "Correct! You earned a reward.", "Every word you learn makes the network safer." },
                    },
                },
            },
        };

        // ── Glossary: entry list, detail view with art and quiz ──
        var glossaryPanel = StoryPanel("Glossary", root, new Vector2(0.6f, 0.02f), new Vector2(0.98f, 0.97f), new Color(0.12f, 0.14f, 0.2f));
        var gt = glossaryPanel.transform;
        StoryText("Glossary Title", gt, new Vector2(0.05f, 0.93f), new Vector2(0.95f, 0.99f), "Glossary");
        var notice = StoryText("New Word Notice", gt, new Vector2(0.05f, 0.87f), new Vector2(0.95f, 0.92f), "New word added to the glossary!").gameObject;
        notice.SetActive(false);
        // Passing no colour leaves this panel without a background Image, so it only positions and
        // lays out its children.
        var entries = StoryPanel("Entries", gt, new Vector2(0.03f, 0.03f), new Vector2(0.35f, 0.86f), null);
        var list = entries.AddComponent<VerticalLayoutGroup>();
        list.spacing = 8;
        // With height neither controlled nor expanded by the layout group, each entry keeps the
        // 60-unit height set on the prefab.
        list.childControlHeight = list.childForceExpandHeight = false;

        // The prefab has no parent, so its zero anchors mean nothing until an instance is placed
        // under the entries list, where the layout group positions it.
        var prefab = StoryPanel("Glossary Entry", null, Vector2.zero, Vector2.zero, new Color(0.2f, 0.25f, 0.35f));
        ((RectTransform)prefab.transform).sizeDelta = new Vector2(0, 60);
        prefab.AddComponent<Button>();
        StoryText("Title", prefab.transform, Vector2.zero, new Vector2(0.75f, 1));
        // The title covers the left three quarters of the entry and the "NEW" dot covers the rest.
        prefab.AddComponent<GlossaryItem>().notifDot = StoryText("Dot", prefab.transform, new Vector2(0.75f, 0), Vector2.one, "NEW").gameObject;
        EngineHost.Prefab(prefab);

        var glossary = glossaryPanel.AddComponent<GlossaryController>();
        glossary.contentContainer = entries.transform;
        glossary.contenPrefab = prefab;
        glossary.noView = StoryText("No Entry", gt, new Vector2(0.38f, 0.45f), new Vector2(0.97f, 0.86f), "Pick a word from the list to read about it.").gameObject;
        var itemView = StoryPanel("Entry View", gt, new Vector2(0.38f, 0.03f), new Vector2(0.97f, 0.86f), null);
        itemView.SetActive(false);
        var vt = itemView.transform;
        glossary.itemView = itemView;
        glossary.glossaryItemTitle = StoryText("Entry Title", vt, new Vector2(0, 0.9f), Vector2.one);
        glossary.glossaryItemImageRef = StoryImage("Entry Art", vt, new Vector2(0, 0.62f), new Vector2(0.3f, 0.88f));
        // The info text is the scroll content, so the RectMask2D clips it to this area; horizontal
        // scrolling is turned off below.
        var scroll = StoryPanel("Entry Info Scroll", vt, new Vector2(0.32f, 0.62f), new Vector2(1, 0.88f), null).AddComponent<ScrollRect>();
        scroll.gameObject.AddComponent<RectMask2D>();
        glossary.glossaryItemInfo = StoryText("Entry Info", scroll.transform, Vector2.zero, Vector2.one);
        scroll.content = glossary.glossaryItemInfo.rectTransform;
        scroll.horizontal = false;
        glossary.quizPanel = StoryPanel("Quiz", vt, Vector2.zero, new Vector2(1, 0.58f), null);
        glossary.quizQuestionText = StoryText("Question", glossary.quizPanel.transform, new Vector2(0, 0.78f), Vector2.one);
        glossary.quizOptionButtons = new List<Button>();
        for (int i = 0; i < 3; i++)
        {
            // Option tops step down by 0.24: 0.72, 0.48 and 0.24. Each option is 0.2 tall, giving
            // bands of 0.52–0.72, 0.28–0.48 and 0.04–0.24 under the question at 0.78–1.
            float top = 0.72f - i * 0.24f;
            var option = StoryButton("Option " + (i + 1), glossary.quizPanel.transform, new Vector2(0, top - 0.2f), new Vector2(1, top), "");
            // The hidden mark becomes the button's second child, after the label that StoryButton
            // creates.
            StoryText("Correct Mark", option.transform, new Vector2(0.7f, 0), Vector2.one, "Correct answer").gameObject.SetActive(false);
            ((RectTransform)option.transform.GetChild(0)).anchorMax = new Vector2(0.7f, 1);
            glossary.quizOptionButtons.Add(option);
        }
        glossary.OnQuizReward = StoryQuizReward;

        // ── The scene's persistent listeners ──
        begin.onClick.AddListener(() => { begin.gameObject.SetActive(false); loading.SetActive(true); controller.StartBriefingInitialization(); });
        manager.OnBriefDatabaseLoaded.AddListener(() =>
        {
            startPanel.SetActive(false);
            briefingPanel.SetActive(true);
            // Brief index 0 is the first mission of the loaded data.
            controller.PrepareMissionBrief(0);
            controller.StartBriefing();
        });
        next.onClick.AddListener(controller.DisplayNextBrief);
        // Shared by Skip and by completion, so both paths close the dialog and start the same
        // "intro" script.
        Action endBriefing = () => { briefingPanel.SetActive(false); narrative.ReadScriptByID("intro"); };
        skip.onClick.AddListener(() => { controller.SkipBriefing(); endBriefing(); });
        manager.OnBriefingCompleted.AddListener(() => { controller.SaveBriefing(); endBriefing(); });
        // Continue only advances the narrative; hiding the box is left to the exit animation's
        // finished event.
        cont.onClick.AddListener(() => narrative.NextNarrative());
        narrative.exitAnim.onFinishedEvent.AddListener(() => dialogBox.SetActive(false));

        var wordListener = new GameObject("Glossary Word Listener").AddComponent<GameEventListener>();
        // The delay component hides the notice three units after each Invoke; it sits on the same
        // object as the listener it serves.
        var noticeTimer = wordListener.gameObject.AddComponent<UnityEvent_Delay>();
        noticeTimer._delay = 3;
        noticeTimer._event.AddListener(() => notice.SetActive(false));
        SetSerialized(wordListener, "gameEvent", StoryWordAdded);
        // Each glossary word added shows the notice again and restarts the hide timer.
        wordListener.Response.AddListener(_ => { notice.SetActive(true); noticeTimer.Invoke(); });
        var rewardListener = new GameObject("Quiz Reward Listener").AddComponent<GameEventListener>();
        SetSerialized(rewardListener, "gameEvent", StoryQuizReward);
        // A correct quiz answer raises StoryQuizReward, and this listener turns it into the timed
        // "reward" script.
        rewardListener.Response.AddListener(_ => narrative.ReadScriptByID("reward"));
    }

    /// <summary>
    /// The given name serves as both the asset name and the speaker name; every speaker gets its
    /// own blank portrait sprite.
    /// </summary>
    static SpeakerData Speaker(int id, string name, string description)
    {
        var s = ScriptableObject.CreateInstance<SpeakerData>();
        s.name = name;
        s.speakerID = id;
        s.speakerName = name;
        s.speakerDescription = description;
        s.speakerPortrait = BlankSprite(name + " Portrait");
        return s;
    }

    /// <summary>
    /// Every word is built with art and a quiz turned on. The options array is copied into a new
    /// list, so the quiz never shares the caller's array.
    /// </summary>
    static DictionaryKey.WordDescription Word(string word, string description, string question, int correct, params string[] options) =>
        new DictionaryKey.WordDescription
        {
            keyWord = word, description = description, usesArt = true, art = BlankSprite(word + " Art"), usesQuiz = true,
            quiz = new DictionaryKey.WordQuiz { question = question, correctAnswerIndex = correct, options = new List<string>(options) },
        };

    // A UI object stretched over the part (anchors 0..1) of its parent, with a background Image when a colour is given.
    static GameObject StoryPanel(string name, Transform parent, Vector2 min, Vector2 max, Color? color)
    {
        // The RectTransform is requested at creation, so the cast two lines below always succeeds.
        var go = new GameObject(name, typeof(RectTransform));
        // With a null parent the object stays at the root, which the glossary entry prefab relies
        // on. Passing false keeps the local layout instead of the world position.
        if (parent != null) go.transform.SetParent(parent, false);
        var rt = (RectTransform)go.transform;
        rt.anchorMin = min;
        rt.anchorMax = max;
        // Zero offsets make the rect match the anchor range exactly. For example, anchors 0.1–0.9
        // on a 1000-wide parent give an 800-wide rect.
        rt.offsetMin = rt.offsetMax = Vector2.zero;
        // With no colour no Image is added, which leaves room for StoryText or StoryImage to add
        // their own Graphic, since a GameObject can hold only one.
        if (color != null) go.AddComponent<Image>().color = color.Value;
        return go;
    }

    static TextMeshProUGUI StoryText(string name, Transform parent, Vector2 min, Vector2 max, string text = "")
    {
        var t = StoryPanel(name, parent, min, max, null).AddComponent<TextMeshProUGUI>();
        t.text = text;
        // Labels don't catch raycasts, so clicks on a button reach the button beneath its text.
        t.raycastTarget = false;
        return t;
    }

    static Image StoryImage(string name, Transform parent, Vector2 min, Vector2 max)
    {
        var img = StoryPanel(name, parent, min, max, null).AddComponent<Image>();
        // Half-transparent white, so the blank sprites assigned later stay visible against the
        // panels.
        img.color = new Color(1, 1, 1, 0.5f);
        return img;
    }

    static Button StoryButton(string name, Transform parent, Vector2 min, Vector2 max, string label)
    {
        // The button's coloured background comes from StoryPanel, and its label is stretched over
        // the whole button.
        var b = StoryPanel(name, parent, min, max, new Color(0.25f, 0.45f, 0.75f)).AddComponent<Button>();
        StoryText("Label", b.transform, Vector2.zero, Vector2.one, label);
        return b;
    }
}
