/*
 * Turns the run scores from SaveManager into a sorted, zero-padded table of ten rows in two
 * parallel text columns (score and version). It runs only on its first call. It then clears the
 * scores file and passes the sorted arrays to SaveManager to write back.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class HighScoresBehavior : MonoBehaviour
{
    public SaveManager saveManager;
    public Text scoresText;
    public Text versionsText;

    /// <summary>
    /// Set after the first load, so later UpdateScores calls do nothing.
    /// </summary>
    private bool scoresloaded = false;

    public void UpdateScores()
    {
        if (!scoresloaded && saveManager != null)
        {
            string[] lines = saveManager.GetRunScores();
            // Arrays match lines.Length, but the last line is never parsed, so its slot stays null
            // until the short-list branch fills it.
            string[] scores = new string[lines.Length];
            string[] versions = new string[lines.Length];

            scoresText.text = "Score" + Environment.NewLine;
            versionsText.text = "Version" + Environment.NewLine;

            int space;
            int scoreNumber;

            for (int i = 0; i < (lines.Length - 1); i++)
            {
                // Each parsed line must contain a space, since Substring with an index of -1
                // throws.
                space = lines[i].IndexOf(' ');
                // An unparseable score becomes 0 and shows as "00000".
                int.TryParse(lines[i].Substring(0, space), out scoreNumber);
                if (scoreNumber >= 0)
                {
					// Padding keeps the column aligned: 42 becomes "00042" and -7 becomes "-0007".
					scores[i] = scoreNumber.ToString("D5");
                }
                else
                {
                    scores[i] = scoreNumber.ToString("D4");
                }
                
                versions[i] = lines[i].Substring(space + 1, (lines[i].Length - space) - 1);
            }

            string tempScore;
            int numberOne;
            int numberTwo;

            // Bubble sort over indices 0 to Length-2, ascending by parsed value, swapping versions
            // in step so each pair stays together.
            for (int i = (scores.Length - 2); i > 0; i--)
            {
                for (int j = 0; j < i; j++)
                {
                    int.TryParse(scores[j], out numberOne);
                    int.TryParse(scores[j + 1], out numberTwo);
                    if (numberOne > numberTwo)
                    {
                        tempScore = scores[j];
                        scores[j] = scores[j + 1];
                        scores[j + 1] = tempScore;

                        tempScore = versions[j];
                        versions[j] = versions[j + 1];
                        versions[j + 1] = tempScore;
                    }
                }
            }

            int scoresToDisplay = scores.Length;
            if (scores.Length > 10)
            {
                scoresToDisplay = 10;
            }

            /* ORDER BY DESC */
            if (scoresToDisplay >= 10)
            {
                // Prints the ten highest, from index Length-2 downward; with exactly 10 lines only
                // nine real scores exist, and the guard skips index -1.
                for (int i = scores.Length - 2; i > (scores.Length - scoresToDisplay - 2); i--)
                {
                    if (i >= 0 && i < scores.Length)
                    {
                        scoresText.text += scores[i] + Environment.NewLine;
                        versionsText.text += versions[i] + Environment.NewLine;
                    }
                }
            }
            else
            {
                // With fewer than 10 lines, a copy of the lowest score fills the empty last slot,
                // and that copy is in the arrays written back below.
                scores[scores.Length - 1] = scores[0];
                versions[scores.Length - 1] = versions[0];

                // Prints indices Length-2 down to 1; for 4 lines that is indices 2 and 1.
                for (int i = scores.Length - 2; i >= (scores.Length - scoresToDisplay + 1); i--)
                {
                    if (i >= 0 && i < scores.Length)
                    {
                        scoresText.text += scores[i] + Environment.NewLine;
                        versionsText.text += versions[i] + Environment.NewLine;
                    }
                }

                // Adds 11 - scoresToDisplay dash rows, then index 0, so the table always has 10
                // rows: for 4 lines, 2 scores, 7 dashes, then the lowest.
                for (int i = 11 - scoresToDisplay; i >= 0; i--)
                {
                    if (i == 0)
                    {
                        scoresText.text += scores[scores.Length - scoresToDisplay] + Environment.NewLine;
                        versionsText.text += versions[scores.Length - scoresToDisplay] + Environment.NewLine;
                    }
                    else
                    {
                        scoresText.text += "-----" + Environment.NewLine;
                        versionsText.text += "-----" + Environment.NewLine;
                    }
                }
            }

            saveManager.ClearRunScoresFile();
            saveManager.WriteRunScoresToFile(scores, versions, scoresToDisplay);
            scoresloaded = true;
        }
    }
}
