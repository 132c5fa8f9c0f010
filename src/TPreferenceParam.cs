namespace TouchBasedUI
{
    /// <summary>
    /// 记忆色パラメータ
    /// </summary>
    class TPreferenceParam
    {
        public int nSkinLevel;  //肌色度
        public int nGrassLevel; //芝生色度
        public int nSkyLevel;   //空色度
        /// <summary>
        /// Always allocated with 15 entries, so indexes 0 to 14 are valid.
        /// </summary>
        public float[] rDstHue = new float[PrefColorConstants.MAX_PREFERENCE_COLOR];  //記憶色目標色相

        public TPreferenceParam()
        {

        }
    }
}
