using UnityEngine;

namespace SpearSlug
{
    /// <summary>
    /// The per-player state that the hooks read and update: colours, the extra sprites' layout and
    /// the spear that is growing.
    /// </summary>
    public class PlayerEx
    {
        public readonly Player player;

        public Color bodyColor;
        public Color speckleColor;
        public Color tailColor;
        public bool tailinit;

        public int startSprite;
        public int endSprite;
        public int rows;
        public int lines;
        public int offset;
        public int numberOfSprites;

        public int spearRow;
        public int spearLine;
        public int spearType;
        public float spearProg;

        public PlayerEx(Player player)
        {
            this.player = player;
        }

        public bool IsSpearSlug => player.SlugCatClass?.value == Plugin.SpearSlugName;

        /// <summary>Picks the speckle that the next spear grows from, and its type.</summary>
        public void newSpearSlot()
        {
            spearRow = Random.Range(0, rows);
            spearLine = Random.Range(0, lines);
            spearType = Random.Range(0, 3);
        }

        /// <summary>Sets the growth, kept in 0..1. A reset to 0 makes the next spear a new type.</summary>
        public void setSpearProgress(float progress)
        {
            spearProg = Mathf.Clamp01(progress);
            if (spearProg == 0f)
            {
                spearType = Random.Range(0, 3);
            }
        }
    }
}
