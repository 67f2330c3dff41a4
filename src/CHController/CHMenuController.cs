/*
 * Drives the main menu scene. At Awake it configures in-app purchasing, matches the sound buttons
 * to the stored setting, and creates the background music object only once, keeping it across
 * scene loads and handing it to the ad controller so ads can pause it. The button handlers open
 * the levels menu, load the GamePlay scene (optionally at a chosen level stored in preferences),
 * start the no-ads purchase or a restore, toggle sound, and show or fade out the social panel.
 * Start requests a banner.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;

namespace CHController
{
  using CHModel;

  public class CHMenuController : MonoBehaviour
  {    
    private Animator animator;
    private bool loadingGame;
    private AudioSource BackgroundMusic;
    
    #region Unity Inspector
    public GameObject SocialInformationPanel;
    public GameObject ButtonPlay;
    public GameObject ButtonSoundOff;
    public GameObject ButtonSoundOn;
    public Button ButtonNoAds;
    
    public GameObject BackgroundMusicPrefab;
    #endregion
    
    #region Unity
    
    void Awake()
    {      
      this.animator = GetComponent<Animator>();
      
      this.loadingGame = false;
      
      CHPurchaseController purchaseController = CHPurchaseController.Instance;
      purchaseController.Configure();
      // Handing the button over lets a completed no-ads purchase disable it; the reference is
      // replaced each time the menu scene wakes.
      purchaseController.ButtonNoAds = ButtonNoAds;
      
      bool soundState = CHPlayerPreferences.SoundEnabled;
      ButtonSoundOff.SetActive(!soundState);
      ButtonSoundOn.SetActive(soundState);
      
      // The ad controller lives across scenes, so a set BackgroundMusic means the music object
      // already exists; returning to the menu reuses it instead of creating a second one.
      if(!CHAdController.Instance.BackgroundMusic && BackgroundMusicPrefab)
      {
        GameObject musicObj = Instantiate(BackgroundMusicPrefab, Vector3.zero, Quaternion.identity);
        BackgroundMusic = musicObj.GetComponent<AudioSource>();
        if(BackgroundMusic)
        {
          CHAdController.Instance.BackgroundMusic = BackgroundMusic;
        }
        // Kept across scene loads so the same music continues into GamePlay.
        DontDestroyOnLoad(musicObj);
      }
      else
      {
        BackgroundMusic = CHAdController.Instance.BackgroundMusic;
      }

      // Stops music that is already playing when the stored setting is off.
      if(BackgroundMusic
        && BackgroundMusic.isPlaying
        && !soundState)
      {
        BackgroundMusic.Pause();
      }
      
      if(CHPlayerPreferences.AdsDisabled && ButtonNoAds)
      {
        ButtonNoAds.interactable = false;
      }
      
      CHPlayerPreferences.ReadRemoteSettings();
    }

    void Start()
    {
      CHAdController adController = CHAdController.Instance;
      adController.RequestBanner();
    }
    #endregion
    
    public void DisplayLevelMenu()
    {
      if (!animator)
      {
        return;
      }
      animator.SetTrigger("Levels");
    }

    public void PlayGame()
    {
      SceneManager.LoadScene("GamePlay");
    }

    public void PlayLevel()
    {
      if (loadingGame)
      {
        return;
      }

      var selectedButton = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
      var text = selectedButton.GetComponentInChildren<Text>();
      if (!text)
      {
        return;
      }
      
      // The same label parsing as in the game controller; a non-numeric label makes
      // Convert.ToInt32 throw.
      int level = System.Convert.ToInt32(text.text);
      Debug.Log("Play level " + level);
      // The flag blocks a second tap while the scene loads, and the game scene reads CurrentLevel
      // in Awake to choose its starting index.
      loadingGame = true;
      CHPlayerPreferences.CurrentLevel = level;
      SceneManager.LoadScene("GamePlay");
    }
    
    public void DisableAds()
    {
      CHPurchaseController purchaseController = CHPurchaseController.Instance;
      purchaseController.BuyProductNoAds();
    }
    
    public void RestorePurchase()
    {
      CHPurchaseController purchaseController = CHPurchaseController.Instance;
      purchaseController.RestoreAllPurchases();
    }

    public void DisableSound()
    {
      // 1. Disable sound
      CHPlayerPreferences.SoundEnabled = false;
      
      // 2. Pause music
      if (BackgroundMusic.isPlaying)
      {
        BackgroundMusic.Pause();
      }
      
      // 3. Update icons
      ButtonSoundOff.SetActive(true);
      ButtonSoundOn.SetActive(false);
    }

    public void EnableSound()
    {
      // 1. Enable sound
      CHPlayerPreferences.SoundEnabled = true;

      // 2. Play music
      if (!BackgroundMusic.isPlaying)
      {
        BackgroundMusic.Play();
      }
      
      // 3. Update icon
      ButtonSoundOff.SetActive(false);
      ButtonSoundOn.SetActive(true);
    }

    public void DisplayAchievements()
    {
      if(SocialInformationPanel)
      {
        SocialInformationPanel.SetActive(true);
        Animator animator = SocialInformationPanel.GetComponent<Animator>();
        if (animator)
        {
          animator.SetTrigger("FadeIn");
        }
      }
    }

    public void HideSocialPanel()
    {
      StartCoroutine(FadeOutSocialPanel());
    }

    public void RateUs()
    {
      Application.OpenURL("market://details?id=in.selsavel.plasticpop&hl=en");
    }

    private IEnumerator FadeOutSocialPanel()
    {
      if(!SocialInformationPanel)
      {
        yield break;
      }

      var animator = SocialInformationPanel.GetComponent<Animator>();
      if(!animator)
      {
        SocialInformationPanel.SetActive(false);
        yield break;
      }
      animator.SetTrigger("FadeOut");
      // The panel stays active for 0.3 seconds so the fade-out can play before it is hidden.
      yield return new WaitForSeconds(0.3f);
      SocialInformationPanel.SetActive(false);
    }
  }
}
