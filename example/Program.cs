// The start: does Unity's part. Registers the scenes, loads the remote settings file named on the
// command line, opens MainMenu, then runs the player's commands from its input frame by frame.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using CHModel;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Reads commands one line at a time and drives the simulated player through Engine; nothing
    /// runs between commands, so time passes only when a command steps frames.
    /// </summary>
    public static class Program
    {
        private const string Help = "Commands: click NAME, drag NAME DX [SECONDS], wait SECONDS, close-ad, show, quit";

        public static void Main(string[] args)
        {
            // Registration must come before LoadScene, which throws ArgumentException for a name
            // that no builder was added under.
            Scenes.Register();
            // With no command-line argument, an empty line array is passed in place of a file's
            // lines.
            RemoteSettings.Load(args.Length > 0 ? File.ReadAllLines(args[0]) : new string[0]);
            SceneManager.LoadScene("MainMenu");
            // The scene is built at the end of the first frame and started in the second.
            Engine.Frame();
            Engine.Frame();
            Console.WriteLine(Help);
            string line;
            // Input ends at end of stream or at a line that is exactly quit after trimming; quit
            // followed by other words reaches Run and is reported as unknown.
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                // Splitting with RemoveEmptyEntries drops runs of spaces, so a blank line gives an
                // empty array, which Run passes over silently.
                Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
            }
            // Preferences are saved once, after the loop, whichever way it ended.
            PlayerPrefs.Save();
        }

        private static void Run(string[] words)
        {
            string command = words.Length > 0 ? words[0] : string.Empty;
            // The second word is looked up for every command, wait included, but only click and
            // drag use it; Find gives the first registered object of that name that is active in
            // the hierarchy.
            GameObject target = words.Length > 1 ? GameObject.Find(words[1]) : null;
            // A drag without a duration keeps 0.25 seconds: drag Pages 120 runs round(0.25 × 60) =
            // 15 frames of 8 units each.
            float dx, seconds = 0.25f;
            // This check comes first so that click or drag with an unknown name reports the name
            // instead of the unknown-command message; the bool test is false for null and for
            // destroyed objects.
            if ((command == "click" || command == "drag") && words.Length > 1 && !target)
            {
                Console.WriteLine("Nothing named " + words[1] + " is on screen.");
            }
            else if (command == "click" && words.Length == 2)
            {
                // Tap refuses a target without a Button, one whose Button is disabled or not
                // interactable, and one that is inactive in the hierarchy.
                if (!Engine.Tap(target))
                {
                    Console.WriteLine(words[1] + " takes no tap now.");
                }
                // A frame follows every click, even a refused one, so Start, Update and coroutines
                // set off by the listener get a turn.
                Engine.Frame();
            }
            else if (command == "drag" && words.Length >= 3 && Number(words[2], out dx)
                && (words.Length == 3 || Number(words[3], out seconds)))
            {
                // Drag steps its own frames, one per move, so no extra frame follows.
                Engine.Drag(target, dx, seconds);
            }
            else if (command == "wait" && words.Length == 2 && Number(words[1], out seconds))
            {
                // Frames run are round(seconds × 60), at least one: wait 0.5 runs 30 frames, wait
                // 0 runs one.
                Engine.Run(seconds);
            }
            else if (command == "close-ad")
            {
                if (!InterstitialAd.Close())
                {
                    Console.WriteLine("No ad is on screen.");
                }
                Engine.Frame();
            }
            else if (command == "show")
            {
                // Roots are listed in creation order; an inactive root prints nothing.
                Engine.Roots.ForEach(root => Show(root, 0));
                Console.WriteLine(BannerView.Shown == null ? "no banner" : BannerView.Shown.ToString());
                Console.WriteLine(InterstitialAd.Shown == null ? "no interstitial" : "interstitial on screen");
            }
            else if (command.Length > 0)
            {
                // Malformed commands land here too, such as click with three words or wait with a
                // non-number; a blank line has an empty command and gets no reply.
                Console.WriteLine("Unknown command '" + string.Join(" ", words) + "'. " + Help);
            }
        }

        private static bool Number(string text, out float value)
        {
            // InvariantCulture makes 0.5 parse the same under any locale; NumberStyles.Float
            // accepts a sign, a decimal point and an exponent.
            return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        /// <summary>
        /// One line an object active on screen, with what it shows, then its children indented.
        /// </summary>
        private static void Show(GameObject gameObject, int depth)
        {
            // Returning here also skips every child, since their lines come only from the
            // recursion below.
            if (!gameObject.activeInHierarchy)
            {
                return;
            }
            // The name is indented two spaces per level, so an object at depth 2 starts with four
            // spaces.
            List<string> facts = new List<string> { new string(' ', 2 * depth) + gameObject.name };
            Text text = gameObject.GetComponent<Text>();
            Image image = gameObject.GetComponent<Image>();
            Button button = gameObject.GetComponent<Button>();
            Toggle toggle = gameObject.GetComponent<Toggle>();
            CHLight light = gameObject.GetComponent<CHLight>();
            AudioSource audio = gameObject.GetComponent<AudioSource>();
            Animator animator = gameObject.GetComponent<Animator>();
            if (text)
            {
                facts.Add("\"" + text.text + "\"");
            }
            if (image && image.sprite)
            {
                facts.Add(image.sprite.name);
            }
            // A tint is printed only when it differs from white.
            if (image && !image.color.Equals(Color.white))
            {
                facts.Add(Hex(image.color));
            }
            // A Button that is not interactable prints locked whatever enabled is; one that is
            // interactable but disabled prints no input.
            if (button && (!button.interactable || !button.enabled))
            {
                facts.Add(button.interactable ? "no input" : "locked");
            }
            if (toggle && toggle.isOn)
            {
                facts.Add("on");
            }
            if (light)
            {
                facts.Add(light.IsGlowing ? "glowing" : "dark");
            }
            if (audio && audio.isPlaying)
            {
                facts.Add("playing");
            }
            if (animator && animator.Triggers.Count > 0)
            {
                facts.Add("triggers " + string.Join(",", animator.Triggers));
            }
            if (animator && animator.GetInteger("T5State") != 0)
            {
                facts.Add("T5State " + animator.GetInteger("T5State"));
            }
            Console.WriteLine(string.Join(" ", facts));
            // Children print in the order they were parented.
            for (int i = 0; i < gameObject.transform.childCount; ++i)
            {
                Show(gameObject.transform.GetChild(i).gameObject, depth + 1);
            }
        }

        private static string Hex(Color color)
        {
            // Each channel is scaled to 0–255, rounded and written as two upper-case hex digits,
            // and alpha is left out. For example, (1, 0.5, 0) gives 255, 127.5 rounded to even as
            // 128, and 0, so #FF8000.
            return "#" + ((int)Math.Round(color.r * 255)).ToString("X2") + ((int)Math.Round(color.g * 255)).ToString("X2")
                + ((int)Math.Round(color.b * 255)).ToString("X2");
        }
    }
}
