/*
 * Plain record of three public float fields, with no logic of its own.
 */
namespace TouchBasedUI
{
    /// <summary>
    /// XYZ
    /// </summary>
    class TXYZColorSpace
    {
        public float rX;
        public float rY;
        public float rZ;

        public TXYZColorSpace()
        {

        }
    }
}
