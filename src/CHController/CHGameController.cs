/*
 * Runs the play scene through one endless coroutine that steps through the start, in-progress and
 * game-over states stored in the static GameState, with one level object from Levels active at a
 * time. The starting level comes from player preferences. When the active level reports IsOver,
 * the next level is shown, wrapping to the first, and each finish also shuffles chip colors,
 * updates the unlocked level count and lets the ad controller decide on an interstitial. Taps
 * reach the active level only while the state is InProgress, and tutorial overlays for some levels
 * are driven through TutorialAnimator triggers plus a record of tutorials already shown.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace CHController
{
  using CHModel;

  public class CHGameController : MonoBehaviour
  {
    /// <summary>
    /// Zero-based index into Levels, while preferences and the on-screen label use level numbers
    /// starting at 1.
    /// </summary>
    private int currentLevel;
    private bool loadingGame;
    private AudioSource audioSource;

    #region Unity Inspector
    public Animator MenuAnimator;
    public Animator TutorialAnimator;
    public Text LevelName;
    public CHLevelController[] Levels;
    #endregion

    /// <summary>
    /// Static so level controllers can read it without a reference; ToggleLights, Reload and
    /// CHLevelController.ToggleLights all ignore input unless it is InProgress.
    /// </summary>
    public static CHGameState GameState { get; set; }

    #region Unity 

    void Awake()
    {
      this.loadingGame = false;
      // A stored level number of 1 becomes index 0.
      this.currentLevel = CHPlayerPreferences.CurrentLevel - 1;
      this.audioSource = GetComponent<AudioSource>();

      if(CHPlayerPreferences.DisplayTutorials 
        && TutorialAnimator)
      {
        this.TutorialAnimator.gameObject.SetActive(true);
      }
    }

    void Start()
    {
      // Start game - enqueue game update function
      GameState = CHGameState.GameStart;
      
      // Both ad loads start here so an interstitial can be ready by the time the first level
      // finishes.
      var controller = CHAdController.Instance;
      controller.RequestBanner();
      controller.RequestInterstitial();
      
      StartCoroutine(GameUpdate());
    }

    #endregion

    private IEnumerator GameUpdate()
    {
      while (true)
      {
        // Each pass handles the current state, and every pass ends at the trailing yield, so the
        // loop advances at most one state step per frame.
        switch (GameState)
        {
          case CHGameState.GameStart:
          {
            Levels[currentLevel].gameObject.SetActive(true);
            // Input stays off during the 0.3 second scale-up so taps made while the level animates
            // in are ignored.
            Levels[currentLevel].SetInputEnabled(false);
            Levels[currentLevel].ScaleUp();
            yield return new WaitForSeconds(0.3f);
            
            this.LevelName.transform.parent.gameObject.SetActive(true);
            this.LevelName.text = string.Empty + (currentLevel+1);
            Levels[currentLevel].SetInputEnabled(true);
            GameState = CHGameState.InProgress;
          }
          break;
          case CHGameState.InProgress:
          {
            // Polled once per frame until the level sets IsOver, which it does 0.3 seconds after
            // the tap that lights everything.
            if (!Levels[currentLevel].IsOver)
            {
              break;
            }
            if (audioSource 
              && CHPlayerPreferences.SoundEnabled)
            {
              audioSource.Play();
            }
            Levels[currentLevel].SetInputEnabled(false);
            yield return new WaitForSeconds(1.0f);
            GameState = CHGameState.GameOver;
          }
          break;
          case CHGameState.GameOver:
          {
            Levels[currentLevel].ScaleDown();
            HideTutorials();
            yield return new WaitForSeconds(0.3f);

            Levels[currentLevel].SetInputEnabled(true);
            Levels[currentLevel].Reset();
            Levels[currentLevel].gameObject.SetActive(false);
            // Example: with 10 levels, finishing index 9 wraps to index 0, shown as level 1.
            if (++currentLevel >= Levels.Length)
            {
              currentLevel = 0;
            }
            
            // Shuffle colors
            CHChip.ShuffleColors();

            // Determine if it is time to display interstitial ad.
            CHPlayerPreferences.GameDidFinish();
            
            // Update unlocked levels
            CHPlayerPreferences.UnlockedLevels = currentLevel + 1;

            // Display interstitial
            CHAdController adController = CHAdController.Instance;
            // GameDidFinish runs just before this call, which tests GamesPlayedSinceLastAd against
            // the interval.
            adController.DisplayInterstitial();

            // Set new level text.
            this.LevelName.text = string.Empty + (currentLevel + 1);
            Levels[currentLevel].gameObject.SetActive(true);
            Levels[currentLevel].SetInputEnabled(false);
            Levels[currentLevel].UpdateColors();
            Levels[currentLevel].ScaleUp();

            // The tutorial runs as its own coroutine so its 0.6 second delay does not hold up the
            // switch back to InProgress.
            StartCoroutine(DisplayTutorials());

            yield return new WaitForSeconds(0.3f);
            Levels[currentLevel].SetInputEnabled(true);
            GameState = CHGameState.InProgress;
          }
          break;
        }
        yield return null;
      }
    }

    public void ToggleLights(CHLight light)
    {
      if (GameState != CHGameState.InProgress)
      {
        return;
      }

      Levels[currentLevel].ToggleLights(light);

      // Index 4 is level 5, whose tutorial advances step by step; each tap on a chip with either
      // of the two listed color and shape pairs moves it on by one step.
      if (currentLevel == 4
        && CHPlayerPreferences.DisplayTutorials)
      {
        CHChip chip = light as CHChip;
        if (chip 
          && (chip.ColorIndex == 2 
          && chip.Shape == CHShape.Star))
        {
          DisplayIncrementalTutorials();
        }
        else if (chip 
          && (chip.ColorIndex == 1
          && chip.Shape == CHShape.Square))
        {
          DisplayIncrementalTutorials();
        }
      }
    }
    
    public void DisplayLevels()
    {
      if (MenuAnimator)
      {
        StartCoroutine(DisplayLevelScreen());
      }
      HideTutorials();
    }

    public void DisplayMainMenu()
    {
      SceneManager.LoadScene("MainMenu");
    }

    public void Reload()
    {
      if (GameState != CHGameState.InProgress)
      {
        return;
      }
      Levels[currentLevel].Reset();
    }

    public void PlayLevel()
    {
      if (loadingGame)
      {
        return;
      }

      var selectedButton = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
      // The level number is parsed from the label text under the selected button; text that is not
      // a number makes Convert.ToInt32 throw.
      var text = selectedButton.GetComponentInChildren<Text>();
      if (!text)
      {
        return;
      }

      int level = System.Convert.ToInt32(text.text);
      loadingGame = true;
      CHPlayerPreferences.CurrentLevel = level;
      // Preferences get the 1-based number, while LoadLevel takes the zero-based index.
      LoadLevel(level - 1);
    }
    
    private void LoadLevel(int level)
    {
      // An out-of-range index returns without changing the current level.
      if (level < 0
        || level >= Levels.Length)
      {
        return;
      }
      // The old level is reset and hidden first so its glowing lights do not carry over when it is
      // shown again.
      Levels[currentLevel].Reset();
      Levels[currentLevel].gameObject.SetActive(false);
      currentLevel = level;

      // Shuffle colors
      CHChip.ShuffleColors();

      this.LevelName.transform.parent.gameObject.SetActive(true);
      this.LevelName.text = string.Empty + (currentLevel + 1);
      Levels[currentLevel].gameObject.SetActive(true);
      Levels[currentLevel].UpdateColors();
      Levels[currentLevel].ScaleUp();
      GameState = CHGameState.InProgress;

      loadingGame = false;
      if (MenuAnimator)
      {
        MenuAnimator.SetTrigger("Game");
      }
      // The state goes straight to InProgress, so the running GameUpdate coroutine starts polling
      // the new level on its next pass.
      StartCoroutine(DisplayTutorials());
    }

    #region Display Levels
    
    private IEnumerator DisplayLevelScreen() 
    {
      // The flag stays raised for one second while the levels menu animates in, then is cleared.
      CHLevelButton.RefreshButtons = true;
      if (MenuAnimator)
      {
        MenuAnimator.SetTrigger("Levels");
      }
      yield return new WaitForSeconds(1.0f);
      CHLevelButton.RefreshButtons = false;
    }
    #endregion

     #region Tutorials

    private IEnumerator DisplayTutorials()
    {
      int levelNumber = currentLevel + 1;
      // Wrapping the number in underscores makes the record check exact: the marker for level 1
      // matches only level 1 in DisplayedTutorials, not level 10 or 11.
      string strLevel = "_" + levelNumber + "_";
      // Only levels 1, 2, 4 and 5 have a tutorial; any other level shows none.
      string[] levels = {"_1_", "_2_", "_4_", "_5_"};
      
      if (CHPlayerPreferences.DisplayTutorials 
        && TutorialAnimator 
        && System.Array.Exists(levels, level => level.Equals(strLevel)))
      {
        string tutorials = CHPlayerPreferences.DisplayedTutorials;
        if (!tutorials.Contains(strLevel))
        {
          yield return new WaitForSeconds(0.6f);
          // Clearing a pending Hide keeps it from cancelling the new tutorial at once; level 2,
          // for example, fires T2Show.
          TutorialAnimator.ResetTrigger("Hide");
          TutorialAnimator.SetTrigger("T" + levelNumber + "Show");
        }
      }
    }

    private void DisplayIncrementalTutorials()
    {
      if (!CHPlayerPreferences.DisplayTutorials 
        || !TutorialAnimator 
        || currentLevel != 4)
      {
        return;
      }
      
      string tutorials = CHPlayerPreferences.DisplayedTutorials;
      string strLevel = "_" + (currentLevel + 1) + "_";      
      if (tutorials.Contains(strLevel))
      {
        return;
      }

      // Each call moves the level 5 tutorial one step forward; HideTutorials resets it to 0.
      int state = TutorialAnimator.GetInteger("T5State");
      TutorialAnimator.SetInteger("T5State", state + 1);
    }
    
    private void HideTutorials()
    {
      if (!CHPlayerPreferences.DisplayTutorials 
        || !TutorialAnimator)
      {
        return;
      }
      
      // Hide tutorial
      TutorialAnimator.SetTrigger("Hide");

      // Update played tutorials
      string tutorials = CHPlayerPreferences.DisplayedTutorials;
      // The marker is appended on every hide, even when already present, so duplicates can build
      // up; the Contains checks are unaffected.
      CHPlayerPreferences.DisplayedTutorials = tutorials + "_" + (currentLevel + 1) + "_";

      // Disable all tutorials
      if (currentLevel == 4)
      {
        CHPlayerPreferences.DisplayTutorials = false;
        TutorialAnimator.SetInteger("T5State", 0);
      }
    }
    #endregion
  }
}
