/*
 * A light is a clickable game piece with a shape and an enum colour, whose sprites are looked up
 * by a generated name. Awake caches the Animator, AudioSource and Button and wires clicks to a
 * sound. On first use it also loads every sprite under Resources/Chips into a static dictionary
 * keyed by sprite name. Start then assigns the plain and "_lit" sprites named by ToString. Play
 * goes through RequestToggle, which hands the light to the game controller's ToggleLights; Toggle
 * and Reset flip the glowing flag and fire the animator's Glow or Dim trigger. RequestToggle and
 * Toggle act only while the game state is InProgress.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using CHController;

namespace CHModel
{
    public class CHLight : MonoBehaviour
    {
        /// <summary>
        /// Records whether Glow was the last trigger sent, so Toggle and Reset know which trigger
        /// comes next.
        /// </summary>
        protected bool glowing;
        protected Animator animator;
        protected AudioSource audioSource;
        protected Button button;

        [SerializeField] protected Image image = null;

        [SerializeField] protected Image glowImage = null;

        [SerializeField] protected CHShape shape;

        [SerializeField] private CHColor color = CHColor.Template;

        public CHGameController GameController = null;

        public CHShape Shape
        {
            get
            {
                return shape;
            }
            set
            {
                shape = value;
            }
        }

        public virtual CHColor Colour
        {
            get
            {
                return color;
            }
            set
            {
                color = value;
            }
        }

        public bool IsGlowing
        {
            get
            {
                return glowing;
            }
        }

        void Awake()
        {
            glowing = false;
            image.color = Color.white;
            animator = GetComponent<Animator>();
            audioSource = GetComponent<AudioSource>();
            button = GetComponent<Button>();
            if (button)
            {
                button.onClick.AddListener(() => { DidClick(); });
            }
            if (sprites.Count == 0)
            {
                // Dictionary.Add throws on a repeated key, so sprite names under Chips must be
                // unique; the static dictionary is filled once for all lights.
                Sprite[] allSprites = Resources.LoadAll<Sprite>("Chips");
                foreach (Sprite sprite in allSprites)
                {
                    sprites.Add(sprite.name, sprite);
                }
            }
        }

        void Start()
        {
            if (image)
            {
                // Indexing throws if no sprite has this name, so every shape and colour pair in
                // use needs a sprite, plus a "_lit" one when a glow image is set.
                image.sprite = sprites[ToString()];
            }
            if (glowImage)
            {
                glowImage.sprite = sprites[ToString() + "_lit"];
            }
        }

        public override string ToString()
        {
            string output = String.Empty;
            // Template falls to the default and shares the blue sprites. Example: a Pink Star
            // gives "pink_star", and its glow sprite is "pink_star_lit".
            switch(Colour)
            {
                case CHColor.Green:
                    output += "green_";
                    break;
                case CHColor.Orange:
                    output += "orange_";
                    break;
                case CHColor.Pink:
                    output += "pink_";
                    break;
                case CHColor.Purple:
                    output += "purple_";
                    break;
                default:
                    output += "blue_";
                    break;
            }
            switch(Shape)
            {
                case CHShape.Square:
                    output += "square";
                    break;
                case CHShape.Star:
                    output += "star";
                    break;
                default:
                    output += "circle";
                    break;
            }
            return output;
        }

        private static Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

        public void Reset()
        {
            // Dim is sent only when lit, so resetting an unlit light leaves its animator alone.
            if (glowing && animator)
            {
                animator.SetTrigger("Dim");
            }
            glowing = false;
        }

        public void RequestToggle()
        {
            if (!GameController || CHGameController.GameState != CHGameState.InProgress)
                return;
            GameController.ToggleLights(this);
        }

        public void Toggle()
        {
            // Without an animator the flag is not flipped either, so glowing stays in step with
            // what is drawn.
            if (!animator || CHGameController.GameState != CHGameState.InProgress)
                return;
            string trigger = glowing ? "Dim" : "Glow";
            animator.SetTrigger(trigger);
            glowing = !glowing;
        }

        public void SetAlpha(float alpha)
        {
            if (image)
            {
                // Only alpha changes; the tint set elsewhere is kept.
                Color c = image.color;
                c.a = alpha;
                image.color = c;
            }
            if (glowImage)
            {
                Color c = glowImage.color;
                c.a = alpha;
                glowImage.color = c;
            }
        }

        public void SetInputEnabled(bool enabled)
        {
            if (button)
            {
                button.enabled = enabled;
            }
        }

        public virtual bool Matches(CHLight light)
        {
            // Two lights match when they share either shape or colour.
            return shape == light.Shape || color == light.Colour;
        }

        protected void DidClick()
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
