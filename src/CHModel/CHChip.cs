/*
 * Chips are lights tinted from a shared, shuffled palette rather than by the CHColor enum. The
 * enum colour stays Template, and a 1-based ColorIndex chooses the tint. The first chip to wake
 * fills the static palette from the hex codes and shuffles it. All chips in a run therefore share
 * one index-to-colour mapping, which can differ between runs. Start and the ColorIndex setter both
 * repaint through UpdateColor, which gives the base, main and glow images the same colour.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine;

namespace CHModel
{
    public class CHChip : CHLight
    {
        [SerializeField] protected Image baseImage = null;

        [SerializeField] private int colorIndex = 1;

        public override CHColor Colour
        {
            get
            {
                return base.Colour;
            }
            set
            {
                // Whatever is assigned, Template is stored, so chips are told apart by index
                // instead.
                base.Colour = CHColor.Template;
            }
        }

        public int ColorIndex
        {
            get
            {
                return colorIndex;
            }
            set
            {
                colorIndex = value;
                UpdateColor();
            }
        }

        void Awake()
        {
            glowing = false;
            image.color = Color.white;
            base.Colour = CHColor.Template;
            animator = GetComponent<Animator>();
            audioSource = GetComponent<AudioSource>();
            button = GetComponent<Button>();
            if (button)
            {
                button.onClick.AddListener(() => { DidClick(); });
            }
            // Only the first chip to wake builds and shuffles the static palette; later chips
            // reuse its order.
            if (colors.Count == 0)
            {
                InitialiseColors();
                ShuffleColors();
            }
        }

        void Start()
        {
            UpdateColor();
        }

        public override string ToString()
        {
            // With a Template colour the base name is "blue_" plus the shape, so a Star chip with
            // index 3 gives "blue_star3".
            string output = base.ToString();
            output += colorIndex;
            return output;
        }

        public override bool Matches(CHLight light)
        {
            bool result = false;
            CHChip chip;
            if (chip = light as CHChip)
            {
                // Chip to chip, a shared shape or a shared palette index matches; against a plain
                // light only shape counts.
                result = shape == chip.Shape || colorIndex == chip.ColorIndex;
            }
            else
            {
                result = shape == light.Shape;
            }
            return result;
        }

        public static void ShuffleColors()
        {
            int n = colors.Count;
            // Fisher-Yates: each pass swaps the last unshuffled slot with a random slot at or
            // before it, in place.
            while (n > 1)
            {
                int k = CHUtilities.ThreadSafeRandom.Next(n);
                n--;
                Color tmp = colors[k];
                colors[k] = colors[n];
                colors[n] = tmp;
            }
        }

        static List<Color> colors = new List<Color>();

        void InitialiseColors()
        {
            string[] colorCodes =  { "0042ff", "ff00a2", "ff7e00", "54ff00", "6600ff", "ffea00", "ff1919", "00deff", "ffaae0", "00efb4", "d114fa", "f0efe4" };
            for (int i = 0; i < colorCodes.Length; i++)
            {
                Color color;
                // Codes that fail to parse are skipped, so the palette can be shorter than the
                // code list.
                if (ColorUtility.TryParseHtmlString("#" + colorCodes[i], out color))
                {
                    colors.Add(color);
                }
            }
        }

        public void UpdateColor()
        {
            int count = colors.Count;
            if (count <= 0)
                return;
            // ColorIndex is 1-based here: index 3 reads entry 2; values outside 1 to the palette
            // size use entry 0.
            int i = colorIndex > count || colorIndex < 1 ? 0 : colorIndex - 1;
            if (baseImage)
            {
                baseImage.color = colors[i];
            }
            if (image)
            {
                image.color = colors[i];
            }
            if (glowImage)
            {
                glowImage.color = colors[i];
            }
        }
    }
}
