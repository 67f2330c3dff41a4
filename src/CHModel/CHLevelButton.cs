/*
 * Shows one level-select button that greys out and shows a padlock while its level is above the
 * player's unlocked count. Awake picks a tint from the preference colours by colorIndex, reads the
 * level number from the Number label's text, and locks the button if needed. While the static
 * RefreshButtons flag is set, every button re-checks its lock each frame. SetLock ignores calls
 * that do not change the state, so these repeated checks cost little. Clicks play the attached
 * sound only when sound is enabled.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace CHModel
{
    public class CHLevelButton : MonoBehaviour
    {
        [SerializeField] private Image image = null;

        [SerializeField] private Button button = null;

        [SerializeField] private Text Number = null;

        [SerializeField] private Text Shadow = null;

        [SerializeField] private Image Lock = null;

        public AudioSource audioSource = null;

        public int colorIndex = 1;

        private Color imageColor;

        private int levelNumber = 1;

        private bool locked = false;

        public static bool RefreshButtons = false;

        void Awake()
        {
            levelNumber = 1;
            locked = false;
            if (button)
            {
                button.onClick.AddListener(() => { DidClick(); });
            }
            // Index 2 or 3 chooses the secondary or third colour; any other value, including the
            // default 1, uses the primary. The colour is captured once here, so later preference
            // changes do not reach a button that is already awake.
            switch (colorIndex)
            {
                case 2:
                    imageColor = CHPlayerPreferences.LevelButtonSecondaryColor;
                    break;
                case 3:
                    imageColor = CHPlayerPreferences.LevelButtonThirdColor;
                    break;
                default:
                    imageColor = CHPlayerPreferences.LevelButtonPrimaryColor;
                    break;
            }
            if (image)
            {
                image.color = imageColor;
            }
            if (Number)
            {
                // The label text must be a plain integer, or Convert.ToInt32 throws. Example:
                // label "7" with 5 unlocked levels locks the button.
                levelNumber = Convert.ToInt32(Number.text);
                if (levelNumber > CHPlayerPreferences.UnlockedLevels)
                {
                    SetLock(true);
                }
            }
        }

        void Update()
        {
            if (RefreshButtons)
            {
                SetLock(levelNumber > CHPlayerPreferences.UnlockedLevels);
            }
        }

        public void SetLock(bool value)
        {
            // locked starts false, so an unlock request on a fresh button does nothing and keeps
            // the tint set in Awake.
            if (locked == value)
            {
                return;
            }
            locked = value;
            if (button)
            {
                button.interactable = !value;
            }
            if (Number)
            {
                Number.gameObject.SetActive(!value);
            }
            if (Shadow)
            {
                Shadow.gameObject.SetActive(!value);
            }
            if (Lock)
            {
                Lock.gameObject.SetActive(value);
            }
            if (image)
            {
                // Unlocking restores the tint chosen in Awake rather than re-reading preferences.
                image.color = value ? CHPlayerPreferences.LevelButtonDisabledColor : imageColor;
            }
        }

        private void DidClick()
        {
            if (!audioSource || !CHPlayerPreferences.SoundEnabled)
            {
                return;
            }
            if (audioSource.gameObject.activeInHierarchy)
            {
                audioSource.Play();
            }
        }

    }
}
