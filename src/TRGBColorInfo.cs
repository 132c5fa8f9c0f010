/*
 * Plain record of three public integer fields, with no logic of its own.
 */
namespace TouchBasedUI
{
    /// <summary>
    /// RGB制御情報
    /// </summary>
    class TRGBColorInfo
    {
        public int nR;
        public int nG;
        public int nB;

        public TRGBColorInfo()
        {

        }
    }
}
