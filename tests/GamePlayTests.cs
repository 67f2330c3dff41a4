/*
 * Tests play the GamePlay scene through simulated taps and frames and check the game's visible
 * state. They cover which lights glow, the level shown, unlocked levels, the tutorials, the
 * interstitial ad and the background colour. Each test opens a scene by name and acts through Tap,
 * Solve and Engine.Run. It then reads components found by object name. Preferences such as
 * CurrentLevel and UnlockedLevels are set or read directly on CHPlayerPreferences, so a test can
 * start on a chosen level and check what a win saved.
 */
using System.Linq;
using CHController;
using CHModel;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class GamePlayTests : PlayerTest
    {
        [Fact]
        public void TapsToggleMatchingLightsAndAWonLevelBringsTheNext()
        {
            Open("GamePlay");
            Assert.Equal("1", Get<Text>("LevelName").text);
            Assert.Equal("blue_circle", Get<Image>("Light1").sprite.name);
            // Index 1 is needed because Unity's GetComponentsInChildren lists the object's own
            // Image first, so the lit sprite sits on the first child Image.
            Assert.Equal("blue_circle_lit", Find("Light1").GetComponentsInChildren<Image>()[1].sprite.name);

            // After Light3 alone, only Light3 glows; the following tap on Light1 must also light
            // Light2, and that solves the first board.
            Tap("Light3");
            Assert.Equal(new[] { false, false, true }, new[] { "Light1", "Light2", "Light3" }.Select(l => Get<CHLight>(l).IsGlowing));
            Tap("Light1");
            Assert.True(Get<CHLight>("Light2").IsGlowing);
            // Within 2.5 simulated seconds, the win must have done four things: played the music,
            // set ScaleDown on the first board, built Board2 named level 2 and saved two unlocked
            // levels.
            Engine.Run(2.5f);

            Assert.True(Get<AudioSource>("GamePlay").isPlaying);
            Assert.Contains("ScaleDown", Get<CHGameController>("GamePlay").Levels[0].GetComponent<Animator>().Triggers);
            Assert.True(Find("Board2"));
            Assert.Equal("2", Get<Text>("LevelName").text);
            Assert.Equal(2, CHPlayerPreferences.UnlockedLevels);

            // Chip colours are 1-based over the twelve colour palette.
            CHPlayerPreferences.CurrentLevel = 4;
            Open("GamePlay");
            // Index 12, the top of the 1-based range, must give Chip2 a colour unlike Chip1's.
            // Index 0, below the range, must give back Chip1's colour.
            Get<CHChip>("Chip2").ColorIndex = 12;
            Assert.NotEqual(Get<Image>("Chip1").color, Get<Image>("Chip2").color);
            Get<CHChip>("Chip2").ColorIndex = 0;
            Assert.Equal(Get<Image>("Chip1").color, Get<Image>("Chip2").color);
        }

        [Fact]
        public void ReloadDimsTheLevel()
        {
            Open("GamePlay");
            // A single tap lights Light3; Reload must then leave it dim again.
            Tap("Light3");
            Tap("Reload");
            Assert.False(Get<CHLight>("Light3").IsGlowing);
        }

        [Fact]
        public void LevelScreenInGameRefreshesAndLoadsTheChosenLevel()
        {
            Open("GamePlay");
            Solve("Light3", "Light1");
            // Winning unlocks level 2, but its button stays off until ShowLevels refreshes the
            // level screen.
            Assert.False(Get<Button>("Level2").interactable);

            Tap("ShowLevels");
            Assert.Contains("Levels", Get<Animator>("Menu").Triggers);
            Assert.True(Get<Button>("Level2").interactable);
            Assert.False(Get<Button>("Level3").interactable);
            // Choosing level 1 again must rebuild Board1, show its name and set the Menu's Game
            // trigger.
            Tap("Level1");
            Assert.True(Find("Board1"));
            Assert.Equal("1", Get<Text>("LevelName").text);
            Assert.Contains("Game", Get<Animator>("Menu").Triggers);
        }

        [Fact]
        public void HomeGoesBackToTheMenu()
        {
            Open("GamePlay");
            // Home must replace the GamePlay scene with MainMenu, so no object named GamePlay is
            // left.
            Tap("Home");
            Assert.True(Find("MainMenu"));
            Assert.Null(GameObject.Find("GamePlay"));
        }

        [Fact]
        public void TutorialsShowOnceAndEndAfterLevelFive()
        {
            Open("GamePlay");
            Animator tutorials = Get<Animator>("Tutorials");
            // The trace runs over five boards. Board 1 shows T2 and saves "_1_", and board 2 shows
            // no T3. Board 3 shows T4 and board 4 shows T5. Chip1 on board 5 sets T5State to 1,
            // and Chip2 ends it.
            Solve("Light3", "Light1");
            Assert.Contains("T2Show", tutorials.Triggers);
            Assert.Equal("_1_", CHPlayerPreferences.DisplayedTutorials);
            Solve("Light1", "Light2");
            Assert.DoesNotContain("T3Show", tutorials.Triggers);
            Solve("Light1");
            Assert.Contains("T4Show", tutorials.Triggers);
            Solve("Chip1", "Chip2", "Light1");
            Assert.Contains("T5Show", tutorials.Triggers);
            Tap("Chip1");
            Assert.Equal(1, tutorials.GetInteger("T5State"));
            Solve("Chip2");

            // After the fifth board the name reads 1 again, T5State is back to 0 and tutorials are
            // switched off. A fresh open therefore has no Tutorials object.
            Assert.Equal("1", Get<Text>("LevelName").text);
            Assert.Equal(0, tutorials.GetInteger("T5State"));
            Assert.False(CHPlayerPreferences.DisplayTutorials);
            Open("GamePlay");
            Assert.Null(GameObject.Find("Tutorials"));
        }

        [Fact]
        public void InterstitialShowsOnTheNthWinOverPausedMusic()
        {
            Open("MainMenu");
            // The interval of 2 is loaded before Play. The frame run that follows gives the game
            // its Updated event before any level is won.
            RemoteSettings.Load(new[] { "RSInterstitialAdInterval=2" });
            Tap("Play");
            Engine.Run(1f);
            AudioSource music = Get<AudioSource>("Music(Clone)");

            // With an interval of 2, the first win shows no ad. The second shows the interstitial
            // and pauses the music.
            Solve("Light3", "Light1");
            Assert.Null(InterstitialAd.Shown);
            Solve("Light1", "Light2");
            Assert.NotNull(InterstitialAd.Shown);
            Assert.False(music.isPlaying);

            // Closing the ad must reset the games-since-ad count to 0 and start the music again.
            Assert.True(InterstitialAd.Close());
            Assert.Equal(0, CHPlayerPreferences.GamesPlayedSinceLastAd);
            Assert.True(music.isPlaying);
        }

        [Fact]
        public void EachLevelFadesTheBackgroundToItsColour()
        {
            Open("GamePlay");
            Solve("Light3", "Light1");
            // One second after the first win, the background must have faded fully to Board2's own
            // colour.
            Engine.Run(1f);
            Assert.Equal(Get<CHLevelController>("Board2").BackgroundColor, Get<Image>("Background").color);
        }
    }
}
