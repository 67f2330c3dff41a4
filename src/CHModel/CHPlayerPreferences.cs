/*
 * Wraps PlayerPrefs keys for progress, sound, ads and tutorials as static properties, each
 * returning a default when its key is unset. It also holds the level-button colours and an ad
 * interval. These start from built-in values and can be replaced through Unity Remote Settings.
 * ReadRemoteSettings subscribes UpdateRemoteSettings to the Updated event once, and each update
 * refreshes the interval and every colour whose hex string parses. GameDidFinish keeps a count of
 * games since the last ad and holds it at zero while ads are disabled.
 */
using UnityEngine;

namespace CHModel
{
    public sealed class CHPlayerPreferences
    {
        /// <summary>
        /// These strings identify saved values, so renaming one makes existing saves read back as
        /// the default.
        /// </summary>
        private static string KeyCurrentLevel = "currentlevel";
        private static string KeyUnlockedLevels = "unlockedlevels";
        private static string KeySound = "sound";
        private static string KeyDisableAd = "disablead";
        private static string KeyGamesSinceLastAd = "gamessincelastad";
        private static string KeyDisplayTutorials = "displaytutorials";
        private static string KeyDisplayedTutorials = "displayedtutorials";

        public static int CurrentLevel
        {
            get
            {
                return PlayerPrefs.GetInt(KeyCurrentLevel, 1);
            }
            set
            {
                PlayerPrefs.SetInt(KeyCurrentLevel, value);
            }
        }

        public static int UnlockedLevels
        {
            get
            {
                return PlayerPrefs.GetInt(KeyUnlockedLevels, 1);
            }
            set
            {
                // The stored count only rises: with 4 stored, assigning 3 is ignored and assigning
                // 6 saves 6. The comparison goes through the getter, so an unset key compares
                // against 1.
                if (value > UnlockedLevels)
                {
                    PlayerPrefs.SetInt(KeyUnlockedLevels, value);
                }
            }
        }

        public static bool SoundEnabled
        {
            get
            {
                // Booleans are stored as 1 or 0, and any non-zero stored integer reads as true.
                // Sound defaults to on and AdsDisabled to false.
                return PlayerPrefs.GetInt(KeySound, 1) != 0;
            }
            set
            {
                PlayerPrefs.SetInt(KeySound, value ? 1 : 0);
            }
        }

        public static bool AdsDisabled
        {
            get
            {
                return PlayerPrefs.GetInt(KeyDisableAd, 0) != 0;
            }
            set
            {
                PlayerPrefs.SetInt(KeyDisableAd, value ? 1 : 0);
            }
        }

        /// <summary>
        /// Number of games between interstitial ads to use when Remote Settings supplies no value.
        /// </summary>
        const int RSDefaultInterstitialAdInterval = 5;

        public static int GamesPlayedSinceLastAd
        {
            get
            {
                return PlayerPrefs.GetInt(KeyGamesSinceLastAd, 0);
            }
            set
            {
                PlayerPrefs.SetInt(KeyGamesSinceLastAd, value);
            }
        }

        /// <summary>
        /// Hex colours without the leading #, which UpdateRemoteSettings prepends before parsing;
        /// these are also the fallbacks when a remote key is missing.
        /// </summary>
        const string RSDefaultLevelButtonFirstColor = "48A610";

        const string RSDefaultLevelButtonSecondColor = "FF7E00";

        const string RSDefaultLevelButtonThirdColor = "FF1919";

        const string RSDefaultLevelButtonDisabledColor = "878787";

        public static bool DisplayTutorials
        {
            get
            {
                return PlayerPrefs.GetInt(KeyDisplayTutorials, 1) != 0;
            }
            set
            {
                PlayerPrefs.SetInt(KeyDisplayTutorials, value ? 1 : 0);
            }
        }

        public static string DisplayedTutorials
        {
            get
            {
                return PlayerPrefs.GetString(KeyDisplayedTutorials, string.Empty);
            }
            set
            {
                PlayerPrefs.SetString(KeyDisplayedTutorials, value);
            }
        }

        /// <summary>
        /// Keeps the Remote Settings handler from being subscribed more than once.
        /// </summary>
        static bool registered = false;

        static int interstitialAdInterval = RSDefaultInterstitialAdInterval;

        /// <summary>
        /// Colours used until a Remote Settings update parses a replacement; level buttons read
        /// them in their Awake.
        /// </summary>
        static Color levelButtonFirstColor = new Color(0.28235295f, 0.6509804f, 0.0627451f);

        static Color levelButtonSecondColor = new Color(1f, 0.49411765f, 0f);

        static Color levelButtonThirdColor = new Color(1f, 0.09803922f, 0.09803922f);

        static Color levelButtonDisabledColor = new Color(0.5294118f, 0.5294118f, 0.5294118f);

        public static int InterstitialAdInterval
        {
            get
            {
                return interstitialAdInterval;
            }
        }

        public static Color LevelButtonPrimaryColor
        {
            get
            {
                return levelButtonFirstColor;
            }
        }

        public static Color LevelButtonSecondaryColor
        {
            get
            {
                return levelButtonSecondColor;
            }
        }

        public static Color LevelButtonThirdColor
        {
            get
            {
                return levelButtonThirdColor;
            }
        }

        public static Color LevelButtonDisabledColor
        {
            get
            {
                return levelButtonDisabledColor;
            }
        }

        public static void GameDidFinish()
        {
            if (AdsDisabled)
            {
                // While ads are disabled the counter stays pinned at zero, so turning ads on later
                // starts counting from the next game.
                GamesPlayedSinceLastAd = 0;
            }
            else
            {
                GamesPlayedSinceLastAd++;
            }
        }

        public static void ReadRemoteSettings()
        {
            if (registered) return;
            // This only subscribes; the values change when Remote Settings raises Updated, not
            // during this call.
            RemoteSettings.Updated += new RemoteSettings.UpdatedEventHandler(UpdateRemoteSettings);
            registered = true;
        }

        static void UpdateRemoteSettings()
        {
            // A missing key yields the constant default. A key that is present but holds an
            // invalid hex string leaves that colour at its previous value.
            interstitialAdInterval = RemoteSettings.GetInt("RSInterstitialAdInterval", RSDefaultInterstitialAdInterval);
            string rsButtonColor1 = RemoteSettings.GetString("RSLevelButtonFirstColor", RSDefaultLevelButtonFirstColor);
            string rsButtonColor2 = RemoteSettings.GetString("RSLevelButtonSecondColor", RSDefaultLevelButtonSecondColor);
            string rsButtonColor3 = RemoteSettings.GetString("RSLevelButtonThirdColor", RSDefaultLevelButtonThirdColor);
            string rsButtonColorDisabled = RemoteSettings.GetString("RSLevelButtonDisabledColor", RSDefaultLevelButtonDisabledColor);
            Color color;
            if (ColorUtility.TryParseHtmlString("#" + rsButtonColor1, out color))
            {
                levelButtonFirstColor = color;
            }
            if (ColorUtility.TryParseHtmlString("#" + rsButtonColor2, out color))
            {
                levelButtonSecondColor = color;
            }
            if (ColorUtility.TryParseHtmlString("#" + rsButtonColor3, out color))
            {
                levelButtonThirdColor = color;
            }
            if (ColorUtility.TryParseHtmlString("#" + rsButtonColorDisabled, out color))
            {
                levelButtonDisabledColor = color;
            }
        }
    }
}
