/*
 * Tests drive the MainMenu scene through taps, drags and frame runs. They check the menu music and
 * sound switch, choosing and resuming levels, turning level pages and the No Ads purchase. They
 * also cover restore, remote button colours and the social panel. Purchases go through the stub
 * store, which declines every payment, so a paid purchase is stood in for by calling
 * CHPurchaseController.Instance.ProcessPurchase directly. Console lines written by the game and by
 * the stubs are checked through Output.
 */
using System.Linq;
using CHController;
using CHModel;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class MenuTests : PlayerTest
    {
        [Fact]
        public void MenuOpensWithMusicOnceIconsAndBanner()
        {
            Open("MainMenu");
            Assert.True(Get<AudioSource>("Music(Clone)").isPlaying);
            Assert.True(Find("SoundOn"));
            Assert.Null(GameObject.Find("SoundOff"));
            Assert.NotNull(BannerView.Shown);
            Assert.True(Get<Button>("NoAds").interactable);

            Tap("Play");
            Tap("Home");
            Engine.Run(1f);
            // Going Play and then Home must not add a second music object: exactly one root named
            // Music(Clone) remains.
            Assert.Single(Engine.Roots, r => r.name == "Music(Clone)");
        }

        [Fact]
        public void SoundOffAndOnIsSavedAndFollowedByMusicIconsAndClicks()
        {
            Open("MainMenu");
            // Tapping SoundOn does four things: it saves sound as off, pauses the music and the
            // click sound, and swaps the icon. The later tap on Light3 in the game must then stay
            // silent.
            Tap("SoundOn");
            Assert.False(CHPlayerPreferences.SoundEnabled);
            Assert.False(Get<AudioSource>("Music(Clone)").isPlaying);
            Assert.False(Get<AudioSource>("ClickSound").isPlaying);
            Assert.Null(GameObject.Find("SoundOn"));
            Tap("Play");
            Engine.Run(1f);
            Tap("Light3");
            Assert.False(Get<AudioSource>("Light3").isPlaying);

            Tap("Home");
            // SoundOff reverses all of it: sound is saved as on, music and click play, and the
            // SoundOn icon is back.
            Tap("SoundOff");
            Assert.True(CHPlayerPreferences.SoundEnabled);
            Assert.True(Get<AudioSource>("Music(Clone)").isPlaying);
            Assert.True(Get<AudioSource>("ClickSound").isPlaying);
            Assert.True(Find("SoundOn"));
        }

        [Fact]
        public void LevelChosenInTheMenuStartsAndPlayResumesIt()
        {
            // Three unlocked levels are set before the menu opens, so its level buttons are built
            // from that count.
            CHPlayerPreferences.UnlockedLevels = 3;
            Open("MainMenu");
            Tap("Levels");
            Assert.Contains("Levels", Get<Animator>("MainMenu").Triggers);
            // Level4 lies beyond the three unlocked levels, so Engine.Tap gives false for it,
            // meaning the tap was not taken.
            Assert.False(Engine.Tap(Find("Level4")));

            Tap("Level3");
            Engine.Run(1f);
            Assert.True(Find("Board3"));
            Assert.Equal("3", Get<Text>("LevelName").text);

            Tap("Home");
            // The game saved level 3 as current, so after Home, Play must open level 3 rather than
            // level 1.
            Tap("Play");
            Engine.Run(1f);
            Assert.Equal("3", Get<Text>("LevelName").text);
        }

        [Fact]
        public void LevelPagesTurnByButtonsAndFastSwipesAndSettleAfterSlowDrags()
        {
            Open("MainMenu");
            GameObject screen = Find("LevelScreen");
            Assert.True(Get<Toggle>("Dot1").isOn);
            Tap("Next");
            Engine.Run(2f);
            Assert.True(Get<Toggle>("Dot2").isOn);
            // Next moves the pages one page to x = -600, checked to one decimal place, and Dot2
            // turns on.
            Assert.Equal(-600f, Find("Pages").transform.localPosition.x, 1);
            Tap("Prev");
            Engine.Run(2f);
            Assert.True(Get<Toggle>("Dot1").isOn);

            // Both drags move -200. Over 1 second the pages settle back to page 1 at x = 0. The
            // same distance over 0.2 seconds turns to page 2, Dot2 on and Dot1 off.
            Engine.Drag(screen, -200f, 1f);
            Engine.Run(2f);
            Assert.True(Get<Toggle>("Dot1").isOn);
            Assert.Equal(0f, Find("Pages").transform.localPosition.x, 1);
            Engine.Drag(screen, -200f, 0.2f);
            Engine.Run(2f);
            Assert.True(Get<Toggle>("Dot2").isOn);
            Assert.False(Get<Toggle>("Dot1").isOn);
        }

        [Fact]
        public void NoAdsIsUnpaidUntilThePurchaseIsProcessed()
        {
            Open("MainMenu");
            // The stub store declines the payment, so the game logs the failure, and ads and the
            // banner stay on.
            Tap("NoAds");
            Assert.Contains("Failed to purchase product iap.noads", this.Output.ToString());
            Assert.False(CHPlayerPreferences.AdsDisabled);
            Assert.NotNull(BannerView.Shown);

            // Calling ProcessPurchase directly stands for a paid purchase. It turns ads off,
            // disables NoAds and hides the banner, which stays hidden in the game scene too.
            CHPurchaseController.Instance.ProcessPurchase(new PurchaseEventArgs(new Product(new ProductDefinition("iap.noads"), true)));
            Assert.True(CHPlayerPreferences.AdsDisabled);
            Assert.False(Get<Button>("NoAds").interactable);
            Assert.Null(BannerView.Shown);
            Tap("Play");
            Engine.Run(1f);
            Assert.Null(BannerView.Shown);
        }

        [Fact]
        public void RestoreGoesThroughTheStoreOnApplePlatformsOnly()
        {
            Open("MainMenu");
            Tap("Restore");
            Assert.Contains("This platform does not support/require restoring purchases.", this.Output.ToString());
            Application.platform = RuntimePlatform.IPhonePlayer;
            Tap("Restore");
            // On IPhonePlayer the restore goes to the stub store, whose callback gives true. The
            // logged line therefore ends with True.
            Assert.Contains("Started restoring the products that are purchased(if any). True", this.Output.ToString());
        }

        [Fact]
        public void RemoteColoursReachLevelButtonsAndBadValuesKeepThePrevious()
        {
            CHPlayerPreferences.UnlockedLevels = 2;
            Open("MainMenu");
            Color second = CHPlayerPreferences.LevelButtonSecondaryColor;
            // With two levels unlocked, Level1 takes the first colour, Level2 the second and
            // Level3 the disabled colour. 00FF00 becomes green (0, 1, 0). The bad value orange
            // leaves Level2 with its earlier colour. 123 is read as shorthand: each digit doubled
            // gives 11, 22, 33, which is 17, 34 and 51 out of 255.
            RemoteSettings.Load(new[] { "RSLevelButtonFirstColor=00FF00", "RSLevelButtonSecondColor=orange", "RSLevelButtonDisabledColor=123" });
            Tap("Play");
            Engine.Run(1f);
            Assert.Equal(new Color(0f, 1f, 0f), Get<Image>("Level1").color);
            Assert.Equal(second, Get<Image>("Level2").color);
            Assert.Equal(new Color(17 / 255f, 34 / 255f, 51 / 255f), Get<Image>("Level3").color);
        }

        [Fact]
        public void SocialPanelFadesInAndOutAndRateUsOpensTheStorePage()
        {
            Open("MainMenu");
            Tap("Social");
            Assert.Contains("FadeIn", Get<Animator>("SocialPanel").Triggers);
            Tap("CloseSocial");
            Assert.Contains("FadeOut", Get<Animator>("SocialPanel").Triggers);
            // Half a second after FadeOut, the panel is gone from the scene.
            Engine.Run(0.5f);
            Assert.Null(GameObject.Find("SocialPanel"));
            Tap("RateUs");
            // RateUs opens the store page. Here that is only printed by the stub's OpenURL, so the
            // test looks for the market address in the output.
            Assert.Contains("Open URL market://details?id=", this.Output.ToString());
        }
    }
}
