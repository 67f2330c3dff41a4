/*
 * Keeps one lazily created ad manager, built on the Google Mobile Ads API, that holds at most one
 * banner and one interstitial at a time. The game and menu controllers request ads at scene start.
 * A banner is shown only when its load event fires. The interstitial is shown from
 * DisplayInterstitial only when the games-played counter is a multiple of the configured interval.
 * Closing it resets that counter, resumes the shared BackgroundMusic source and loads a
 * replacement, while a load failure just destroys the failed ad; every request is skipped once ads
 * are disabled in player preferences.
 */
using System;
using UnityEngine;

namespace CHController
{
  using CHModel;
  using GoogleMobileAds.Api;

  public class CHAdController
  {
    private static CHAdController instance;

    private InterstitialAd interstitial;
    private BannerView bannerView;

    private string interstitialUnitID;
    private string bannerUnitID;
    
    /// <summary>
    /// Set by the menu controller to the music source it keeps across scenes; it stays null until
    /// then, which is why PlayMusic and PauseMusic test it first.
    /// </summary>
    public AudioSource BackgroundMusic;
    
    private CHAdController() 
    {
      this.interstitial = null;
      this.bannerView = null;
      this.BackgroundMusic = null;

      // Google ad unit IDs
      this.interstitialUnitID = "ca-app-pub-0000000000000000/0000000000";
      this.bannerUnitID = "ca-app-pub-0000000000000000/0000000001";
    }

    public static CHAdController Instance
    {
      get 
      {
        if (instance == null)
        {
          instance = new CHAdController();
        }
        return instance;
      }
    }
    
    public void RequestBanner()
    {
      if(CHPlayerPreferences.AdsDisabled){
        return;
      }
      
      // The previous banner is destroyed before a new one is made, so calls from both the menu and
      // game scenes leave only one banner alive.
      if(bannerView != null)
      {
        bannerView.Destroy();
        bannerView = null;
      }
      
      AdSize adSize = AdSize.Banner;
      CHDevice iPhoneModel = CHDevice.iPhone;
      // On the device the check reports as iPhoneX, the banner uses a fixed position of x 0, y 730
      // instead of being anchored to the bottom edge.
      if(iPhoneModel == CHDevice.iPhoneX)
      {
        bannerView = new BannerView(bannerUnitID, adSize, 0, 730);
      }
      else
      {
        bannerView = new BannerView(bannerUnitID, adSize, AdPosition.Bottom);
      }
      
      // Register for ad events.
      bannerView.OnAdLoaded += BannerAdDidLoad;
      bannerView.OnAdFailedToLoad += BannerAdFailedToLoad;
      
      // Load banner ad.
      AdRequest request = new AdRequest.Builder().Build ();
      bannerView.LoadAd(request);
    }
    
    public void RequestInterstitial()
    {
      // A loaded or still loading interstitial is kept rather than replaced, so calling this at
      // every scene start does not begin a second load.
      if(interstitial != null || CHPlayerPreferences.AdsDisabled){
        return;
      }
      interstitial = new InterstitialAd(interstitialUnitID);

      // Called when the ad is closed.
      interstitial.OnAdClosed += AdDidClose;

      // Called when an ad request failed to load.
      interstitial.OnAdFailedToLoad += AdFailedToLoad;

      // Create an empty ad request.
      AdRequest request = new AdRequest.Builder().Build ();

      // Load the interstitial with the request.
      interstitial.LoadAd(request);
    }
    
    public void HideBanner()
    {
      if(bannerView != null)
      {
        bannerView.Hide();
        bannerView.Destroy();
        bannerView = null;
      }
    }
    
    public void DisplayInterstitial()
    {
      if(interstitial == null || CHPlayerPreferences.AdsDisabled){
        return;
      }
      
      int adInterval = CHPlayerPreferences.InterstitialAdInterval;
      // Example: with an interval of 3, counts of 3 and 6 show the ad, while 4 returns early and
      // keeps the loaded interstitial for a later game.
      if(CHPlayerPreferences.GamesPlayedSinceLastAd % adInterval != 0){
        return;
      }
      
      // Music is paused before the ad appears and resumed in AdDidClose.
      PauseMusic();
      interstitial.Show();
    }

    /* Interstitial view event handler */
    public void AdDidClose(object sender, EventArgs args)
    {
      // Counting restarts from this ad; the shown interstitial is then destroyed and a fresh one
      // requested so one is ready for the next display.
      CHPlayerPreferences.GamesPlayedSinceLastAd = 0;
      PlayMusic();
      if(interstitial != null) 
      {
        interstitial.Destroy();
        interstitial = null;
      }
      RequestInterstitial();
    }
    
    public void AdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
      // Clearing the field lets the next RequestInterstitial call, such as the one at the next
      // game scene start, try again; nothing retries from here.
      Debug.Log("AdFailedToLoad");
      if(interstitial != null) 
      {
        interstitial.Destroy();
        interstitial = null;
      }
    }
    
    /* Bannerview event handler */
    public void BannerAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
      if(bannerView != null)
      {
        bannerView.Destroy();
        bannerView = null;
      }
    }

    public void BannerAdDidLoad(object sender, EventArgs args)
    {
      // Shows the banner only if it was not destroyed between the request and the load, for
      // example by HideBanner after an ads purchase.
      if(bannerView != null)
      {
        bannerView.Show();
      }
    }
    
    private void PlayMusic()
    {
      // Music resumes only while sound is enabled, so a player who muted sound does not get music
      // back after an ad closes.
      if (BackgroundMusic && !BackgroundMusic.isPlaying
        && CHPlayerPreferences.SoundEnabled)
      {
        BackgroundMusic.Play();
      }
    }
    private void PauseMusic()
    {
      if (BackgroundMusic && BackgroundMusic.isPlaying)
      {
        BackgroundMusic.Pause();
      }
    }
  }
}
