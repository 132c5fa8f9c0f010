/*
 * Plain record of five public float fields with a default constructor and no logic.
 */
namespace TouchBasedUI
{
    /// <summary>
    /// Uniform色空間
    /// </summary>
    class TUniformColorSpace
    {
        public float rCIEL;
        public float rCIEA;
        public float rCIEB;
        public float rChroma;
        public float rHue;

        public TUniformColorSpace()
        {
        }
    }
}
