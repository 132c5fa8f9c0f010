/*
 * Nine watermark placements stored as unsigned 16-bit values.
 */
namespace TouchBasedUI
{
    public enum WatermarkAlignment : ushort
    {
        /// <summary>
        /// Center is 0, the default value, and later members count up by one, so BottomRight is 8.
        /// </summary>
        WatermarkAlignmentCenter = 0,
        WatermarkAlignmentTopLeft,
        WatermarkAlignmentTop,
        WatermarkAlignmentTopRight,
        WatermarkAlignmentLeft,
        WatermarkAlignmentRight,
        WatermarkAlignmentBottomLeft,
        WatermarkAlignmentBottom,
        WatermarkAlignmentBottomRight,
    }
}
