/*
 * A plain holder of integer settings and an unsigned 16-bit table, with a copy constructor.
 */
using System;
using System.Linq;



namespace TouchBasedUI
{
    /// <summary>
    /// 3次元Look Up Table
    /// </summary>
    class TSCMS3DLUT
    {
        //Format Type
        public int nDataType;
        //Input-Channel
        public int nOutputs;
        //Quantization
        public int nSamples;
        //Domain Value
        public int nDomain;
        //Log2 of the domain
        public int nLog2Domain;
        public int a1;
        public int a2;
        public int a3;
        public int a4;
        /// <summary>
        /// should be Uint16 array
        /// </summary>
        public ushort[] pcLUT;
        public TSCMS3DLUT()
        {

        }
        /// <summary>
        /// Copies every field from another instance and rejects null. The table gets a new array
        /// via ToArray, so changing one copy's entries leaves the other alone, and a null table
        /// stays null.
        /// </summary>
        public TSCMS3DLUT(TSCMS3DLUT from)
        {
            if (from == null)
            {
                throw new ArgumentNullException("from");
            }

            nDataType = from.nDataType;
            nOutputs = from.nOutputs;
            nSamples = from.nSamples;
            nDomain = from.nDomain;
            nLog2Domain = from.nLog2Domain;
            a1 = from.a1;
            a2 = from.a2;
            a3 = from.a3;
            a4 = from.a4;

            pcLUT = (from.pcLUT==null) ? null : from.pcLUT.ToArray();
        }


    }
}
