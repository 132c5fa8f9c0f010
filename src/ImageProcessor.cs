/*
 * Adjusts 8-bit pixel buffers in place. AdjustColors runs 4-byte pixels through a 256-entry
 * brightness/contrast curve, then pushes each channel toward or away from gray and adds a
 * per-channel color offset. AdjustCMS first builds a 17x17x17 RGB lookup table whose grid colors
 * have their hue and chroma moved toward preferred skin, grass and sky tones. It then passes each
 * non-white 3-byte pixel through that table by tetrahedral interpolation, followed by the same
 * tone curve and saturation step. Building the table needs InitPreference to fill the target hues
 * before ApplyColorPreference converts each grid color through sRGB, XYZ and CIELAB and back. No
 * static field is written, so each call works only on its arguments and local arrays.
 */
using System;
using static TouchBasedUI.PrefColorConstants;

namespace TouchBasedUI
{
    /// <summary>
    /// Every member is static, and the fields are constants and readonly tables that the shown code
    /// only reads.
    /// </summary>
    internal static class ImageProcessor
    {
        /// <summary>
        /// MIN_HUE_DEGREE and MAX_HUE_DEGREE bound the hue circle. Hues are kept in [0, 360) by
        /// adding or subtracting 360, and a descriptor index of 360 wraps to 0.
        /// </summary>
        private const int MIN_HUE_DEGREE = 0;        // minimum Hue degree
        private const int MAX_HUE_DEGREE = 360;      // maximum Hue degree
        /// <summary>
        /// XYZ2LAB stores this hue when a* and b* are both exactly zero, and ApplyColorPreference
        /// leaves such colors unchanged.
        /// </summary>
        private const int ACHROMATIC_COLOR = -1;     // indicate a colorless color
        
        /// <summary>
        /// bitmap data에 대해 color의 brightness, contrast, salutaion, RGB 각각의 값들을 수정한다.
        /// </summary>
        /// <param name="bytes">Stream으로 받은 byte 파일</param>
        /// <param name="width">Image 폭</param>
        /// <param name="height">Image 높이</param>
        /// <param name="wBrightness">(기본 50) 높을수록 화이트 갯수가 많아짐</param>
        /// <param name="wContrast">(기본 50) 높을수록 그림자 효과 낮아짐</param>
        /// <param name="wSaturation">(기본 50) 낮을수록 그레이 색상 됨</param>
        /// <param name="wRed">(기본 45 ) 높을수록 레드 값 올라감</param>
        /// <param name="wGreen">(기본 45 ) 높을수록 초록 값 올라감</param>
        /// <param name="wBlue">(기본 45 ) 높을수록 파랑 값 올라감</param>
        /// <param name="isColor">색상의 존재 유무</param>
        public static void AdjustColors(byte[] bytes, int width, int height, ushort wBrightness, ushort wContrast, ushort wSaturation, ushort wRed, ushort wGreen, ushort wBlue, bool isColor)
        {
            // With brightness and contrast both at 50 this curve is the identity, so every byte
            // maps to itself.
            byte[] colorArray = CalculatePalette(wBrightness, wContrast);

            // The value is centered on zero: 50 leaves saturation alone, above 50 moves channels
            // away from gray, and below 50 pulls them toward it.
            int nSaturation = wSaturation - 50;
            int colorDelta = 50;

            int[] pnOffset = new int[3];
            // Each offset is 16*(2*own - other two)/50, indexed in buffer order blue, green, red.
            // With wRed 55 and the others 45, red gets 16*20/50 = 6 and blue and green each get
            // 16*(-10)/50 = -3 after integer truncation. Equal values give 0 for all three.
            pnOffset[0] = 16 * ((wBlue * 2) - wRed - wGreen) / colorDelta;//blue
            pnOffset[1] = 16 * ((wGreen * 2) - wRed - wBlue) / colorDelta;//green
            pnOffset[2] = 16 * ((wRed * 2) - wGreen - wBlue) / colorDelta;//red

            int nLinePointer = 0;
            // Rows are taken as packed with no padding. Each pixel is 4 bytes (blue, green, red,
            // then a fourth byte that is never read or written), so the buffer must hold at least
            // width*height*4 bytes.
            int nLinePitch = width * 4;
            for (int h = 0; h < height; h++) //y ( Vertical )
            {
                int nCurPointer = nLinePointer;
                for (int w = 0; w < width; w++)   //x ( Horizontal )
                {
                    byte red = bytes[nCurPointer + 2];
                    byte green = bytes[nCurPointer + 1];
                    byte blue = bytes[nCurPointer];

                    // Gray is taken from the pixel's original bytes, before the tone curve. The
                    // weights 77/150/29 sum to 256, so /256 yields 0..255, and the +128 rounds to
                    // nearest.
                    int gray = (red * 77 + green * 150 + blue * 29 + 128) / 256;  //계산법

                    for (int c = 0; c < 3; c++)
                    {
                        // The lookup reads the original byte, because channel c is written only
                        // after this line and later channels have not been written yet.
                        byte color = colorArray[bytes[nCurPointer + c]];

                        // With isColor false, only the tone curve is applied; saturation and the
                        // color offsets are both skipped.
                        if (isColor)
                        {
                            // The distance from gray is scaled by nSaturation, then /50, then /5,
                            // all in integer arithmetic, and the channel offset is added. Example:
                            // color 200, gray 100, wSaturation 100 (nSaturation 50) gives
                            // 100*50/50/5 = 20, so 220 before clamping.
                            int delta = color + (color - gray) * nSaturation / colorDelta / (colorDelta / 10) + pnOffset[c];
                            color = (byte)ConstainToRange(delta, 0, 255);
                        }

                        bytes[nCurPointer + c] = color;
                    }
                    nCurPointer += 4;//next pixel (4 bytes)
                }
                nLinePointer += nLinePitch;//to set a line pointer
            }
        }

        /// <summary>
        /// Brightness adds a shift of (wBrightness-50)*51/50 to every index, so 0..100 spans
        /// -51..51. Contrast below 50 then compresses values toward 127, and contrast of 50 or more
        /// stretches them about 128. Each entry is clamped to 0..255.
        /// </summary>
        private static byte[] CalculatePalette(ushort wBrightness, ushort wContrast)
        {
            byte[] arrColors = new byte[256];

            int colorDelta = 50;

            int nDiff = wContrast - colorDelta;
            // f1 and f2 feed only the stretching branch. At contrast 50 they are 0 and 12800,
            // which makes that branch return delta unchanged.
            int f1 = nDiff * 51;
            int f2 = 256 * colorDelta - f1;
            int bright = (wBrightness - colorDelta) * 51 / colorDelta;

            for (int i = 0; i < arrColors.Length; i++)
            {
                int delta = i + bright;

                // Worked cases with brightness 50: contrast 100 gives f1 2550 and f2 10250, so
                // i=128 stays 128, i=0 becomes 96-128 = -32 (clamped to 0), and i=255 becomes
                // 414-128 = 286 (clamped to 255). Contrast 0 gives nDiff -50, so i=0 becomes 25
                // and i=255 becomes 230.
                delta = nDiff < 0 ? ((delta - 127) * nDiff / (colorDelta / 10) / colorDelta + delta) : ((delta + 128) * colorDelta - f1) * 256 / f2 - 128;
                arrColors[i] = (byte)ConstainToRange(delta, 0, 255);
            }
            return arrColors;
        }

        /// <summary>
        /// MIN MAX 값
        /// </summary>
        private static int ConstainToRange(int value, int min, int max)
        {
            // The lower bound is checked first, so a value below min returns min without being
            // compared to max.
            if (value < min)
            {
                return min;
            }
            if (value > max)
            {
                return max;
            }

            return value;
        }

        /// <summary>
        /// 각 흰색 외 image 부분에 대해 CMS값을 수정한 color 값으로 수정한다.
        /// </summary>
        /// <param name="bytes">Stream으로 받은 byte 파일</param>
        /// <param name="nWidth">Image 폭</param>
        /// <param name="nHeight">Image 높이</param>
        /// <param name="wBrightness">bright 값</param>
        /// <param name="wContrast">contrast 값</param>       
        /// <param name="preferredColorSkin">피부색 preferred color</param>
        /// <param name="preferredColorGrass">잔디색 preferred color</param>
        /// <param name="preferredColorSky">하늘색 preferred color</param>
        public static void AdjustCMS(byte[] bytes, int nWidth, int nHeight, ushort wBrightness, ushort wContrast, ushort wSaturation, int preferredColorSkin = 0xDEAD, int preferredColorGrass = 0xDEAD, int preferredColorSky = 0xDEAD)
        {
            // The palette and nSaturation are computed up front, but the buffer is only touched
            // inside the branch below. If any preferred level is still at its default value, the
            // call leaves the pixels untouched.
            byte[] arrColors = CalculatePalette(wBrightness, wContrast);
            int nSaturation = wSaturation - 50;
            // A level of 0 is accepted and switches that color class off. InitPreference indexes
            // its tables with level + 3, so each supplied level must lie between -3 and 3.
            if (preferredColorSkin != 0xDEAD && preferredColorGrass != 0xDEAD && preferredColorSky != 0xDEAD)//pdf 파일에 대해 cms 좌표 살아있을 시
            {
                //preferred color(skin,grass,sky) 세팅
                TPreferenceParam pref = new TPreferenceParam();

                pref.nSkinLevel = preferredColorSkin;
                pref.nGrassLevel = preferredColorGrass;
                pref.nSkyLevel = preferredColorSky;

                // build base RGB LUT for CMS
                ushort[] pwCMS3DLUT;

                // Seventeen grid points per axis: nodes 0..15 sit at multiples of 16 and node 16
                // at 255 (see interval). That gives 17^3 = 4913 entries with 3 outputs each.
                int nStep = 17; // LUT DIM. 17 3차원 LUT  4913
                int nOutputs = 3;
                int cmsSize = nStep * nStep * nStep;

                pwCMS3DLUT = new ushort[cmsSize * nOutputs];

                // This fills pref.rDstHue, which ApplyColorPreference reads for every grid node,
                // so it has to run before the loop.
                InitPreference(pref);

                ushort[] interval = { 0, 16, 32, 48, 64, 80, 96, 112, 128, 144, 160, 176, 192, 208, 224, 240, 255 };
                int nR, nG, nB;
                nR = nG = nB = 0;
                int nIndex = 0;
                // The grid is walked with blue varying fastest, then green, then red. This matches
                // the layout ((r*17+g)*17+b)*3 that the strides 3, 51 and 867 of the 8-bit
                // template expect. The loop stops one entry short of cmsSize, and the white corner
                // is written after it.
                for (int n = 0; n < cmsSize - 1; n++)
                {
                    TRGBColorInfo tRGBColor = new TRGBColorInfo();
                    tRGBColor.nR = interval[nR];
                    tRGBColor.nG = interval[nG];
                    tRGBColor.nB = interval[nB];

                    // Any adjusted color is written back into tRGBColor's fields, which are stored
                    // next. Grid colors it does not move keep their grid value, so the table maps
                    // colors outside the enabled bands to themselves at the nodes.
                    ApplyColorPreference(tRGBColor, pref);

                    pwCMS3DLUT[nIndex] = (ushort)(tRGBColor.nR);
                    pwCMS3DLUT[nIndex + 1] = (ushort)(tRGBColor.nG);
                    pwCMS3DLUT[nIndex + 2] = (ushort)(tRGBColor.nB);
                    nIndex += nOutputs;

                    // Odometer increment: blue rolls over after 16 into green, and green rolls
                    // over into red.
                    if (++nB > 16)
                    {
                        nB = 0;
                        if (++nG > 16)
                        {
                            nG = 0;
                            ++nR;
                        }
                    }
                }
                // The (255,255,255) node is set to white directly, without preference processing.
                pwCMS3DLUT[nIndex] = 255;
                pwCMS3DLUT[nIndex + 1] = 255;
                pwCMS3DLUT[nIndex + 2] = 255;

                // The table takes its settings from the 8-bit template (17 samples, 4-bit cells,
                // strides 3/51/867), with this call's table attached as pcLUT.
                TSCMS3DLUT tSCMS3DLUT = new TSCMS3DLUT(tBASE_RGB_LUT8_INFO);
                tSCMS3DLUT.pcLUT = pwCMS3DLUT;

                int pPointerIndex = 0;

                byte[] arrayRGB = new byte[4];
                byte[] arrayPreferenceRGB = new byte[4];
                byte[] arrayOutputRGB = new byte[4];


                // arrayRGB caches the last input color and arrayPreferenceRGB its interpolated
                // result. Both start as white, and since white pixels are skipped below, the first
                // non-white pixel always differs from this seed and triggers an interpolation.
                arrayRGB[0] = 0xff;
                arrayRGB[1] = 0xff;
                arrayRGB[2] = 0xff;
                arrayRGB[3] = 0xff;

                arrayPreferenceRGB[0] = 0xff;
                arrayPreferenceRGB[1] = 0xff;
                arrayPreferenceRGB[2] = 0xff;
                arrayPreferenceRGB[3] = 0xff;

                // Input and output are the same array, so pixels are rewritten in place. Each
                // pixel's three bytes are read before any of them is written.
                byte[] pbInputBuffer = bytes;
                byte[] pbOutputBuffer = bytes;

                // Pixels here are 3 bytes with no padding, and the first byte is treated as red:
                // it drives the red axis of the table and takes the 77 weight in gray. The buffer
                // must therefore hold nWidth*nHeight*3 bytes, a different layout from
                // AdjustColors.
                for (int w = 0, pInPointer = pPointerIndex, pOutPointer = pPointerIndex; w < nWidth * nHeight; w++)
                {
                    // XOR with 0xff is zero only for 255, so pixels whose three bytes are all 255
                    // are left as they are.
                    if ((pbInputBuffer[pInPointer] ^ 0xff) != 0 || (pbInputBuffer[pInPointer + 1] ^ 0xff) != 0 || (pbInputBuffer[pInPointer + 2] ^ 0xff) != 0)
                    {
                        // Interpolation runs only when the color differs from the previous one;
                        // runs of the same color reuse arrayPreferenceRGB.
                        if ((arrayRGB[0] ^ pbInputBuffer[pInPointer]) != 0 || (arrayRGB[1] ^ pbInputBuffer[pInPointer + 1]) != 0 || (arrayRGB[2] ^ pbInputBuffer[pInPointer + 2]) != 0)
                        {
                            arrayRGB[0] = pbInputBuffer[pInPointer];
                            arrayRGB[1] = pbInputBuffer[pInPointer + 1];
                            arrayRGB[2] = pbInputBuffer[pInPointer + 2];
                            TedrachedralInterpolation(arrayRGB, arrayPreferenceRGB, tSCMS3DLUT);
                        }

                        // Gray comes from the input pixel, while the tone curve and saturation act
                        // on the table output. The /50/5 scaling matches AdjustColors, but no
                        // per-channel color offset is added here.
                        int gray = (arrayRGB[0] * 77 + arrayRGB[1] * 150 + arrayRGB[2] * 29 + 128) / 256;

                        byte color = arrColors[arrayPreferenceRGB[0]];
                        int delta = color + (color - gray) * nSaturation / 50 / 5;

                        color = (byte)(ConstainToRange(delta, 0, 255));
                        arrayOutputRGB[0] = color;

                        color = arrColors[arrayPreferenceRGB[1]];
                        delta = color + (color - gray) * nSaturation / 50 / 5;

                        color = (byte)(ConstainToRange(delta, 0, 255));
                        arrayOutputRGB[1] = color;

                        color = arrColors[arrayPreferenceRGB[2]];
                        delta = color + (color - gray) * nSaturation / 50 / 5;

                        color = (byte)(ConstainToRange(delta, 0, 255));
                        arrayOutputRGB[2] = color;

                        pbOutputBuffer[pOutPointer] = arrayOutputRGB[0];
                        pbOutputBuffer[pOutPointer + 1] = arrayOutputRGB[1];
                        pbOutputBuffer[pOutPointer + 2] = arrayOutputRGB[2];
                    }

                    // Advances by nOutputs, which is 3, the pixel size in this buffer.
                    pInPointer += nOutputs;
                    pOutPointer += nOutputs;
                }
            }
        }



        /// <summary>
        /// RGB값을 XYZ로 변환 후 uniform color space로 변환 후, 사용자가 지정한 값의 hue 범위 내에서 
        /// skin, grass, sky 수정
        /// </summary>
        /// <returns></returns> <param name="pRGBInfo">RGB 값들을 구조체로 줌</param>
        /// <param name="pPref">사용자가 지정한 hue 값</param>
        private static uint ApplyColorPreference(TRGBColorInfo pRGBInfo, TPreferenceParam pPref)
        {
            // Returns 1 after writing a moved color into pRGBInfo. Returns 0 and leaves pRGBInfo
            // alone when the color is achromatic, outside the gamut window for its hue, or ends up
            // with unchanged hue and chroma.
            uint RetVal = 0;
            TUniformColorSpace pLab = new TUniformColorSpace();
            TXYZColorSpace XYZ = new TXYZColorSpace();

            //RGB 값을 XYZ로 변환 후 uniform color space로 변환 계산
            RGB2XYZ(pRGBInfo, XYZ);
            XYZ2LAB(XYZ, pLab);

            //L 값이 100 MAX 이하이고 hue 값이 -1 아닌 색상인 경우
            if (pLab.rCIEL <= 100 && pLab.rHue != ACHROMATIC_COLOR)
            {
                // Hue lies in [0, 360), so truncation gives an index 0..359. The next index wraps
                // 360 to 0, so hues between 359 and 360 interpolate toward entry 0.
                int nHueCat = (int)pLab.rHue;
                int nHueCat2 = nHueCat + 1;

                //degree 계산법 + 마지막 degree이 360 넘어갈 경우 0 초기화
                if (nHueCat2 == MAX_HUE_DEGREE)
                    nHueCat2 = MIN_HUE_DEGREE;

                // Each table is interpolated linearly between neighboring integer hues. At hue
                // 40.25, each value is 0.75 of entry 40 plus 0.25 of entry 41.
                float nDec = pLab.rHue - nHueCat;
                float nDecCompare = 1 - nDec;

                float rChromaM = nDecCompare * rPCMDescriptor[nHueCat] + nDec * rPCMDescriptor[nHueCat2];
                float rMaxLC = nDecCompare * rMaxLDescriptor[nHueCat] + nDec * rMaxLDescriptor[nHueCat2];
                float rMinLC = nDecCompare * rMinLDescriptor[nHueCat] + nDec * rMinLDescriptor[nHueCat2];

                //색상의 채도의 기준치 1, degree에 따른 rChromaM, rMaxLC, rMinLC 중간값 사이에 들어가는 색상들만
                if (1 <= pLab.rChroma && pLab.rChroma <= rChromaM && rMinLC <= pLab.rCIEL && pLab.rCIEL <= rMaxLC)
                {
                    // nWhichColor selects the source hue segment [rSrcHue[n], rSrcHue[n+1]] used
                    // for the hue shift, and nBasisCat selects the chroma boost ramp. Both stay -1
                    // when no enabled band contains the hue.
                    int nWhichColor = -1;
                    int nBasisCat = -1;

                    //Skin 변경에 해당하는 색조 범위. 컬러 skin 위한 최소, 최대.. 
                    if (pPref.nSkinLevel != 0 && pLab.rHue >= rSrcHue[SKIN_RGT_MOST] && pLab.rHue <= rSrcHue[SKIN_LFT_MOST])
                    {
                        nWhichColor = SKIN_LFT; //default
                        if (pLab.rHue < rSrcHue[SKIN_RGT])
                        {
                            nWhichColor = SKIN_RGT_MOST;
                        }
                        else if (pLab.rHue < rSrcHue[SKIN])
                        {
                            nWhichColor = SKIN_RGT;
                        }
                        else if (pLab.rHue < rSrcHue[SKIN_LFT])
                        {
                            nWhichColor = SKIN;
                        }
                    }

                    //Grass 변경에 해당하는 색조 범위
                    if (pPref.nGrassLevel != 0 && pLab.rHue >= rSrcHue[GRASS_RGT_MOST] && pLab.rHue <= rSrcHue[GRASS_LFT_MOST])
                    {
                        nWhichColor = GRASS_LFT; //default
                        if (pLab.rHue < rSrcHue[GRASS_RGT])
                        {
                            nWhichColor = GRASS_RGT_MOST;
                        }
                        else if (pLab.rHue < rSrcHue[GRASS])
                        {
                            nWhichColor = GRASS_RGT;
                        }
                        else if (pLab.rHue < rSrcHue[GRASS_LFT])
                        {
                            nWhichColor = GRASS;
                        }
                        // Grass chroma is boosted only for positive levels. The two right segments
                        // use the ramp based at GRASS_RGT_MOST, and the two left ones the ramp
                        // based at GRASS.
                        if (pPref.nGrassLevel > 0)
                        {
                            switch (nWhichColor)
                            {
                                case GRASS_RGT_MOST:
                                case GRASS_RGT:
                                    nBasisCat = GRASS_RGT_MOST; break;
                                case GRASS:
                                case GRASS_LFT:
                                    nBasisCat = GRASS; break;
                            }
                        }
                    }

                    //sky 변경에 해당하는 색조 범위 
                    if (pPref.nSkyLevel != 0 && pLab.rHue >= rSrcHue[SKY_RGT_MOST] && pLab.rHue <= rSrcHue[SKY_LFT_MOST])
                    {
                        nWhichColor = SKY_LFT; //default
                        if (pLab.rHue < rSrcHue[SKY_RGT])
                        {
                            nWhichColor = SKY_RGT_MOST;
                        }
                        else if (pLab.rHue < rSrcHue[SKY])
                        {
                            nWhichColor = SKY_RGT;
                        }
                        else if (pLab.rHue < rSrcHue[SKY_LFT])
                        {
                            nWhichColor = SKY;
                        }
                        // Unlike grass, sky chroma is boosted for any nonzero level, negative
                        // levels included.
                        switch (nWhichColor)
                        {
                            case SKY_RGT_MOST:
                            case SKY_RGT:
                                nBasisCat = SKY_RGT_MOST; break;
                            case SKY:
                            case SKY_LFT:
                                nBasisCat = SKY; break;
                        }
                    }

                    float newHue, newChroma;
                    float rEnhancedC;
                    float rOldChroma;
                    newHue = pLab.rHue;
                    newChroma = pLab.rChroma;

                    //크로마 값 조절 부분
                    if (nBasisCat >= 0)
                    {
                        rOldChroma = pLab.rChroma;
                        float nShiftHue = pLab.rHue, coef1, coef2;
                        int nCoeff = 0;
                        // coef1 ramps linearly across two segments. For a _RGT_MOST basis it rises
                        // from 0 at rSrcHue[basis] to 1 at the entry two places on; for the GRASS
                        // and SKY bases it falls from 1 at rSrcHue[basis] to 0 there. nCoeff
                        // selects the pair in rEnhancementCoeff.
                        switch (nBasisCat)
                        {
                            case GRASS_RGT_MOST: nCoeff = 2; coef1 = (nShiftHue - rSrcHue[nBasisCat]) / (rSrcHue[nBasisCat + 2] - rSrcHue[nBasisCat]); break;
                            case GRASS: nCoeff = 2; coef1 = (rSrcHue[nBasisCat + 2] - nShiftHue) / (rSrcHue[nBasisCat + 2] - rSrcHue[nBasisCat]); break;
                            case SKY_RGT_MOST: coef1 = (nShiftHue - rSrcHue[nBasisCat]) / (rSrcHue[nBasisCat + 2] - rSrcHue[nBasisCat]); nCoeff = 4; break;
                            case SKY: nCoeff = 4; coef1 = (rSrcHue[nBasisCat + 2] - nShiftHue) / (rSrcHue[nBasisCat + 2] - rSrcHue[nBasisCat]); break;
                            default: coef1 = 0; break;
                        }

                        // rt is a*C^2 + b*C with the selected pair, so for grass and sky it is
                        // 1.3*C and diff is 0.3*C. coef2 is a tent that rises to 1 at half the
                        // maximum chroma and falls back to 0 at the maximum. Example: C 20,
                        // rChromaM 60, coef1 1 gives coef2 = 20/30, so newChroma = 20 + 6*0.667 =
                        // 24.
                        float rt = rEnhancementCoeff[nCoeff] * rOldChroma * rOldChroma + rEnhancementCoeff[nCoeff + 1] * rOldChroma;
                        float diff = rt - rOldChroma;
                        float halfC = rChromaM * 0.5f;
                        coef2 = rOldChroma / halfC;
                        if (rOldChroma > halfC)
                            coef2 = (rChromaM - rOldChroma) / halfC;

                        newChroma = rOldChroma + diff * coef1 * coef2;
                    }

                    //선택된 색 범위의 색조 수정하는 작업
                    if (nWhichColor >= 0 && newChroma <= rChromaM)
                    {
                        rEnhancedC = newChroma;
                        // modCoeff is 1 up to 70% of the maximum chroma and falls linearly to 0 at
                        // the maximum.
                        float deltaC = 0.7f * rChromaM;
                        float modCoeff = 1;
                        if (rEnhancedC > deltaC)
                        {
                            modCoeff = (rChromaM - rEnhancedC) / (rChromaM - deltaC);
                        }

                        //명도 상한, 하한 부근에서는 보정량을 줄임
                        float maxLMod = rMaxLC * 0.85f, minLMod = rMinLC * 1.15f;
                        // lightnessCoeff is 1 between 1.15 times the minimum and 0.85 times the
                        // maximum lightness, and falls linearly to 0 at either limit. Example:
                        // with a maximum of 90, the full shift applies up to L 76.5, and half
                        // applies at L 83.25.
                        float lightnessCoeff = 1;
                        if (pLab.rCIEL > maxLMod)
                        {
                            lightnessCoeff = (rMaxLC - pLab.rCIEL) / (rMaxLC - maxLMod);
                        }
                        else if (pLab.rCIEL < minLMod)
                        {
                            lightnessCoeff = (pLab.rCIEL - rMinLC) / (minLMod - rMinLC);
                        }

                        // The hue is mapped linearly from its source segment [rSrcHue[n],
                        // rSrcHue[n+1]] onto the target segment [rDstHue[n], rDstHue[n+1]].
                        // Example: a segment from 50 to 70 with targets 54 and 74 maps hue 60 to
                        // 64. With modCoeff 0.5 and lightnessCoeff 1, the color then moves by 2 to
                        // 62.
                        float rTemp = ((rSrcHue[nWhichColor + 1] - pLab.rHue) * pPref.rDstHue[nWhichColor] + (pLab.rHue - rSrcHue[nWhichColor]) * pPref.rDstHue[nWhichColor + 1]) / (rSrcHue[nWhichColor + 1] - rSrcHue[nWhichColor]);
                        float rDiffHue = rTemp - pLab.rHue;
                        newHue = pLab.rHue + (rDiffHue * modCoeff * lightnessCoeff);

                        if (newHue < 0) newHue += MAX_HUE_DEGREE; //360 넘으면 처음으로 초기화
                        if (newHue > MAX_HUE_DEGREE) newHue -= MAX_HUE_DEGREE;
                    }

                    // This is an exact float comparison, so a color whose hue and chroma came out
                    // unchanged is never round-tripped and keeps its original RGB.
                    if (newHue != pLab.rHue || newChroma != pLab.rChroma)//색조값 , 채도값 변경시 
                    {
                        // Lightness is kept; only a* and b* are rebuilt from the new chroma and
                        // hue before going back through XYZ to 8-bit RGB.
                        CH2LAB(newChroma, newHue, pLab);

                        TXYZColorSpace newXYZ = new TXYZColorSpace();
                        LAB2XYZ(pLab, newXYZ);
                        XYZ2RGB(newXYZ, pRGBInfo);
                        RetVal = 1;
                    }
                }
            }
            return RetVal;
        }

        /// <summary>
        /// RGB값들을 XYZ로 변경
        /// </summary>
        /// <returns></returns> <param name="pRGB">RGB 구조체 인스턴스</param>
        /// <param name="pXYZ">XYZ 인스턴스</param>
        private static uint RGB2XYZ(TRGBColorInfo pRGB, TXYZColorSpace pXYZ)
        {
            // Standard sRGB decoding: each channel is scaled to 0..1 and linearized, with a linear
            // segment below 0.04045 and a 2.4 power above it. The sRGB/D65 matrix then gives XYZ
            // scaled so that white has Y 100. Always returns 1.
            float rS = pRGB.nR / 255.0f;
            float rT = pRGB.nG / 255.0f;
            float rU = pRGB.nB / 255.0f;

            if (rS > 0.04045f)
            {
                rS = (float)Math.Pow((float)((rS + 0.055) / 1.055), 2.4f);
            }
            else
            {
                rS = (float)(rS / 12.92);
            }

            if (rT > 0.04045f)
            {
                rT = (float)Math.Pow((float)((rT + 0.055) / 1.055), 2.4f);
            }
            else
            {
                rT = (float)(rT / 12.92);
            }

            if (rU > 0.04045f)
            {
                rU = (float)Math.Pow((float)((rU + 0.055) / 1.055), 2.4f);
            }
            else
            {
                rU = (float)(rU / 12.92);
            }

            pXYZ.rX = (float)((0.4124 * rS + 0.3576 * rT + 0.1805 * rU) * 100.0);
            pXYZ.rY = (float)((0.2126 * rS + 0.7152 * rT + 0.0722 * rU) * 100.0);
            pXYZ.rZ = (float)((0.0193 * rS + 0.1192 * rT + 0.9505 * rU) * 100.0);

            return 1;
        }

        /// <summary>
        /// XYZ에 대해 L, A, B 변경 계산하여 LAB에 저장
        /// </summary>
        /// <returns></returns> <param name="pXYZ">XYZ 인스턴스</param>
        /// <param name="pLab">XYZ 인스턴스의 값을 Lab에 저장</param>
        private static uint XYZ2LAB(TXYZColorSpace pXYZ, TUniformColorSpace pLab)
        {
            // CIELAB against the white point 95.05/100/108.9. Each ratio uses a cube root above
            // 0.008856 and the linear segment below it, chosen separately for each term of a* and
            // b*.
            float rS = pXYZ.rX / 95.05f;
            float rT = pXYZ.rY / 100.0f;
            float rU = pXYZ.rZ / 108.9f;

            if (rT > 0.008856f)
            {
                pLab.rCIEL = (float)(116 * Math.Pow(rT, 1.0f / 3.0f) - 16);
            }
            else
            {
                pLab.rCIEL = (float)(903.3 * rT);
            }

            // The cap means inputs brighter than the reference white leave L at 100.
            if (pLab.rCIEL > 100)
            {
                pLab.rCIEL = 100;
            }

            if (rS > 0.008856f)
            {
                if (rT > 0.008856f)
                {
                    pLab.rCIEA = (float)(500 * (Math.Pow(rS, 1.0f / 3.0f) - Math.Pow(rT, 1.0f / 3.0f)));
                }
                else
                {
                    pLab.rCIEA = (float)(500 * (Math.Pow(rS, 1.0f / 3.0f) - (float)(7.787 * rT + 0.13793103396892548)));
                }
            }
            else
            {
                if (rT > 0.008856f)
                {
                    pLab.rCIEA = (float)(500 * (7.787 * rS + 0.13793103396892548 - Math.Pow(rT, 1.0f / 3.0f)));
                }
                else
                {
                    pLab.rCIEA = (float)(500 * (7.787 * (rS - rT)));
                }
            }

            if (rT > 0.008856f)
            {
                if (rU > 0.008856f)
                {
                    pLab.rCIEB = (float)(200 * (Math.Pow(rT, 1.0f / 3.0f) - Math.Pow(rU, 1.0f / 3.0f)));
                }
                else
                {
                    pLab.rCIEB = (float)(200 * (Math.Pow(rT, 1.0f / 3.0f) - (float)(7.787 * rU + 0.13793103396892548)));
                }
            }
            else if (rU > 0.008856f)
            {
                pLab.rCIEB = (float)(200 * (7.787 * rT + 0.13793103396892548 - Math.Pow(rU, 1.0f / 3.0f)));
            }
            else
            {
                pLab.rCIEB = (float)(200 * (7.787 * (rT - rU)));
            }

            // Chroma is the length of (a*, b*) and hue its angle in degrees, wrapped into [0,
            // 360). Only exact zeros for both a* and b* produce the achromatic -1.
            pLab.rChroma = (float)Math.Sqrt(pLab.rCIEA * pLab.rCIEA + pLab.rCIEB * pLab.rCIEB);

            //a, b 값이 모두 0인 무채색
            if (pLab.rCIEA == 0 && pLab.rCIEB == 0)
            {
                pLab.rHue = ACHROMATIC_COLOR;
            }
            else
            {
                pLab.rHue = (float)(Math.Atan2(pLab.rCIEB, pLab.rCIEA) * 180.0 / (float)Math.PI);
                if (pLab.rHue < 0)
                    pLab.rHue += MAX_HUE_DEGREE;//360 넘으면 처음으로 초기화

                if (pLab.rHue >= MAX_HUE_DEGREE)
                    pLab.rHue -= MAX_HUE_DEGREE;
            }

            return 1;
        }

        /// <summary>
        /// LAB에 대해 L, A, B 변경 계산하여 XYZ에 저장
        /// </summary>
        /// <returns></returns> <param name="pLab">LAB 인스턴스</param>
        /// <param name="pXYZ">LAB 인스턴스의 값을 XYZ에 저장</param>
        private static uint LAB2XYZ(TUniformColorSpace pLab, TXYZColorSpace pXYZ)
        {
            // Inverse of XYZ2LAB with the same white point. Y starts at 100 and is kept when L is
            // 100 or more; L below 8 uses the linear segment, and otherwise the cube is used.
            float X = 0, Y = 100, Z = 0;

            //Y 계산
            if (pLab.rCIEL < 8)
            {
                Y = (float)(100.0f * pLab.rCIEL / 903.3);
            }
            else if (pLab.rCIEL < 100)
            {
                Y = (float)(100.0f * Math.Pow((float)((pLab.rCIEL + 16.0) / 116.0), 3));
            }

            //Y 계산에 따라
            float fy = 0;
            // Y <= 0.8856 is the 0.008856 threshold applied to Y/100, which chooses the linear or
            // cube-root form of f(Y).
            if (Y <= 0.8855999999999999)
            {
                fy = (float)(7.787 * Y / 100.0 + 0.13793103448275862);
            }
            else
            {
                fy = (float)Math.Pow(Y / 100.0f, 1.0f / 3.0f);
            }

            //X 계산
            float fx = fy + pLab.rCIEA / 500.0f;
            float color = fx * fx * fx;
            X = 95.05f * color;
            if (color <= 0.008856)
            {
                X = (float)(95.05000305175781 * (fx - 0.13793103448275862) / 7.787);
            }

            if (X < 0) X = 0;
            if (X > 95.05f) X = 95.05f;

            //Z 계산
            float fz = fy - pLab.rCIEB / 200.0f;
            float tmp = fz * fz * fz;
            Z = 108.9f * tmp;
            if (tmp <= 0.008856)
            {
                Z = (float)(108.9000015258789 * (fz - 0.13793103448275862) / 7.787);
            }

            if (Z < 0) Z = 0;
            if (Z > 108.9f) Z = 108.9f;

            pXYZ.rX = X;
            pXYZ.rY = Y;
            pXYZ.rZ = Z;

            return 1;
        }

        /// <summary>
        /// XYZ를 RGB로 변환
        /// </summary>
        /// <returns></returns> <param name="pXYZ">XYZ 인스턴스</param>
        /// <param name="pRGB">XYZ에 저장된 값을 RGB 인스턴스에 저장</param>
        private static uint XYZ2RGB(TXYZColorSpace pXYZ, TRGBColorInfo pRGB)
        {
            // The inverse sRGB matrix gives linear RGB in 0..1, which is clamped, encoded with the
            // sRGB curve, and rounded half up to 0..255.
            float X = pXYZ.rX, Y = pXYZ.rY, Z = pXYZ.rZ;

            float r = (float)(3.2406 * X - 1.5372 * Y - 0.4986 * Z) / 100.0f;
            float g = (float)(-0.9689 * X + 1.8758 * Y + 0.0415 * Z) / 100.0f;
            float b = (float)(0.0557 * X - 0.2040 * Y + 1.0570 * Z) / 100.0f;

            r = Math.Max(Math.Min(1.0f, r), 0);
            g = Math.Max(Math.Min(1.0f, g), 0);
            b = Math.Max(Math.Min(1.0f, b), 0);

            if (r > 0.0031308)
                r = (float)(1.055 * Math.Pow(r, 1.0f / 2.4f) - 0.055);
            else
                r = (float)(12.92 * r);

            if (g > 0.0031308)
                g = (float)(1.055 * Math.Pow(g, 1.0f / 2.4f) - 0.055);
            else
                g = (float)(12.92 * g);

            if (b > 0.0031308)
                b = (float)(1.055 * Math.Pow(b, 1.0f / 2.4f) - 0.055);
            else
                b = (float)(12.92 * b);

            // Clamping to 0..1 before encoding keeps every result within 0..255 for the ushort
            // stores into the table.
            pRGB.nR = (int)(r * 255 + 0.5);
            pRGB.nG = (int)(g * 255 + 0.5);
            pRGB.nB = (int)(b * 255 + 0.5);

            return 1;
        }

        /// <summary>
        /// 전달받은 hue and chroma 값에 따른 a*b* 계산
        /// </summary>
        /// <param name="rNewChroma">사용자에 의해 수정된 Chroma 값 전달받음</param>
        /// <param name="rShiftHue">사용자에 의해 수정된 Hue 값 전달받음</param>
        /// <returns></returns><param name="pLab">a*b*로 리턴</param>
        private static uint CH2LAB(float rNewChroma, float rShiftHue, TUniformColorSpace pLab)
        {
            // |a*| is computed as C/sqrt(1+tan^2 h), which equals C*|cos h|, and |b*| as |a*|*|tan
            // h| = C*|sin h|. The signs are then restored from the quadrant of h. Example: C 10
            // and h 120 give a* -5 and b* about 8.66. Lightness in pLab is left unchanged.
            float rsqrt0 = (float)Math.Abs((rNewChroma / (Math.Sqrt(1.0 + Math.Tan(rShiftHue * (float)Math.PI / 180.0f) * Math.Tan(rShiftHue * (float)Math.PI / 180.0f)))));
            float rabs = (float)Math.Abs(rsqrt0 * (Math.Tan(rShiftHue * (float)Math.PI / 180.0f)));

            if (rShiftHue > 90 && rShiftHue <= 180)
            {
                rsqrt0 = -rsqrt0;
            }
            else if (rShiftHue > 180 && rShiftHue < 270)
            {
                rsqrt0 = -rsqrt0;
                rabs = -rabs;
            }
            else if (rShiftHue >= 270 && rShiftHue < 360)
            {
                rabs = -rabs;
            }

            pLab.rCIEA = rsqrt0;
            pLab.rCIEB = rabs;

            return 1;
        }

        /// <summary>
        /// 3D LUT에서 격자점의 값
        /// </summary>
        private static ushort DENS(int i, int j, int k, int nOutChannel, ushort[] LUT)
        {
            // i, j and k are already multiplied by the red, green and blue strides, so the entry
            // index is their sum plus the output channel.
            return LUT[i + j + k + nOutChannel];
        }

        /// <summary>
        /// Tetradechedral Interpolation method. This method supports 1 byte input only.
        /// </summary>
        /// <returns></returns> <param name="Input">입력 RGB 값 </param>
        /// <param name="p3DLUT">3D LUT 값 포함한 구조체 인스턴스 </param>
        /// <param name="Output">LUT 형식으로 리턴해줄 RGB 값 전달 </param>
        private static uint TedrachedralInterpolation(byte[] Input, byte[] Output, TSCMS3DLUT p3DLUT)
        {
            // Each 8-bit input is split into a cell index (upper 4 bits, 0..15) and an offset
            // inside the cell (lower 4 bits, 0..15), for example red 100 gives cell 6 (node 96)
            // and offset 4. Each output channel is interpolated inside one of the six tetrahedra
            // of the surrounding cube, chosen by ordering the three offsets.
            ushort[] LUT = p3DLUT.pcLUT;

            int maxdata = 255; // max 255

            // With nLog2Domain 4, Log2Inverse is 4 and Log2I is 15, the mask for the low 4 bits.
            int Log2Inverse = 8 - p3DLUT.nLog2Domain;
            int Log2I = 255 >> p3DLUT.nLog2Domain;

            int DeltaR = 0, DeltaG = 0, DeltaB = 0;
            int Temp = 0;
            int nOutputs = p3DLUT.nOutputs;

            //격자 위치와 격자 내 거리
            int index_Red = Input[0] >> Log2Inverse;
            ushort DistanceR = (ushort)(Input[0] & Log2I);
            int index_Green = Input[1] >> Log2Inverse;
            ushort DistanceG = (ushort)(Input[1] & Log2I);
            int index_Blue = Input[2] >> Log2Inverse;
            ushort DistanceB = (ushort)(Input[2] & Log2I);

            // Each axis uses corner index*stride and the node one stride further. The cell index
            // is at most 15, so the far corner never passes node 16, the last grid node.
            int Blue0 = p3DLUT.a1 * index_Blue;
            int Blue1 = Blue0 + p3DLUT.a1;

            int Green0 = p3DLUT.a2 * index_Green;
            int Green1 = Green0 + p3DLUT.a2;

            int Red0 = p3DLUT.a3 * index_Red;
            int Red1 = Red0 + p3DLUT.a3;

            for (int w = 0; w < nOutputs; w++)
            {
                int Delta0 = DENS(Red0, Green0, Blue0, w, LUT);

                int CompareRG;
                if (DistanceR < DistanceG)
                    CompareRG = 0;
                else
                    CompareRG = 1;

                int CompareRB;
                if (DistanceR < DistanceB)
                    CompareRB = 0;
                else
                    CompareRB = 1;

                int CompareGB;
                if (DistanceG < DistanceB)
                    CompareGB = 0;
                else
                    CompareGB = 1;

                // The bits record R>=G, R>=B and G>=B, and each branch walks the cube edges in
                // order of decreasing offset. Codes 2 and 5 describe contradictory orderings and
                // cannot arise, so they share the branches of 3 and 7.
                switch (CompareRG + (CompareRB << 1) + (CompareGB << 2))
                {
                    case 0:
                        DeltaR = DENS(Red1, Green1, Blue1, w, LUT) - DENS(Red0, Green1, Blue1, w, LUT);
                        DeltaG = DENS(Red0, Green1, Blue1, w, LUT) - DENS(Red0, Green0, Blue1, w, LUT);
                        DeltaB = DENS(Red0, Green0, Blue1, w, LUT) - Delta0;
                        break;
                    case 1:
                        DeltaR = DENS(Red1, Green0, Blue1, w, LUT) - DENS(Red0, Green0, Blue1, w, LUT);
                        DeltaG = DENS(Red1, Green1, Blue1, w, LUT) - DENS(Red1, Green0, Blue1, w, LUT);
                        DeltaB = DENS(Red0, Green0, Blue1, w, LUT) - Delta0;
                        break;
                    case 2:
                    case 3:
                        DeltaR = DENS(Red1, Green0, Blue0, w, LUT) - Delta0;
                        DeltaG = DENS(Red1, Green1, Blue1, w, LUT) - DENS(Red1, Green0, Blue1, w, LUT);
                        DeltaB = DENS(Red1, Green0, Blue1, w, LUT) - DENS(Red1, Green0, Blue0, w, LUT);
                        break;
                    case 4:
                        DeltaR = DENS(Red1, Green1, Blue1, w, LUT) - DENS(Red0, Green1, Blue1, w, LUT);
                        DeltaG = DENS(Red0, Green1, Blue0, w, LUT) - Delta0;
                        DeltaB = DENS(Red0, Green1, Blue1, w, LUT) - DENS(Red0, Green1, Blue0, w, LUT);
                        break;
                    case 5:
                    case 7:
                        DeltaR = DENS(Red1, Green0, Blue0, w, LUT) - Delta0;
                        DeltaG = DENS(Red1, Green1, Blue0, w, LUT) - DENS(Red1, Green0, Blue0, w, LUT);
                        DeltaB = DENS(Red1, Green1, Blue1, w, LUT) - DENS(Red1, Green1, Blue0, w, LUT);
                        break;
                    case 6:
                        DeltaR = DENS(Red1, Green1, Blue0, w, LUT) - DENS(Red0, Green1, Blue0, w, LUT);
                        DeltaG = DENS(Red0, Green1, Blue0, w, LUT) - Delta0;
                        DeltaB = DENS(Red1, Green1, Blue1, w, LUT) - DENS(Red1, Green1, Blue0, w, LUT);
                        break;
                }

                // The weighted sum of the three edge differences is divided by 16 via >>4, with 15
                // added first. The result is added to the base corner and clamped to 0..255.
                Temp = (DeltaR * DistanceR + DeltaG * DistanceG + DeltaB * DistanceB + 15) >> Log2Inverse;

                Delta0 = Delta0 + Temp;

                Delta0 = Math.Min(Math.Max(Delta0, 0), maxdata);
                Output[w] = (byte)Delta0;
            }
            return 1;
        }


        /// <summary>
        /// skin, grass, sky level에 따라 목표 hue 값들을 설정
        /// </summary>
        /// <returns></returns> <param name="pPref">Texture에 대한 color preferenece parameter.</param>
        private static uint InitPreference(TPreferenceParam pPref)
        {
            // Returns 0 and leaves rDstHue untouched when all three levels are 0. Otherwise each
            // level indexes its table at level+3, so values outside -3..3 throw
            // IndexOutOfRangeException. The three inner target hues of each band are rotated by
            // that delta while the outer points keep their source hue, so the shift fades to zero
            // at the band edges. Examples: skin level 2 gives +4 degrees, and sky level 3 gives
            // +15.
            uint RetVal = 0;
            if (pPref.nSkinLevel != 0 || pPref.nGrassLevel != 0 || pPref.nSkyLevel != 0)
            {
                int[] rLevelTableSkin = { -6, -4, -2, 0, 2, 4, 6 };
                int[] rLevelTableGrass = { -9, -6, -3, 0, 3, 6, 9 };
                int[] rLevelTableSky = { -9, -6, -3, 0, 5, 10, 15 };

                //skin, grass, sky level에 3을 더해 위에 배열된 값 선택 
                int nSkinDelta = rLevelTableSkin[pPref.nSkinLevel + 3];
                int nGrassDelta = rLevelTableGrass[pPref.nGrassLevel + 3];
                int nSkyDelta = rLevelTableSky[pPref.nSkyLevel + 3];

                //기존 hue 값에 +(요소들의 레벨별 색상 차이) 만큼 +회전 더해주어서. 색상 변경
                pPref.rDstHue[SKIN_RGT_MOST] = rSrcHue[SKIN_RGT_MOST];
                pPref.rDstHue[SKIN_RGT] = rSrcHue[SKIN_RGT] + nSkinDelta;
                pPref.rDstHue[SKIN] = rSrcHue[SKIN] + nSkinDelta;
                pPref.rDstHue[SKIN_LFT] = rSrcHue[SKIN_LFT] + nSkinDelta;
                pPref.rDstHue[SKIN_LFT_MOST] = rSrcHue[SKIN_LFT_MOST];

                pPref.rDstHue[GRASS_RGT_MOST] = rSrcHue[GRASS_RGT_MOST];
                pPref.rDstHue[GRASS_RGT] = rSrcHue[GRASS_RGT] + nGrassDelta;
                pPref.rDstHue[GRASS] = rSrcHue[GRASS] + nGrassDelta;
                pPref.rDstHue[GRASS_LFT] = rSrcHue[GRASS_LFT] + nGrassDelta;
                pPref.rDstHue[GRASS_LFT_MOST] = rSrcHue[GRASS_LFT_MOST];

                pPref.rDstHue[SKY_RGT_MOST] = rSrcHue[SKY_RGT_MOST];
                pPref.rDstHue[SKY_RGT] = rSrcHue[SKY_RGT] + nSkyDelta;
                pPref.rDstHue[SKY] = rSrcHue[SKY] + nSkyDelta;
                pPref.rDstHue[SKY_LFT] = rSrcHue[SKY_LFT] + nSkyDelta;
                pPref.rDstHue[SKY_LFT_MOST] = rSrcHue[SKY_LFT_MOST];

                // With a positive sky delta, the left outer point moves as well, stretching the
                // upper edge of the sky segment; the lower edge never moves.
                if (nSkyDelta > 0)
                {
                    pPref.rDstHue[SKY_LFT_MOST] = pPref.rDstHue[SKY_LFT_MOST] + nSkyDelta;
                }
                RetVal = 1;
            }
            return RetVal;
        }

        // hue(0~359)별 최대 chroma
        private static readonly float[] rPCMDescriptor = new float[] { 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 15.2f, 15.2f, 15.2f, 15f, 16.6f, 15.7f, 16.2f, 16.5f, 19.2f, 22.1f, 22.6f, 23.2f, 24.4f, 27.2f, 27.5f, 28.2f, 29.8f, 29.7f, 30.9f, 32.6f, 33.7f, 34.4f, 34.4f, 34.8f, 35.1f, 36.4f, 38.1f, 38.9f, 40.8f, 42.5f, 43.8f, 45f, 47f, 49f, 52f, 52.7f, 54.3f, 54.3f, 53.6f, 54.1f, 55f, 55.7f, 56.4f, 55.7f, 56.3f, 56.5f, 56f, 56.7f, 56.2f, 55.6f, 54.5f, 55.6f, 54f, 53.5f, 51.8f, 52.1f, 52f, 52.1f, 51.5f, 50.7f, 50f, 50.1f, 49.4f, 49.6f, 48f, 47.3f, 46.5f, 46.8f, 47.1f, 45.4f, 43.5f, 42.8f, 42.1f, 41.3f, 39.9f, 39.3f, 36.9f, 34.8f, 33.4f, 32.8f, 32f, 31f, 30.7f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 55.8f, 57.6f, 60.2f, 63.4f, 63.7f, 65.7f, 67.4f, 68.8f, 73.7f, 74.7f, 75.1f, 75.9f, 75.4f, 73.8f, 75.6f, 76.8f, 76.1f, 76f, 75.2f, 74f, 74.6f, 74.7f, 75.1f, 75.3f, 74f, 73.4f, 72f, 69.8f, 68.1f, 66.5f, 63.2f, 59.4f, 57.6f, 56.6f, 53.7f, 51.9f, 51f, 49.3f, 47.4f, 43.9f, 43.3f, 42.5f, 40.3f, 36.8f, 36.3f, 33.5f, 31.3f, 29.6f, 27.6f, 28.5f, 26.1f, 24.9f, 23.8f, 24.2f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 20.6f, 23.2f, 23.2f, 25.7f, 28.2f, 27.7f, 28.3f, 30.1f, 32.6f, 35.7f, 35.3f, 36f, 36.2f, 36.4f, 36.2f, 37.6f, 38.2f, 37.8f, 37.8f, 38.7f, 40.1f, 40.3f, 41.3f, 41.6f, 41.9f, 43.3f, 43.6f, 44.3f, 46.1f, 46.5f, 47.6f, 48.9f, 49f, 50.2f, 51.4f, 51.8f, 53.1f, 54.9f, 54.6f, 55.7f, 56.8f, 58f, 59.5f, 60.2f, 60.9f, 62.2f, 64.5f, 64.9f, 66.3f, 66.6f, 66.1f, 66f, 67.8f, 71.3f, 71.9f, 75.1f, 74.4f, 77.3f, 77.3f, 79.9f, 83.1f, 86.7f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f };

        // hue(0~359)별 최대 lightness
        private static readonly float[] rMaxLDescriptor = new float[] { 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 82.8f, 83.2f, 83.2f, 84.2f, 84.5f, 85f, 86.3f, 86.3f, 87.1f, 87.7f, 88.1f, 88.2f, 88.4f, 88.7f, 89f, 89.3f, 89.6f, 89.6f, 90f, 90.3f, 90.6f, 90.9f, 91.2f, 91.3f, 91.6f, 92f, 92.2f, 92.3f, 92.5f, 92.7f, 93.1f, 93.3f, 93.6f, 93.7f, 93.8f, 94f, 94f, 94.2f, 94.3f, 94.3f, 94.5f, 94.6f, 94.8f, 94.8f, 94.9f, 95f, 95f, 95.1f, 95.1f, 95.2f, 95.2f, 95.2f, 95.2f, 95.2f, 95.2f, 95.2f, 95.1f, 95.1f, 95.1f, 95f, 94.9f, 94.8f, 94.8f, 94.7f, 94.5f, 94.4f, 94.3f, 94.2f, 94.2f, 94f, 93.8f, 93.7f, 93.5f, 93.3f, 93.1f, 92.9f, 92.6f, 92.5f, 92.3f, 92.2f, 92.1f, 92f, 91.8f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 81.7f, 82.3f, 82.7f, 83.2f, 83.7f, 84f, 84.3f, 84.5f, 84.7f, 84.8f, 84.9f, 84.9f, 84.9f, 84.9f, 84.8f, 84.7f, 84.5f, 84.3f, 84f, 83.5f, 83.1f, 82.9f, 82.6f, 82.2f, 81.5f, 81f, 80.2f, 79.3f, 78.9f, 78.2f, 76.9f, 76.1f, 75.3f, 74.5f, 73.4f, 72.3f, 71.4f, 70f, 69.2f, 68.4f, 66.8f, 64.9f, 63.7f, 62.5f, 60.3f, 58.7f, 57.3f, 56.2f, 54.6f, 53f, 51.7f, 49.6f, 47.7f, 45.4f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 93.6f, 94.1f, 94.1f, 94.6f, 94.9f, 95.1f, 95.5f, 95.8f, 96f, 96.3f, 96.6f, 96.9f, 97f, 97.1f, 97.2f, 97.3f, 97.3f, 97.2f, 97f, 96.7f, 96.4f, 95.9f, 95.5f, 95.1f, 94.7f, 94.2f, 93.8f, 93.1f, 92.5f, 91.8f, 91.2f, 90.6f, 89.8f, 89.2f, 88.2f, 86.8f, 86.1f, 84.5f, 82.8f, 81.4f, 79.7f, 79f, 78.1f, 76.6f, 75f, 72.6f, 71.4f, 69.6f, 68.6f, 66.4f, 63.7f, 61.9f, 60.1f, 57.4f, 55.9f, 53.5f, 52.1f, 49.4f, 49.4f, 48.3f, 47.3f, 46f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f };

        // hue(0~359)별 최소 lightness
        private static readonly float[] rMinLDescriptor = new float[] { 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 49.2f, 47.5f, 47.5f, 43.7f, 42.7f, 40.7f, 35.9f, 35.9f, 33.3f, 31.1f, 30f, 29.6f, 29f, 27.9f, 27.1f, 26.1f, 25.3f, 25.1f, 24.1f, 23.3f, 22.4f, 21.5f, 20.8f, 20.5f, 19.8f, 18.9f, 18.6f, 18.4f, 17.9f, 17.6f, 17.1f, 16.8f, 16.6f, 16.6f, 16.5f, 16.5f, 16.6f, 16.6f, 16.7f, 16.8f, 17.1f, 17.4f, 18f, 18.2f, 18.6f, 18.9f, 19.7f, 20.8f, 21.2f, 21.6f, 22.5f, 23f, 23.7f, 24.5f, 25.6f, 26.3f, 27.6f, 28.4f, 29.2f, 30.7f, 32.3f, 33.6f, 34.1f, 36.3f, 37.9f, 40.1f, 41.6f, 42.1f, 42.7f, 44.6f, 46.8f, 48.6f, 49.9f, 52.4f, 54.1f, 56.6f, 59.1f, 60.7f, 62f, 63.1f, 64.5f, 65.3f, 66.6f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 32.8f, 31.5f, 30.6f, 29.3f, 28f, 26.9f, 26f, 25.2f, 24.4f, 23.6f, 23.1f, 22.5f, 22.2f, 21.5f, 20.6f, 19.9f, 19.1f, 18.6f, 18.1f, 17.4f, 17f, 16.8f, 16.5f, 16.3f, 15.9f, 15.6f, 15.4f, 15.1f, 15.1f, 15f, 14.8f, 14.8f, 14.8f, 14.8f, 14.9f, 15f, 15.1f, 15.3f, 15.5f, 15.6f, 16f, 16.4f, 16.7f, 17f, 17.6f, 18.1f, 18.6f, 18.9f, 19.5f, 20f, 20.5f, 21.3f, 22f, 22.9f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 63.7f, 63f, 63f, 62.1f, 61.7f, 61.3f, 60.6f, 59.9f, 59.4f, 58.8f, 58f, 56.8f, 56.4f, 55.5f, 55f, 54.3f, 53.7f, 51.9f, 51f, 49.6f, 48.8f, 47.6f, 46.8f, 46.1f, 45.6f, 44.9f, 44.4f, 43.5f, 42.8f, 42.1f, 41.5f, 40.9f, 40.3f, 39.7f, 39f, 37.9f, 37.4f, 36.4f, 35.3f, 34.6f, 33.7f, 33.3f, 32.9f, 32.1f, 31.4f, 30.3f, 29.8f, 29.1f, 28.7f, 27.8f, 26.9f, 26.2f, 25.6f, 24.7f, 24.3f, 23.5f, 23.1f, 22.3f, 22.3f, 22f, 21.7f, 21.4f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f };

        // 8bit 입력용 17x17x17 3D LUT 정보
        private static readonly TSCMS3DLUT tBASE_RGB_LUT8_INFO = new TSCMS3DLUT() { nDataType = 1, nOutputs = 3, nSamples = 17, nDomain = 16, nLog2Domain = 4, a1 = 3, a2 = 51, a3 = 867, a4 = 14739, pcLUT = null };

        /// <summary>
        /// Pairs of (quadratic, linear) factors for the chroma target a*C^2 + b*C, selected by
        /// nCoeff. Index 0 gives (0, 1), no change, while 2 for grass and 4 for sky give (0, 1.3),
        /// a 30% higher target.
        /// </summary>
        private static readonly float[] rEnhancementCoeff = new float[] { 0f, 1f, 0f, 1.3f, 0f, 1.3f };

        // skin(0~4), grass(5~9), sky(10~14) 기준 hue 값
        private static readonly float[] rSrcHue = new float[] { 9.39f, 30.93f, 51.15f, 71.07f, 90.4f, 107.41f, 120.03f, 132.75f, 145.63f, 159.72f, 238.91f, 251.78f, 267.64f, 282.22f, 294.61f };

        /// <summary>
        /// Numbers the three preference categories 0..2, with the last member equal to their count,
        /// 3.
        /// </summary>
        private enum PREFERENCE_COLOR_CATEGORY : int
        {
            PREFERENCE_COLOR_SKIN = 0,
            PREFERENCE_COLOR_GRASS = 1,
            PREFERENCE_COLOR_SKY = 2,
            PREFERENCE_COLOR_CATEGORY = 3,
        }
    }
}
