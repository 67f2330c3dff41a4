// Unity's part for the two scenes: builds MainMenu and GamePlay in code from the game's own
// classes, with the Inspector fields and button wiring that the scene files would hold.
using System;
using System.Reflection;
using CHController;
using CHModel;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace Example
{
    /// <summary>
    /// Both builders make every object under a root created inactive, set fields and listeners, and
    /// activate the root last, so each behaviour's Awake runs once with its references already in
    /// place.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// Each level's lights: shape, colour, and for a chip its colour index (0: a plain light).
        /// </summary>
        private static readonly (CHShape, CHColor, int)[][] Boards =
        {
            new[] { (CHShape.Circle, CHColor.Blue, 0), (CHShape.Square, CHColor.Blue, 0), (CHShape.Star, CHColor.Green, 0) },
            new[] { (CHShape.Circle, CHColor.Pink, 0), (CHShape.Square, CHColor.Purple, 0) },
            new[] { (CHShape.Star, CHColor.Orange, 0), (CHShape.Star, CHColor.Pink, 0), (CHShape.Circle, CHColor.Orange, 0) },
            new[] { (CHShape.Circle, CHColor.Template, 1), (CHShape.Square, CHColor.Template, 2), (CHShape.Star, CHColor.Orange, 0) },
            new[] { (CHShape.Star, CHColor.Template, 2), (CHShape.Square, CHColor.Template, 1) },
        };

        /// <summary>
        /// These are indexed like Boards, one entry per level; Board reads BackgroundColors[index],
        /// so this array must be at least as long as Boards.
        /// </summary>
        private static readonly string[] BackgroundColors = { "#1E2A44", "#2D1B3D", "#123B2E", "#3B2A12", "#3B1220" };

        /// <summary>
        /// With five boards this gives two pages, one of three level buttons and one of two.
        /// </summary>
        private const int ButtonsPerPage = 3;

        public static void Register()
        {
            // A name added twice keeps only the last builder, since AddScene writes into a
            // dictionary.
            Engine.AddScene("MainMenu", BuildMainMenu);
            Engine.AddScene("GamePlay", BuildGamePlay);
        }

        private static void BuildMainMenu()
        {
            // The root is made inactive so that behaviours added below are not woken until
            // root.SetActive(true) at the end.
            GameObject root = Add("MainMenu", null, false);
            CHMenuController menu = root.AddComponent<CHMenuController>();
            root.AddComponent<Animator>();
            // Set writes the field by reflection, which works whether or not CHCanvas declares it
            // public.
            Set(root.AddComponent<CHCanvas>(), "trigger", "Menu");
            AudioSource click = ClickSound(root);
            menu.ButtonPlay = MenuButton(root, "Play", click, menu.PlayGame);
            MenuButton(root, "Levels", click, menu.DisplayLevelMenu);
            menu.ButtonSoundOn = MenuButton(root, "SoundOn", click, menu.DisableSound);
            menu.ButtonSoundOff = MenuButton(root, "SoundOff", click, menu.EnableSound);
            // MenuButton returns the GameObject, so the Button component is fetched for this
            // field.
            menu.ButtonNoAds = MenuButton(root, "NoAds", click, menu.DisableAds).GetComponent<Button>();
            MenuButton(root, "Restore", click, menu.RestorePurchase);
            MenuButton(root, "Social", click, menu.DisplayAchievements);
            MenuButton(root, "RateUs", click, menu.RateUs);
            // The panel starts inactive, so its Animator and close button stay asleep until it is
            // shown.
            menu.SocialInformationPanel = Add("SocialPanel", root, false);
            menu.SocialInformationPanel.AddComponent<Animator>();
            MenuButton(menu.SocialInformationPanel, "CloseSocial", click, menu.HideSocialPanel);
            // An asset is not registered with Engine, is never active in the hierarchy and is not
            // dropped by a scene load, so the music object lives outside the scene.
            menu.BackgroundMusicPrefab = Engine.CreateAsset("Music");
            menu.BackgroundMusicPrefab.AddComponent<AudioSource>();

            GameObject screen = Add("LevelScreen", root);
            ((RectTransform)screen.transform).sizeDelta = new Vector2(600f, 800f);
            ScrollRect scroll = screen.AddComponent<ScrollRect>();
            HorizontalScrollSnap snap = screen.AddComponent<HorizontalScrollSnap>();
            GameObject pages = Add("Pages", screen);
            // Pages is the scroll content, so the page objects made below are what scrolls.
            scroll.content = (RectTransform)pages.transform;
            snap.Pagination = Add("Pagination", screen);
            // The page count is the ceiling of levels over ButtonsPerPage: pages 0 and 1 start at
            // levels 0 and 3, both below 5, while page 2 would start at 6 and is not made.
            for (int page = 0; page * ButtonsPerPage < Boards.Length; ++page)
            {
                GameObject pageObject = Add("Page" + (page + 1), pages);
                // Levels are numbered from 1: page 0 holds levels 1 to 3, and page 1 holds 4 to
                // Math.Min(5, 6) = 5.
                for (int level = page * ButtonsPerPage + 1; level <= Math.Min(Boards.Length, (page + 1) * ButtonsPerPage); ++level)
                {
                    LevelButton(pageObject, level, click, menu.PlayLevel);
                }
                // One Toggle dot is made per page under the pagination object, in page order.
                Add("Dot" + (page + 1), snap.Pagination).AddComponent<Toggle>();
            }
            // Next and Prev get a Button with no click listener here.
            snap.NextButton = Tappable(screen, "Next", null);
            snap.PrevButton = Tappable(screen, "Prev", null);
            // Activating the root wakes every behaviour under objects now active in the hierarchy;
            // the social panel and its children stay asleep.
            root.SetActive(true);
        }

        private static void BuildGamePlay()
        {
            GameObject root = Add("GamePlay", null, false);
            CHGameController game = root.AddComponent<CHGameController>();
            root.AddComponent<AudioSource>().playOnAwake = false;
            AudioSource click = ClickSound(root);
            // One Background image is shared by every board, and each level controller gets it as
            // its Background.
            Image background = Add("Background", root).AddComponent<Image>();
            // Levels[i] holds the board of level i + 1, built in Boards order.
            game.Levels = new CHLevelController[Boards.Length];
            for (int i = 0; i < Boards.Length; ++i)
            {
                game.Levels[i] = Board(root, i, background, game);
            }
            // The title object starts inactive, while its LevelName label is active under it.
            game.LevelName = Label(Add("Title", root, false), "LevelName", string.Empty);
            GameObject menu = Add("Menu", root);
            game.MenuAnimator = menu.AddComponent<Animator>();
            MenuButton(menu, "Reload", click, game.Reload);
            MenuButton(menu, "ShowLevels", click, game.DisplayLevels);
            MenuButton(menu, "Home", click, game.DisplayMainMenu);
            // Unlike the main menu, this level screen puts all the level buttons on one parent,
            // without pages.
            GameObject screen = Add("LevelScreen", menu);
            for (int level = 1; level <= Boards.Length; ++level)
            {
                LevelButton(screen, level, click, game.PlayLevel);
            }
            // Tutorials starts inactive, so its Animator is not woken with the root.
            game.TutorialAnimator = Add("Tutorials", root, false).AddComponent<Animator>();
            root.SetActive(true);
        }

        /// <summary>
        /// Lights and chips are numbered separately: board 4 (index 3) gives Chip1, Chip2 and
        /// Light1.
        /// </summary>
        private static CHLevelController Board(GameObject root, int index, Image background, CHGameController game)
        {
            // Boards start inactive and are not woken by root.SetActive(true); their behaviours
            // wake only when a board is activated.
            GameObject board = Add("Board" + (index + 1), root, false);
            CHLevelController level = board.AddComponent<CHLevelController>();
            board.AddComponent<Animator>();
            level.Background = background;
            // The parsed colour is written straight into the field; the bool result of the parse
            // is not used.
            ColorUtility.TryParseHtmlString(BackgroundColors[index], out level.BackgroundColor);
            int lights = 0, chips = 0;
            foreach ((CHShape shape, CHColor colour, int colorIndex) in Boards[index])
            {
                // Tappable adds no listener here; the toggle listener is added once the light
                // component exists.
                GameObject gameObject = Tappable(board, colorIndex > 0 ? "Chip" + ++chips : "Light" + ++lights, null);
                // The chip is stored as a CHLight, so CHChip derives from CHLight; a chip is any
                // entry with a colour index above zero.
                CHLight light = colorIndex > 0 ? gameObject.AddComponent<CHChip>() : gameObject.AddComponent<CHLight>();
                gameObject.GetComponent<Button>().onClick.AddListener(light.RequestToggle);
                gameObject.AddComponent<Animator>();
                gameObject.AddComponent<AudioSource>().playOnAwake = false;
                // Set looks through base classes too, so a field declared on CHLight is found when
                // the component is a CHChip.
                Set(light, "image", gameObject.GetComponent<Image>());
                Set(light, "glowImage", Add("Glow", gameObject).AddComponent<Image>());
                light.GameController = game;
                light.Shape = shape;
                light.Colour = colour;
                // Only chips take a colour index; the cast holds because this branch made a CHChip
                // above.
                if (colorIndex > 0)
                {
                    ((CHChip)light).ColorIndex = colorIndex;
                }
            }
            return level;
        }

        private static void LevelButton(GameObject parent, int level, AudioSource click, UnityAction onClick)
        {
            GameObject gameObject = Tappable(parent, "Level" + level, onClick);
            CHLevelButton button = gameObject.AddComponent<CHLevelButton>();
            // Colour indexes cycle 1, 2, 3: level 4 gives (3 % 3) + 1 = 1, and level 5 gives 2.
            button.colorIndex = (level - 1) % 3 + 1;
            button.audioSource = click;
            Set(button, "image", gameObject.GetComponent<Image>());
            Set(button, "button", gameObject.GetComponent<Button>());
            // The Number and Shadow labels both show the level number, and the Lock image below is
            // made inactive.
            Set(button, "Number", Label(gameObject, "Number", level.ToString()));
            Set(button, "Shadow", Label(gameObject, "Shadow", level.ToString()));
            Set(button, "Lock", Add("Lock", gameObject, false).AddComponent<Image>());
        }

        private static GameObject MenuButton(GameObject parent, string name, AudioSource click, UnityAction onClick)
        {
            GameObject gameObject = Tappable(parent, name, onClick);
            // Every menu button in a scene shares that scene's one click source.
            gameObject.AddComponent<CHButton>().audioSource = click;
            return gameObject;
        }

        /// <summary>
        /// Each tappable object gets an Image and a Button; a null onClick leaves the Button
        /// without a listener, for the caller to add one later.
        /// </summary>
        private static GameObject Tappable(GameObject parent, string name, UnityAction onClick)
        {
            GameObject gameObject = Add(name, parent);
            gameObject.AddComponent<Image>();
            Button button = gameObject.AddComponent<Button>();
            if (onClick != null)
            {
                button.onClick.AddListener(onClick);
            }
            return gameObject;
        }

        private static Text Label(GameObject parent, string name, string text)
        {
            Text label = Add(name, parent).AddComponent<Text>();
            label.text = text;
            return label;
        }

        private static AudioSource ClickSound(GameObject root)
        {
            AudioSource click = Add("ClickSound", root).AddComponent<AudioSource>();
            click.playOnAwake = false;
            return click;
        }

        /// <summary>
        /// A scene's objects are made under a root kept inactive until wired, so Awake sees the
        /// fields.
        /// </summary>
        private static GameObject Add(string name, GameObject parent, bool active = true)
        {
            // The constructor registers the object with Engine, so it is live in the scene at
            // once.
            GameObject gameObject = new GameObject(name);
            // On a new object, true is already the state and returns at once, while false only
            // clears the flag.
            gameObject.SetActive(active);
            // A null parent makes the object a root.
            gameObject.transform.parent = parent?.transform;
            return gameObject;
        }

        /// <summary>
        /// Sets a serialized field, private or not, as the Inspector does.
        /// </summary>
        private static void Set(object target, string field, object value)
        {
            // Each class in the chain is searched with DeclaredOnly, starting from the runtime
            // type, because reflection on a derived type does not return private fields of its
            // bases; the most derived match wins.
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public
                    | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (info != null)
                {
                    info.SetValue(target, value);
                    return;
                }
            }
            // A name that matches no field anywhere in the chain fails here, while the scene is
            // being built.
            throw new MissingFieldException(target.GetType().Name, field);
        }
    }
}
