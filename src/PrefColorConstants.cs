/*
 * Numbers fifteen preferred-color slots as fixed indices, five each for SKIN, GRASS and SKY.
 */
namespace TouchBasedUI
{
    internal static class PrefColorConstants
    {
        public const int SKIN_RGT_MOST = 0;
        public const int SKIN_RGT = 1;
        public const int SKIN = 2;
        public const int SKIN_LFT = 3;
        public const int SKIN_LFT_MOST = 4;
                            
        public const int GRASS_RGT_MOST = 5;
        public const int GRASS_RGT = 6;
        public const int GRASS = 7;
        public const int GRASS_LFT = 8;
        public const int GRASS_LFT_MOST = 9;
                            
        public const int SKY_RGT_MOST = 10;
        public const int SKY_RGT = 11;
        public const int SKY = 12;
        public const int SKY_LFT = 13;
        public const int SKY_LFT_MOST = 14;

        /// <summary>
        /// Equals the slot count, so it can serve as an array length. Each group's center slot is
        /// its base plus 2; for example, SKY is 10 + 2.
        /// </summary>
        public const int MAX_PREFERENCE_COLOR = 15;
    }
}
