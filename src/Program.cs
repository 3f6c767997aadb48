using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: registers the scene "Demo", loads it, runs its frames and takes the player's input
/// as typed lines. After each line it prints one line of what the screen shows.
/// </summary>
public static class Program
{
    // Each line is followed by this many simulated seconds.
    const float StepTime = 0.5f;

    static void Main()
    {
        Run(Console.In, Console.Out);
    }

    public static void Run(TextReader input, TextWriter output)
    {
        Start();
        string line;
        while (!EngineLoop.quit && (line = input.ReadLine()) != null)
        {
            output.WriteLine(Step(line));
        }
        PlayerPrefs.Save();
    }

    public static void Start()
    {
        SceneManager.Register("Demo", Demo.Build);
        SceneManager.LoadSceneAsync("Demo");
        EngineLoop.Frame();
    }

    // Takes one typed line, runs the fixed run of frames and tells what the screen shows.
    public static string Step(string line)
    {
        string said = Command(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
        EngineLoop.Run(StepTime);
        return said + Show();
    }

    // Returns what the command itself has to say, or "".
    static string Command(string[] words)
    {
        if (words.Length == 0)
        {
            return "";
        }
        float a = 0, b = 0;
        bool numbers = words.Length > 1 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out a)
            && (words.Length < 3 || float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out b));
        switch (words[0])
        {
            case "escape":
                Input.PressKey(KeyCode.Escape);
                return "";
            case "wait":
                if (!numbers) return "usage: wait S | ";
                EngineLoop.Run(a);
                return "";
            case "drag":
                if (!numbers || words.Length < 3) return "usage: drag DX DY | ";
                // Pressed mid-screen, released DX, DY pixels away (y up).
                Vector3 from = new Vector3(Screen.width / 2, Screen.height / 2, 0);
                Input.PressMouse(true, from);
                EngineLoop.Frame();
                Input.PressMouse(false, from + new Vector3(a, b, 0));
                return "";
        }
        Button[] shown = UnityEngine.Object.FindObjectsOfType<Button>().Where(x => x.name == words[0]).ToArray();
        Button button = shown.FirstOrDefault(x => x.enabled);
        if (button == null)
        {
            return "'" + words[0] + "' is " + (shown.Length > 0 ? "not enabled" : "not on screen") + " | ";
        }
        button.Click();
        return "";
    }

    // The state, the panels up, the texts, the ball and its target, the music and the effects
    // played since the last line.
    public static string Show()
    {
        GameManager game = GameManager.GetInstance();
        ScoreManager score = ScoreManager.GetInstance();
        AudioController audio = AudioController.Instance;
        var parts = new List<string> { GameManager.m_state.ToString() };
        var panels = game.UIPanel.Where(p => p.Value.activeInHierarchy).Select(p => p.Key.ToString().ToLower()).ToList();
        if (UIManager.GetInstance().Logo.activeInHierarchy) panels.Insert(0, "logo");
        parts.Add("panels " + string.Join(",", panels));
        parts.Add("score " + score.scoreText[0].text + " best " + score.bestscoreText.text + " points " + score.pointText[0].text);
        if (game.continuePanel.activeInHierarchy) parts.Add("countdown " + game.CountDownText.text);
        if (game.gameIntroPanel.activeInHierarchy) parts.Add("notice " + UnityEngine.Object.FindObjectOfType<IntroAnimControl>().Imagetext.sprite);
        GameObject target = game.m_player.Target();
        parts.Add("ball " + (Vector2)game.m_player.transform.position + " hoop " + (target ? ((Vector2)target.transform.position).ToString() : "none"));
        AudioSource music = audio.introaudioSource.isPlaying ? audio.introaudioSource : audio.audioSource;
        parts.Add("music " + (music.isPlaying ? music.clip.name : "off"));
        parts.Add("fx " + (audio.soundaudioSource.played.Count > 0 ? string.Join(",", audio.soundaudioSource.played) : "none"));
        audio.soundaudioSource.played.Clear();
        return string.Join(" | ", parts);
    }
}
