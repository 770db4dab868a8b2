/*
 * Runs a multiple-choice quiz inside a panel, attaches longer text and quiz questions to topic
 * entries, and builds the "Knowledge Dome" side panel. LoadQuizQuestion shows the question at
 * _qzIndex and resets colours and layout. OnQuizOptionTap records a pick. OnQuizAction works in
 * two phases: it first grades and then advances, ending in ShowQuizResults after the last
 * question. Non-empty feedback text is the shared "already graded" flag that both tap and action
 * handlers check. _answeredQuestions stops the same question paying out twice. InitExtendedContent
 * feeds Ext one call per topic key, and BuildDome creates the dome hierarchy inactive and parked
 * off-screen right.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public partial class GameUISystem : MonoBehaviour {

    #region Quiz Panel

    void LoadQuizQuestion() {
        // Assumes _qzIndex is a valid index into the current quiz; OnQuizAction only calls this
        // after checking _qzIndex < Quiz.Length.
        QuizQ q = _sCurrentInfo.Quiz[_qzIndex];
        // The option count drives both slot visibility and layout; the loop below stops at four
        // slots, so options past the fourth would never be shown.
        int optCount = q.Options.Length;

        // Progress is 1-based for display: index 0 of a 5-question quiz reads "1 / 5".
        _qzProgress.text = (_qzIndex + 1) + " / " + _sCurrentInfo.Quiz.Length;
        _qzQuestion.text = q.Question;
        // -1 means nothing is picked; OnQuizAction returns early while it is negative, so Submit
        // does nothing until an option is tapped.
        _qzPicked = -1;
        // An empty feedback label returns the panel to the ungraded state, which re-enables option
        // taps and makes the next action a grading step rather than an advance.
        _qzFeedbackLbl.text = "";

        // Reset floating reward label to invisible, identity scale
        if (_qzRewardLbl != null) {
            _qzRewardLbl.text = "";
            // Cancels any running pop or fade from the previous question, so a late fade-in tween
            // cannot make the label reappear after this reset.
            LeanTween.cancel(_qzRewardLbl.gameObject);
            // Only alpha is zeroed, so the label keeps its colour channels for the next tween to
            // fade in.
            Color rc = _qzRewardLbl.color; rc.a = 0f; _qzRewardLbl.color = rc;
            // Scale is restored because the "Already answered" pop starts from 0.55 and may have
            // been cancelled mid-way.
            _qzRewardLbl.rectTransform.localScale = Vector3.one;
        }

        _qzActionLbl.text = "Submit";
        // Submit is drawn at 35% alpha to look disabled; OnQuizOptionTap switches it to full T_Act
        // once an option is picked.
        _qzActionImg.color = new Color(L_Act.r, L_Act.g, L_Act.b, 0.35f);

        // Always walks the four fixed slots: with 2 options, slots 0 and 1 are shown and filled,
        // and slots 2 and 3 are hidden.
        for (int i = 0; i < 4; i++) {
            bool vis = i < optCount;
            // Only the slot transforms are null-checked; labels and backgrounds of visible slots
            // are indexed directly.
            if (_qzOptRTs[i] != null) _qzOptRTs[i].gameObject.SetActive(vis);
            if (vis) {
                _qzOptLbls[i].text = q.Options[i];
                // Resets the green and red grading tints left from the previous question to the
                // neutral colours.
                _qzOptBgs[i].color = T_Rsd;
                _qzOptLbls[i].color = T_Ttl;
            }
        }

        // Runs after visibility is set, so only the optCount visible slots are positioned.
        LayoutQuizOptions(optCount);
    }

    // Positions the visible options, the feedback label and the reward label so the group sits
    // vertically centred in the card. Called on every question load because option count varies.
    void LayoutQuizOptions(int optCount) {
        // Bails out with no options or an unset option height; with optCount 0 the group height
        // would come out as minus one gap.
        if (optCount <= 0 || _qzOptH <= 0f) return;
        // Space reserved for the feedback line is 2.8 times the body font size, rounded: a body
        // size of 10 reserves 28.
        float feedbackFontSize = Mathf.RoundToInt(SidebarBodyFontSize * 2.8f);
        // Example: 2 options of height 60 with a gap of 12 give 2*60 + 1*12 = 132.
        float groupHeight = optCount * _qzOptH + (optCount - 1) * _qzOptGap;
        // The centred block is the options, one ToastGap, then one feedback line; the reward label
        // is placed below this block and is not counted.
        float contentHeight = groupHeight + ToastGap + feedbackFontSize;
        float topY = _qzOptStartY;
        float bottomY = _qzCardH - _qzBottomReserve;
        // Splits the free space evenly above and below the block. Example: topY 100, bottomY 500,
        // content 200 gives 100 + (400-200)/2 = 200. The clamp at 0 keeps an oversized block
        // starting at topY, so it overflows downward instead of rising above the start line.
        float groupTopY = topY + Mathf.Max(0f, (bottomY - topY - contentHeight) * 0.5f);
        for (int i = 0; i < optCount; i++) {
            if (_qzOptRTs[i] == null) continue;
            // Distances are measured downward from the top, hence the negated Y. Example with
            // groupTopY 200, height 60 and gap 12: slot 1 sits at -(200 + 72) = -272.
            _qzOptRTs[i].anchoredPosition = new Vector2(0f, -(groupTopY + i * (_qzOptH + _qzOptGap)));
        }
        // Feedback starts one ToastGap below the bottom of the last visible option.
        float feedbackTopY = groupTopY + groupHeight + ToastGap;
        if (_qzFeedbackLbl != null) _qzFeedbackLbl.rectTransform.anchoredPosition = new Vector2(0f, -feedbackTopY);
        // The reward label sits one reserved feedback-line height plus 8 below the feedback top,
        // so the two never overlap.
        if (_qzRewardLbl != null) _qzRewardLbl.rectTransform.anchoredPosition = new Vector2(0f, -(feedbackTopY + feedbackFontSize + 8f));
    }

    void OnQuizOptionTap(int idx) {
        // ShowQuizResults also fills the feedback label, so taps are ignored on the results screen
        // as well.
        if (_qzFeedbackLbl.text.Length > 0) return; // already answered
        // idx is expected in 0..3, matching the four option slots.
        _qzPicked = idx;
        // Clears all four slots, including hidden ones, so at most one option is ever highlighted.
        for (int i = 0; i < 4; i++) {
            _qzOptBgs[i].color = T_Rsd;
            _qzOptLbls[i].color = T_Ttl;
        }
        // The picked option gets a 22% tint of the active colour behind an active-coloured label.
        _qzOptBgs[idx].color = new Color(T_Act.r, T_Act.g, T_Act.b, 0.22f);
        _qzOptLbls[idx].color = T_Act;
        // The action button turns full colour to show that Submit now does something.
        _qzActionImg.color = T_Act;
    }

    /// <summary>
    /// Two-phase handler for the single action button: with empty feedback it grades the pick,
    /// otherwise it advances to the next question or to the results.
    /// </summary>
    void OnQuizAction() {
        if (_qzFeedbackLbl.text.Length == 0) {
            // Submit without a pick is a no-op, and the panel stays in the grading phase.
            if (_qzPicked < 0) return;
            QuizQ q = _sCurrentInfo.Quiz[_qzIndex];
            // Answer is a zero-based option index, the same scale as _qzPicked; for example, 1
            // means the second option.
            bool ok = _qzPicked == q.Answer;
            // The score counts every correct submission in this run, whether or not the reward for
            // that question was already granted.
            if (ok) _qzScore++;

            // Only the slot at q.Answer turns green, and the picked slot turns red only when it
            // was wrong; every other slot keeps the neutral colours set on tap.
            for (int i = 0; i < 4; i++) {
                if (i == q.Answer) {
                    _qzOptBgs[i].color = new Color(A_Green.r, A_Green.g, A_Green.b, 0.20f);
                    _qzOptLbls[i].color = A_Green;
                }
                else if (i == _qzPicked && !ok) {
                    _qzOptBgs[i].color = new Color(A_Red.r, A_Red.g, A_Red.b, 0.18f);
                    _qzOptLbls[i].color = A_Red;
                }
            }

            if (ok) {
                // The key joins the title and question index, for example "Firewall::0"; two
                // topics with the same title would share reward keys.
                string qKey = _sCurrentInfo.Title + "::" + _qzIndex;
                // The question is recorded before the reward is granted, so a correct answer pays
                // out only once per key for as long as the set holds it.
                if (!_answeredQuestions.Contains(qKey)) {
                    _answeredQuestions.Add(qKey);
                    GrantQuizReward();
                }
                else {
                    // A repeat correct answer still shows "Correct!" but grants nothing, and a
                    // blue "Already answered" notice is shown instead.
                    if (_qzFeedbackLbl != null) _qzFeedbackLbl.text = "✓  Correct!";

                    if (_qzRewardLbl != null) {
                        _qzRewardLbl.text = "★  Already answered";
                        // Starts fully transparent in the notice colour; the alpha tween below
                        // fades it in.
                        _qzRewardLbl.color = new Color(A_Blue.r, A_Blue.g, A_Blue.b, 0f);
                        _qzRewardLbl.outlineColor = new Color32(0, 30, 80, 220);
                        // Begins small so the scale tween can pop it to 1.15 with overshoot over
                        // 0.22s, and the completion callback then settles it to 1 over 0.12s.
                        _qzRewardLbl.rectTransform.localScale = new Vector3(0.55f, 0.55f, 1f);
                        // Cancels earlier tweens on the label so an old fade-out cannot fight the
                        // new pop.
                        LeanTween.cancel(_qzRewardLbl.gameObject);
                        // setIgnoreTimeScale keeps the animation running when Time.timeScale is 0
                        // or scaled.
                        LeanTween.scale(_qzRewardLbl.gameObject, new Vector3(1.15f, 1.15f, 1f), 0.22f)
                            .setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutBack)
                            .setOnComplete(() =>
                                LeanTween.scale(_qzRewardLbl.gameObject, Vector3.one, 0.12f)
                                    .setIgnoreTimeScale(true).setEase(LeanTweenType.easeInOutQuad));
                        // Fades in over 0.18s. Only alpha is written each update, so the colour
                        // set above is kept.
                        LeanTween.value(_qzRewardLbl.gameObject, 0f, 1f, 0.18f)
                            .setIgnoreTimeScale(true)
                            .setOnUpdate(a => { Color c = _qzRewardLbl.color; c.a = a; _qzRewardLbl.color = c; });
                        // Waits 1.8s, then fades out over 0.4s: the notice is fully visible from
                        // 0.18s to 1.8s and gone by 2.2s.
                        LeanTween.value(_qzRewardLbl.gameObject, 1f, 0f, 0.4f)
                            .setDelay(1.8f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInQuad)
                            .setOnUpdate(a => { Color c = _qzRewardLbl.color; c.a = a; _qzRewardLbl.color = c; });
                    }
                }
            }
            else {
                _qzFeedbackLbl.text = "✗  Not quite — the right answer is highlighted.";
            }
            // Applied to every graded path, including the repeat-answer path, so the feedback
            // colour always matches the result.
            _qzFeedbackLbl.color        = ok ? A_Green : A_Red;
            _qzFeedbackLbl.outlineColor = ok ? new Color32(0, 80, 30, 220) : new Color32(90, 0, 0, 220);

            // Example: with 5 questions, index 4 is last and the button reads "See Results".
            bool last = _qzIndex >= _sCurrentInfo.Quiz.Length - 1;
            _qzActionLbl.text = last ? "See Results" : "Next  ›";
            _qzActionImg.color = T_Act;
            // Returning here stops the same click from also advancing to the next question.
            return;
        }

        // Second phase: the feedback is non-empty, so this click moves on.
        _qzIndex++;
        if (_qzIndex < _sCurrentInfo.Quiz.Length) LoadQuizQuestion();
        else ShowQuizResults();
    }

    void ShowQuizResults() {
        // The total is the question count, not the option count.
        int total = _sCurrentInfo.Quiz.Length;
        _qzQuestion.text  = "Quiz Complete!";
        _qzProgress.text  = "Score: " + _qzScore + " / " + total;
        // The middle band uses integer division: with 5 questions the threshold is 2, so 2/5 reads
        // "Good effort". With 1 question and 0 correct, 0 >= 0 also gives "Good effort", while an
        // empty quiz scores 0 == 0 and reads "Perfect score!".
        _qzFeedbackLbl.text = _qzScore == total ? "Perfect score! Outstanding."
                            : _qzScore >= total / 2 ? "Good effort. Review what you missed."
                            : "Keep learning — revisit the Deep Dive for a refresher.";
        // Only a perfect score gets green text; every other result uses body text with a faint
        // dark outline.
        _qzFeedbackLbl.color        = _qzScore == total ? A_Green : T_Bdy;
        _qzFeedbackLbl.outlineColor = _qzScore == total ? new Color32(0, 80, 30, 220) : new Color32(0, 0, 0, 120);

        // All four slots are hidden so the results text has the card to itself.
        for (int i = 0; i < 4; i++)
            if (_qzOptRTs[i] != null) _qzOptRTs[i].gameObject.SetActive(false);

        _qzActionLbl.text = "Done";
        _qzActionImg.color = T_Act;
        var btn = _qzActionBtn;
        if (btn != null) {
            // Drops every listener previously attached to the button, so clicking now only runs
            // CloseAll; reusing this button for another quiz needs its handlers attached again.
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(() => { CloseAll(); });
        }
    }

    #endregion

    #region Extended Game Content — Dome + Sidebar

    /// <summary>
    /// Each Ext call attaches a longer body and quiz questions to the entry stored under its key.
    /// Answers are zero-based: for "Virus", answer 1 selects "A virus infected the drone system".
    /// Every question here has two options, so only the first two slots show.
    /// </summary>
    void InitExtendedContent() {

        // Viruses
        Ext("Virus",
            "Viruses are one of the oldest forms of malicious software. Unlike worms, they cannot spread " +
            "on their own — they must attach to a legitimate program or file and wait for a human to run it, " +
            "just like a biological virus needs a host cell.\n\n" +
            "Once activated, a virus can corrupt or delete files, consume system resources, and use the " +
            "infected system as a launchpad to spread further through shared files, email attachments, " +
            "or infected USB drives.\n\n" +
            "Key defences include keeping antivirus definitions up to date, scanning new files before running " +
            "them, avoiding suspicious downloads, and patching the software vulnerabilities that viruses exploit " +
            "to attach themselves.",
            ("Why did the drones start attacking GenX Defenders?",
                new[]{"The drones decided on their own","A virus infected the drone system"}, 1)
        );

        // Confidentiality
        Ext("Confidentiality",
            "Confidentiality is the first pillar of the CIA Triad. It ensures that sensitive information is only " +
            "accessible to those who are authorised to see it.\n\n" +
            "Two of the most important tools for protecting confidentiality are passwords and encryption. " +
            "Passwords act as a lock — only the person with the correct password can open the door. " +
            "Encryption scrambles the data so that even if someone intercepts it, they cannot read it without " +
            "the decryption key.\n\n" +
            "Other confidentiality controls include role-based access (only giving people access to what they need), " +
            "multi-factor authentication, and secure transmission protocols such as HTTPS.",
            ("What does confidentiality mean in GenX Defender?",
                new[]{"Letting anyone see information freely","Making sure only the right people can see important or private information"}, 1),
            ("Which of these helps protect confidentiality?",
                new[]{"Using passwords and encryption","Sharing your diary or secret key with everyone"}, 0)
        );

        // Authentication
        Ext("Authentication",
            "Authentication is the process of verifying that someone is who they claim to be. It is the gatekeeper " +
            "before any authorised access is granted.\n\n" +
            "There are three main types of authentication factors: something you know (a password or PIN), " +
            "something you have (a phone or security token), and something you are (a fingerprint or face scan). " +
            "Using two or more of these together is called Multi-Factor Authentication (MFA) and is much stronger " +
            "than a password alone.\n\n" +
            "Weak authentication is one of the leading causes of security breaches. Strong passwords, MFA, and " +
            "regular credential reviews are essential defences for any kingdom — or any computer system.",
            ("Authentication is like:",
                new[]{"Showing your secret badge at the kingdom gate to prove you are a trusted defender","Letting anyone walk through the gate without checking who they are"}, 0)
        );

        // Encryption
        Ext("Encryption",
            "Encryption transforms readable data (called plaintext) into an unreadable scrambled form (called ciphertext) " +
            "using a mathematical algorithm and a key. Only someone with the correct key can reverse the process and " +
            "read the original message.\n\n" +
            "Modern encryption is used everywhere: HTTPS protects websites, end-to-end encryption protects messaging " +
            "apps, and full-disk encryption protects laptops if they are stolen.\n\n" +
            "There are two main types: symmetric encryption (both sides share the same key) and asymmetric encryption " +
            "(a public key encrypts, a private key decrypts). Without encryption, any data travelling across a network " +
            "could be read by anyone intercepting it.",
            ("Encryption is like:",
                new[]{"Turning royal messages into a secret code so only trusted defenders can read them","Writing royal messages on a scroll and leaving it open for anyone to read"}, 0)
        );

        // Integrity
        Ext("Integrity",
            "Integrity ensures that data has not been tampered with — accidentally or maliciously — between the time " +
            "it was created and the time it is used. It is the second pillar of the CIA Triad.\n\n" +
            "A common integrity tool is a hash function. When a file is created, a unique fingerprint (hash) is " +
            "generated. If even a single character in the file changes, the hash changes completely. By comparing " +
            "hashes, a defender can instantly detect whether data has been altered.\n\n" +
            "Integrity attacks can be subtle and devastating: an attacker who changes a single digit in a financial " +
            "record, or alters a software update before it is installed, can cause enormous damage. Version control, " +
            "digital signatures, and audit logs are key integrity controls.",
            ("Integrity is like:",
                new[]{"Letting anyone edit royal messages or scrolls however they want","Making sure royal messages and scrolls stay exactly as they were written, without being changed"}, 1)
        );

        // Availability
        Ext("Availability",
            "Availability is the third pillar of the CIA Triad. A system has availability if authorised users can access " +
            "it whenever they need to — it is not enough for data to be secure if no one can reach it when needed.\n\n" +
            "The most common availability threat is a Denial-of-Service (DoS) attack, where an attacker floods a system " +
            "with so much fake traffic that it cannot respond to real users. Ransomware also attacks availability by " +
            "encrypting files and demanding payment to restore access.\n\n" +
            "Defending availability means using redundant systems (backups ready to take over), load balancing (spreading " +
            "traffic so no single server gets overwhelmed), regular backups, and monitoring to detect unusual traffic " +
            "spikes early.",
            ("Availability means:",
                new[]{"Information from the Queen is always easy to access by Defender when needed","Information is kept hidden from everyone in the kingdom"}, 0)
        );

        // Logic bomb
        Ext("LogicBomb",
            "Logic bombs have been used in real attacks for decades. One notorious case involved a disgruntled contractor " +
            "who planted a delayed deletion script inside a bank's payroll system — it only activated after he was fired.\n\n" +
            "The dangerous thing about logic bombs is that standard antivirus tools don't detect them at rest. They look " +
            "like normal code. Detection requires code auditing, integrity monitoring, and behavioural analysis.\n\n" +
            "Key defences include separating duties so no single person controls both deployment and production access, " +
            "using version control with peer review, and running automated diff checks on critical codebase changes.",
            ("When does a Logic Bomb usually 'explode'?",
                new[]{"As soon as it enters the system","When a specific event or time occurs"}, 1)
        );

        // Drone (Worm)
        Ext("Drone",
            "Worms represent a class of self-replicating malware that spreads by attaching to legitimate programs " +
            "and copying itself across connected systems, much like a biological virus spreads through contact.\n\n" +
            "Once a Worm takes hold, it can corrupt or delete files, consume system resources until services fail, " +
            "and use infected machines to attack further targets — a pattern known as a botnet.\n\n" +
            "Defenders must scan regularly with up-to-date detection tools, isolate infected systems immediately, " +
            "and patch vulnerabilities that drones exploit to move between systems.",
            ("How do Worms usually travel through the kingdom?",
                new[]{"They stay in one place","They spread from system to system"}, 1)
        );

        // Trojan
        Ext("Trojan",
            "The term Trojan horse comes from the ancient Greek myth, and the parallel is exact: the malicious payload " +
            "arrives disguised as something trusted and welcomed.\n\n" +
            "Modern Trojans are often spread via phishing emails, fake software updates, or cracked application downloads. " +
            "Once inside, they may open a reverse shell — a connection that allows the attacker to send commands back " +
            "to the infected machine through your own firewall, bypassing perimeter defences entirely.\n\n" +
            "Detection relies on endpoint behaviour monitoring: watching for processes that make unexpected outbound " +
            "connections, access files outside their normal scope, or modify system startup entries.",
            ("Why are Trojan Horses so dangerous for defenders?",
                new[]{"They look like helpful things","They are loud and easy to spot"}, 0)
        );

        // Need-to-know extended cards
        Ext("SecretVault",
            "Confidentiality is all about keeping secrets safe. In the Shenrolu Kingdom, this means making sure " +
            "only authorised defenders can see sensitive information, like the location of the Secret Vault or the " +
            "names in the PII Data Drive.\n\n" +
            "If a bad guy gets a peek at our secrets, they can find our weaknesses. Think of it like a whisper " +
            "that only your best friend is allowed to hear!",
            ("In which tower should we lock the Secret Vault to keep its secrets from being disclosed?",
                new[]{"The Integrity Tower","The Confidentiality Tower"}, 1));

        // This body text is repeated word for word for the SecretVault, PIIDataDrive and
        // CrownJewel keys, so an edit must be made in all three.
        Ext("PIIDataDrive",
            "Confidentiality is all about keeping secrets safe. In the Shenrolu Kingdom, this means making sure " +
            "only authorised defenders can see sensitive information, like the location of the Secret Vault or the " +
            "names in the PII Data Drive.\n\n" +
            "If a bad guy gets a peek at our secrets, they can find our weaknesses. Think of it like a whisper " +
            "that only your best friend is allowed to hear!",
            ("Should the personal information on the PII Data Drive be kept private?",
                new[]{"Yes","No"}, 0));

        Ext("CrownJewel",
            "Confidentiality is all about keeping secrets safe. In the Shenrolu Kingdom, this means making sure " +
            "only authorised defenders can see sensitive information, like the location of the Secret Vault or the " +
            "names in the PII Data Drive.\n\n" +
            "If a bad guy gets a peek at our secrets, they can find our weaknesses. Think of it like a whisper " +
            "that only your best friend is allowed to hear!",
            ("Which tower keeps the Crown Jewel safe from being 'revealed' or 'exposed'?",
                new[]{"The Confidentiality Tower","The Availability Tower"}, 0));

        // AncientScrolls, TrustworthyMap and Crown share one body text; edit all three together.
        Ext("AncientScrolls",
            "Integrity means keeping information exactly the way it's supposed to be — no unauthorised changes " +
            "allowed! If a hacker changes the Ancient Scrolls or fakes the Trustworthy Map, defenders will follow " +
            "the wrong rules and get lost.\n\n" +
            "This tower ensures that our data is honest, accurate, and hasn't been tampered with by a threat actor.",
            ("What happens to the kingdom if the Ancient Scrolls are modified or corrupted?",
                new[]{"Confusion and disorder spread","The kingdom gets stronger"}, 0));

        Ext("TrustworthyMap",
            "Integrity means keeping information exactly the way it's supposed to be — no unauthorised changes " +
            "allowed! If a hacker changes the Ancient Scrolls or fakes the Trustworthy Map, defenders will follow " +
            "the wrong rules and get lost.\n\n" +
            "This tower ensures that our data is honest, accurate, and hasn't been tampered with by a threat actor.",
            ("If a threat actor 'corrupts' the map, what kind of guidance will it provide?",
                new[]{"Reliable guidance","Misleading guidance"}, 1));

        Ext("Crown",
            "Integrity means keeping information exactly the way it's supposed to be — no unauthorised changes " +
            "allowed! If a hacker changes the Ancient Scrolls or fakes the Trustworthy Map, defenders will follow " +
            "the wrong rules and get lost.\n\n" +
            "This tower ensures that our data is honest, accurate, and hasn't been tampered with by a threat actor.",
            ("What would happen to the people if a 'fake' Crown were used to rule them?",
                new[]{"Great confusion","Peace and happiness"}, 0));

        // The question answer 0 selects "To build the CIA Towers".
        Ext("AssetArmorModeler",
            "The CIA Triad is the foundation of every Defender's training. It is like a three-legged stool that " +
            "keeps our kingdom's information safe. The three legs are Confidentiality, Integrity, and Availability.\n\n" +
            "If even one leg is broken by a threat actor, the whole kingdom could fall into chaos! We build these " +
            "three towers to make sure our secrets stay secret, our rules stay true, and our tools stay ready.",
            ("What is the primary job of the Asset Armor Modeler?",
                new[]{"To build the CIA Towers","To repair the kingdom's walls"}, 0));

        // RoyalCommunicationDevice, DigitalWand and NetworkRouter share one body text; edit all
        // three together.
        Ext("RoyalCommunicationDevice",
            "Availability means that our tools and information are ready to use whenever we need them. If the " +
            "Network Router breaks or the Royal Communication Device is blocked, we can't hear the Queen's warnings.\n\n" +
            "A defender who can't access their gear is like a knight without a sword! We keep our systems running " +
            "smoothly so they are always accessible.",
            ("Does the Royal Communication Device need to be working during times of danger?",
                new[]{"Yes","No"}, 0));

        Ext("DigitalWand",
            "Availability means that our tools and information are ready to use whenever we need them. If the " +
            "Network Router breaks or the Royal Communication Device is blocked, we can't hear the Queen's warnings.\n\n" +
            "A defender who can't access their gear is like a knight without a sword! We keep our systems running " +
            "smoothly so they are always accessible.",
            ("Can you protect a kingdom asset if you don't know it exists?",
                new[]{"Yes","No"}, 1));

        Ext("NetworkRouter",
            "Availability means that our tools and information are ready to use whenever we need them. If the " +
            "Network Router breaks or the Royal Communication Device is blocked, we can't hear the Queen's warnings.\n\n" +
            "A defender who can't access their gear is like a knight without a sword! We keep our systems running " +
            "smoothly so they are always accessible.",
            ("If the Network Router stops working, can the Queen still send messages to the Defenders?",
                new[]{"Yes","No"}, 1));

        // Firewall
        Ext("Firewall",
            "Firewalls are the oldest and most established network security control, but their effectiveness depends " +
            "entirely on the quality of the rules they enforce. A badly configured firewall provides almost no protection.\n\n" +
            "Next-generation firewalls (NGFWs) go beyond simple port/protocol filtering: they perform deep packet inspection, " +
            "identify applications regardless of port, and integrate with threat intelligence feeds.\n\n" +
            "Firewalls should be part of a layered approach. A compromised internal device, or an attacker who enters " +
            "through an allowed channel such as HTTPS, can bypass perimeter firewalls entirely.",
            ("Does a firewall block ALL threats on its own?",
                new[]{"Yes — it stops everything","No — it is one layer of a broader defence"}, 1)
        );

        // Honeypot
        Ext("Honeypot",
            "Honeypots are deception-based detection tools — they add no value to a legitimate user but are extremely " +
            "valuable to defenders. Because no legitimate traffic should ever reach a honeypot, any activity there is " +
            "anomalous by definition.\n\n" +
            "Distributed across a network, honeypots form a 'honeynet' — an early warning system that can detect " +
            "lateral movement long before attackers reach real assets.\n\n" +
            "Modern deception technology goes further: honey credentials, honey files with tracking beacons, and honey " +
            "APIs all serve to catch attackers in the act while wasting their time.",
            ("Why is activity on a honeypot almost always suspicious?",
                new[]{"Honeypots are very well hidden","No legitimate user should ever reach one"}, 1)
        );

        // IDS
        Ext("IDS",
            "Intrusion Detection Systems monitor traffic and system events, comparing them against known attack " +
            "signatures and behavioural baselines. They are sensors, not blockers — their job is to raise alerts.\n\n" +
            "Two main types exist: Network IDS (NIDS) which analyses packets at chokepoints, and Host IDS (HIDS) " +
            "which monitors individual endpoint behaviour.\n\n" +
            "The primary challenge is tuning: a poorly tuned system produces floods of false positives, causing " +
            "alert fatigue where defenders start ignoring alerts, rendering the system useless.",
            ("Does an IDS block attacks automatically?",
                new[]{"Yes — it blocks and alerts","No — it only detects and raises alerts"}, 1)
        );
    }

    /// <summary>
    /// Each tuple is (question, options, zero-based answer index). With no tuples the entry gets an
    /// empty Quiz array, and the answer index is not checked against the option count.
    /// </summary>
    void Ext(string key, string moreBody, params (string q, string[] opts, int ans)[] questions) {
        EInfo info;
        // An unknown key is skipped silently, so a misspelt key leaves that entry without extended
        // text or quiz.
        if (!_db.TryGetValue(key, out info)) return;
        info.MoreBody = moreBody;
        // Builds one QuizQ per tuple, in the order passed, which is the order LoadQuizQuestion
        // shows them in.
        info.Quiz = Array.ConvertAll(questions, qq => new QuizQ {
            Question = qq.q, Options = qq.opts, Answer = qq.ans
        });
    }

    // Panel that slides in from the right edge.
    // Content: title bar with divider above a scrolling card list.
    void BuildDome() {
        // The title height also sets the divider's offset and the viewport's top inset below, so
        // all three move together.
        const float titleH = 60f;

        // Width comes from DomeW; the height is fixed.
        _domeRT = R("Dome", _canvas.transform, new Vector2(DomeW, 820.8f));
        AnchorPivot(_domeRT, V2(1f, 0.5f), V2(1f, 0.5f), V2(1f, 0.5f)); // anchor+pivot = right-center
        // With the pivot on the right edge, anchoredPosition X is where that right edge sits
        // relative to the screen's right. DomeW + 30 therefore puts the left edge 30 px past the
        // screen edge; for example, DomeW 400 gives 430.
        _domeHidden = DomeW + 30f;  // X when fully off-screen right
        _domeShown  = -20f;         // X so right edge sits 20px from screen right
        // The panel starts at the hidden position.
        _domeRT.anchoredPosition = new Vector2(_domeHidden, 0f);

        // The background fills the whole panel and gets the blur treatment.
        _domePanel = FillImg(_domeRT, L_Bg, _round);
        ApplyBlur(_domePanel);

        // Title bar (top titleH px)
        var titleBar = R("TitleBar", _domeRT, Vector2.zero);
        // Stretches across the full width at the top; the zero X in sizeDelta keeps it exactly as
        // wide as the panel.
        AnchorPivot(titleBar, V2(0f, 1f), V2(1f, 1f), V2(0.5f, 1f));
        titleBar.sizeDelta = new Vector2(0f, titleH);
        FillImg(titleBar, new Color(0, 0, 0, 0), null);
        _domeTitleLbl = Lbl("L", titleBar, "Knowledge Dome", 16, FontStyles.Bold, L_Ttl, F.Heading);
        // The label stretches over the title bar, inset 24 on the left and 56 on the right. The
        // right inset clears the 32 px close button placed 18 in from the edge (18 + 32 = 50).
        AnchorPivot(_domeTitleLbl.rectTransform, V2(0f, 0f), V2(1f, 1f), V2(0f, 0.5f));
        _domeTitleLbl.rectTransform.offsetMin = new Vector2(24f, 0f);
        _domeTitleLbl.rectTransform.offsetMax = new Vector2(-56f, 0f);
        _domeTitleLbl.alignment = TextAlignmentOptions.MidlineLeft;

        float xSize = 32f;
        var xImg = IconBtn("CloseX", titleBar, xSize, "✕", L_Bdy, null);
        AnchorPivot(xImg.rectTransform, V2(1f, 0.5f), V2(1f, 0.5f), V2(1f, 0.5f));
        // The button is pinned 18 px in from the right edge and centred vertically in the title
        // bar.
        xImg.rectTransform.anchoredPosition = new Vector2(-18f, 0f);
        DropShadow(xImg.rectTransform.gameObject, new Vector2(0f, -2f));
        // The Button is added after the icon image exists so StyleBtn can style it against that
        // image.
        var xBtn = xImg.rectTransform.gameObject.AddComponent<Button>();
        StyleBtn(xBtn, xImg);
        xBtn.onClick.AddListener(() => { CloseDome(false); });

        // Divider at bottom of title bar
        var div = R("Div", _domeRT, Vector2.zero);
        AnchorPivot(div, V2(0f, 1f), V2(1f, 1f), V2(0.5f, 1f));
        // A 1 px line placed exactly titleH below the top, directly under the title bar.
        div.anchoredPosition = new Vector2(0f, -titleH);
        div.sizeDelta        = new Vector2(0f, 1f);
        _domeDivImg = div.gameObject.AddComponent<Image>();
        _domeDivImg.color = L_Div;

        // Viewport sits below the title bar and divider
        var viewport = R("Viewport", _domeRT, Vector2.zero);
        Stretch(viewport, Vector2.zero, Vector2.zero);
        viewport.offsetMin = new Vector2(0f, 0f);
        // The top inset of titleH + 1 (61) clears both the title bar and the divider, so cards
        // scroll underneath neither.
        viewport.offsetMax = new Vector2(0f, -(titleH + 1f));
        // RectMask2D clips the cards to the viewport rectangle.
        viewport.gameObject.AddComponent<RectMask2D>();

        // Content is anchored to the top and grows with its cards
        var contentRT = R("Content", viewport, Vector2.zero);
        contentRT.anchorMin = new Vector2(0f, 1f);
        contentRT.anchorMax = new Vector2(1f, 1f);
        // Top anchor and top pivot make the content grow downward from the viewport top as cards
        // are added.
        contentRT.pivot     = new Vector2(0.5f, 1f);
        contentRT.anchoredPosition = Vector2.zero;
        // The content's height follows the layout group's preferred height, so the scroll range
        // grows with the card count.
        contentRT.gameObject.AddComponent<ContentSizeFitter>().verticalFit = ContentSizeFitter.FitMode.PreferredSize;
        var vlg = contentRT.gameObject.AddComponent<VerticalLayoutGroup>();
        vlg.padding                = new RectOffset(16, 16, 12, 12);
        vlg.spacing                = DomeCardSpacing;
        // Cards are stretched to the padded width, while each card keeps its own height.
        vlg.childControlWidth      = true;
        vlg.childControlHeight     = false;
        vlg.childForceExpandWidth  = true;
        vlg.childForceExpandHeight = false;

        // Vertical-only scrolling over the content list.
        var scroll = viewport.gameObject.AddComponent<ScrollRect>();
        scroll.content            = contentRT;
        scroll.horizontal         = false;
        scroll.vertical           = true;
        // The mouse-wheel step reuses the ToastMargin value.
        scroll.scrollSensitivity  = ToastMargin;
        // Elastic movement lets the list overscroll and spring back, with 0.12 setting how quickly
        // it returns.
        scroll.movementType       = ScrollRect.MovementType.Elastic;
        scroll.elasticity         = 0.12f;
        scroll.viewport           = viewport;

        // Cards for the dome are expected to be parented under this content transform.
        _domeList = contentRT;

        // Built inactive at the hidden position, so it must be activated before it can be seen.
        _domeRT.gameObject.SetActive(false);
    }

    #endregion
}
