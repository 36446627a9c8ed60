/*
 * Shows one line of speech at a time in the world above a unit with a TextMesh, queues further
 * lines, and logs each line with its markup removed. UpdateDialogue shows a line at once when
 * nothing is showing or interrupt is set, and in that case also empties the queue; otherwise it
 * queues the line. LateUpdate keeps the box over the speaker. After lineDuration it shows the next
 * queued line or hides the box. The named helpers below send fixed lines, and most refusal lines
 * go out as interrupts.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class DialogueManager : MonoBehaviour
{
    // Optional box object holding a TextMesh; one is created when none is wired.
    public GameObject dialogueBox;
    /// <summary>
    /// World-space offset from the speaker's position.
    /// </summary>
    public Vector3 dialogueOffset = new Vector3(0f, 2.5f, 0f);
    public float lineDuration = 2.5f;
    public Color marineTextColor = Color.white;
    public Color enemyTextColor = new Color(1f, 0.45f, 0.35f, 1f);

    TextMesh dialogueText;
    Transform speaker;
    float hideTime;
    bool showing;
    /// <summary>
    /// Kept in step with pendingIsMarine: every enqueue and dequeue touches both, so each colour
    /// flag stays paired with its line.
    /// </summary>
    Queue<KeyValuePair<Transform, string>> pendingLines = new Queue<KeyValuePair<Transform, string>>();
    Queue<bool> pendingIsMarine = new Queue<bool>();

    /// <summary>
    /// Shows a rich-text line over the speaker for lineDuration seconds and prints it to the log. interrupt replaces
    /// the line on screen at once (and drops the queued ones); otherwise the line waits for the lines before it.
    /// isMarine picks the text colour (marine or enemy).
    /// </summary>
    public void UpdateDialogue(Transform speakerTransform, string text, bool interrupt = false, bool isMarine = true)
    {
        // The lazy pattern removes each tag on its own, so "<color=cyan>Wing It</color>: ..." is
        // logged as "Wing It: ...".
        Debug.Log("[Dialogue] " + GetSpeakerName(speakerTransform) + ": " + Regex.Replace(text, "<.*?>", string.Empty));
        if (interrupt || !showing)
        {
            pendingLines.Clear();
            pendingIsMarine.Clear();
            ShowLine(speakerTransform, text, isMarine);
        }
        else
        {
            pendingLines.Enqueue(new KeyValuePair<Transform, string>(speakerTransform, text));
            pendingIsMarine.Enqueue(isMarine);
        }
    }

    /// <summary>
    /// Falls back from callsign to className to the object's name; a null speaker gives "?".
    /// </summary>
    string GetSpeakerName(Transform speakerTransform)
    {
        if (speakerTransform == null)
        {
            return "?";
        }
        UnitClass uc = speakerTransform.GetComponent<UnitClass>();
        if (uc != null && !string.IsNullOrEmpty(uc.callsign))
        {
            return uc.callsign;
        }
        return uc != null && !string.IsNullOrEmpty(uc.className) ? uc.className : speakerTransform.name;
    }

    void ShowLine(Transform speakerTransform, string text, bool isMarine)
    {
        if (dialogueBox == null)
        {
            dialogueBox = new GameObject("DialogueBox");
        }
        // Looked up on every show, including inactive children (true), so a wired box whose text
        // child is disabled is still found; otherwise a TextMesh is added to the box itself.
        dialogueText = dialogueBox.GetComponentInChildren<TextMesh>(true);
        if (dialogueText == null)
        {
            dialogueText = dialogueBox.AddComponent<TextMesh>();
        }
        dialogueBox.SetActive(true);
        dialogueText.text = text;
        dialogueText.color = isMarine ? marineTextColor : enemyTextColor;
        speaker = speakerTransform;
        // For example, Time.time 10 with a lineDuration of 2.5 hides or advances at 12.5.
        hideTime = Time.time + lineDuration;
        showing = true;
        FollowSpeaker();
    }

    void FollowSpeaker()
    {
        // Without a speaker the box stays where it was last placed.
        if (speaker != null)
        {
            dialogueBox.transform.position = speaker.position + dialogueOffset;
        }
    }

    /// <summary>
    /// Runs after every Update, so the box follows positions moved this frame; a queued line takes
    /// over in the same frame the previous one expires.
    /// </summary>
    void LateUpdate()
    {
        if (!showing)
        {
            return;
        }
        FollowSpeaker();
        if (Time.time < hideTime)
        {
            return;
        }
        if (pendingLines.Count > 0)
        {
            KeyValuePair<Transform, string> next = pendingLines.Dequeue();
            ShowLine(next.Key, next.Value, pendingIsMarine.Dequeue());
            return;
        }
        showing = false;
        dialogueText.text = string.Empty;
        dialogueBox.SetActive(false);
    }

    public void MarineCantUseSkillDialogue(Transform marine, string text)
    {
        UpdateDialogue(marine, text, true);
    }

    public void MarineCantGuardDialogue(Transform marine)
    {
        UpdateDialogue(marine, "Not enough Action to dig in!", true);
    }

    public void MarineCantMeleeDialogue(Transform marine)
    {
        UpdateDialogue(marine, "No Attacks left for a beatdown!", true);
    }

    /// <summary>
    /// Not an interrupt, so it waits behind any line already showing.
    /// </summary>
    public void MarineWingItDialogue(Transform marine)
    {
        UpdateDialogue(marine, "<color=cyan>Wing It</color>: Eh, I'll wing it! +1 Attack!");
    }

    public void MarineNotEnoughAmmoDialogue(Transform marine)
    {
        UpdateDialogue(marine, "Squad ammo's too low to fire!", true);
    }

    public void MarineCantAttackDialogue(Transform marine)
    {
        UpdateDialogue(marine, "No Attacks left!", true);
    }

    public void MarineTargetKillDialogue(Transform marine)
    {
        UpdateDialogue(marine, "Target down!");
    }

    public void MarineMovingDialogue(Transform marine)
    {
        UpdateDialogue(marine, "Moving!");
    }

    public void MarineGuardingDialogue(Transform marine)
    {
        UpdateDialogue(marine, "Holding this position!");
    }

    public void MarineNotEnoughShipAmmo(Transform marine)
    {
        UpdateDialogue(marine, "Not enough squad ammo to paint a strike!", true);
    }

    public void MarineNotEnoughShipStrafes(Transform marine)
    {
        UpdateDialogue(marine, "The ship's out of strike charges!", true);
    }

    /// <summary>
    /// The default case covers Engineer and any other class value; commanders get a prefix before
    /// their class line.
    /// </summary>
    public void MarineSelectionSoundOffDialogue(GameObject marine, Unit.MarineClass marineClass, bool isCommander)
    {
        string line;
        switch (marineClass)
        {
            case Unit.MarineClass.Leader:
                line = "Leader, on point.";
                break;
            case Unit.MarineClass.Scout:
                line = "Scout, eyes open.";
                break;
            case Unit.MarineClass.Grenadier:
                line = "Grenadier, ready to blow something up.";
                break;
            case Unit.MarineClass.Support:
                line = "Support, locked and loaded.";
                break;
            default:
                line = "Engineer, tools ready.";
                break;
        }
        UpdateDialogue(marine.transform, isCommander ? "Commander on deck. " + line : line, true);
    }
}
