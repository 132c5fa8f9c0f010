/*
 * Shows how much paper, energy and CO2 the current print settings save, as three bars whose front
 * panels shrink by the saved percentage. The constructor stores the option infos through
 * SetContent and then listens to batch updates and layout passes. Both paths end in
 * UpdateEcoCalculation, which asks the service for the eco state, runs CalculateEco only when eco
 * is on, and hands the three percentages to SetHeightFromPercantage. The full bar heights start at
 * 68 and are replaced by the measured front panel heights on the first layout pass that has a
 * positive height, after which the layout handler is removed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TouchBasedUI.Common;
using System.Linq;

namespace TouchBasedUI
{
	/// <summary>
	/// Eco preview of what paper, energy and CO2 emiision was saved by current eco settings.
	/// </summary>
	public partial class EcoPreview : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Option infos stored by SetContent and read on every recalculation; duplex may stay null,
        /// the others are checked for null before being stored.
        /// </summary>
        private FeatureOptionInfo layoutMode;
        private FeatureOptionInfo nupCount;
        private FeatureOptionInfo duplex;
        private FeatureOptionSetInfo color;
        private FeatureOptionSetInfo toner;
        private FeatureOptionSetInfo quality;
        private FeatureOptionSetInfo ecoType;
        /// <summary>
        /// Source of the eco state, capabilities and quality options, and of the batch update event
        /// this control subscribes to.
        /// </summary>
        private ServiceAggregator aggregator;
        /// <summary>
        /// Eco coefficients for the CO2 estimate; when null, CalculateEco falls back to
        /// EcoOptions.GetDefault().
        /// </summary>
        private EcoOptions EcoOpt;

        /// <summary>
        /// Full heights of the paper, CO2 and energy front panels, used as 100% in
        /// SetHeightFromPercantage; 68 is used until SetFullValues measures the real heights.
        /// </summary>
        private double paperFull = 68;
        private double CO2Full = 68;
		private double EnergyFull = 68;

		/// <summary>
		/// Default constructor
		/// </summary>
		public EcoPreview()
		{
			this.InitializeComponent();
		}

        /// <summary>
        /// Sets the content base on the preview settings that will be captured.
        /// Sets also the content of the preview manager.
        /// </summary>
        /// <param name="ecoType">FeatureOptionSetInfo for eco type</param>
        /// <param name="duplex">FeatureOptionSetInfo for duplex settings</param>
        /// <param name="color">FeatureOptionSetInfo for color settings</param>
        /// <param name="toner">FeatureOptionSetInfo for toner setting</param>
        /// <param name="quality">FeatureOptionSetInfo for print quality</param>
        /// <param name="btn">Button object to be placed on preview manager</param>
        public EcoPreview(EcoOptions EcoOpt, FeatureOptionInfo ecoType, FeatureOptionInfo layoutMode, FeatureOptionInfo nupCount, FeatureOptionInfo duplex, FeatureOptionSetInfo color, FeatureOptionSetInfo toner, FeatureOptionSetInfo quality, Button btn, ServiceAggregator aggregator)
        {
            this.InitializeComponent();

            if (aggregator == null)
                throw new ArgumentNullException("aggregator");
            if (btn == null)
                throw new ArgumentNullException("btn");

            // The aggregator must be stored before SetContent runs, because SetContent passes it
            // to the new EcoManager.
            this.EcoOpt = EcoOpt;
            this.aggregator = aggregator;

            spManagerBtn.Children.Add(btn);
            // The as casts turn an ecoType, layoutMode or nupCount that is not a
            // FeatureOptionSetInfo into null, which SetContent rejects with ArgumentNullException;
            // a duplex that is not one is stored as null and treated as no duplex.
            SetContent(ecoType as FeatureOptionSetInfo, layoutMode as FeatureOptionSetInfo, nupCount as FeatureOptionSetInfo, duplex as FeatureOptionSetInfo, color, toner, quality);

            //If any of the print settings has been changed, we need to update the preview
            this.aggregator.BatchUpdate.ValuesUpdated += new EventHandler<ServiceUpdatedEventArgs>(BatchUpdate_ValuesUpdated);
            // Handlers are attached only after SetContent has filled the option fields they read.
            this.LayoutUpdated += new EventHandler(EcoPreview_LayoutUpdated);
        }

        /// <summary>
        /// Shows exactly one of three background images per metric: 67 and above, 34 to 66, or
        /// below 34. For example paper 50 shows imgPaperBack_34_66 and paper 33 shows
        /// imgPaperBack_0_33.
        /// </summary>
        private void UpdateColorImages(int paper, int energy, int CO2)
        {
            if (paper >= 67)
            {
                imgPaperBack_67_100.Visibility = Visibility.Visible;
                imgPaperBack_34_66.Visibility = Visibility.Collapsed;
                imgPaperBack_0_33.Visibility = Visibility.Collapsed;
            }
            else if (paper >= 34)
            {
                imgPaperBack_67_100.Visibility = Visibility.Collapsed;
                imgPaperBack_34_66.Visibility = Visibility.Visible;
                imgPaperBack_0_33.Visibility = Visibility.Collapsed;
            }
            else
            {
                imgPaperBack_67_100.Visibility = Visibility.Collapsed;
                imgPaperBack_34_66.Visibility = Visibility.Collapsed;
                imgPaperBack_0_33.Visibility = Visibility.Visible;
            }

            if (energy >= 67)
            {
                imgEnergyrBack_67_100.Visibility = Visibility.Visible;
                imgEnergyrBack_34_66.Visibility = Visibility.Collapsed;
                imgEnergyrBack_0_33.Visibility = Visibility.Collapsed;
            }
            else if (energy >= 34)
            {
                imgEnergyrBack_67_100.Visibility = Visibility.Collapsed;
                imgEnergyrBack_34_66.Visibility = Visibility.Visible;
                imgEnergyrBack_0_33.Visibility = Visibility.Collapsed;
            }
            else
            {
                imgEnergyrBack_67_100.Visibility = Visibility.Collapsed;
                imgEnergyrBack_34_66.Visibility = Visibility.Collapsed;
                imgEnergyrBack_0_33.Visibility = Visibility.Visible;
            }

            if (CO2 >= 67)
            {
                imgCO2Back_67_100.Visibility = Visibility.Visible;
                imgCO2Back_34_66.Visibility = Visibility.Collapsed;
                imgCO2Back_0_33.Visibility = Visibility.Collapsed;
            }
            else if (CO2 >= 34)
            {
                imgCO2Back_67_100.Visibility = Visibility.Collapsed;
                imgCO2Back_34_66.Visibility = Visibility.Visible;
                imgCO2Back_0_33.Visibility = Visibility.Collapsed;
            }
            else
            {
                imgCO2Back_67_100.Visibility = Visibility.Collapsed;
                imgCO2Back_34_66.Visibility = Visibility.Collapsed;
                imgCO2Back_0_33.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Runs on each layout pass until SetFullValues has measured the bars, so the bars are
        /// redrawn against the measured full heights.
        /// </summary>
        private void EcoPreview_LayoutUpdated(object sender, EventArgs e)
        {
            SetFullValues();
            UpdateEcoCalculation();
        }

        /// <summary>
        /// Recalculates only when one of the tracked options started this batch or is flagged
        /// IsNeedUpdateAfterReset; duplex is optional and checked only when present.
        /// </summary>
        void BatchUpdate_ValuesUpdated(object sender, ServiceUpdatedEventArgs e)
        {
            if (layoutMode.IsNeedUpdateAfterReset || e.Initiators.Contains(layoutMode)
                || nupCount.IsNeedUpdateAfterReset || e.Initiators.Contains(nupCount)
                || (duplex != null &&
                        (duplex.IsNeedUpdateAfterReset || e.Initiators.Contains(duplex))
                    ) || color.IsNeedUpdateAfterReset || e.Initiators.Contains(color) || toner.IsNeedUpdateAfterReset
                || e.Initiators.Contains(toner) || ecoType.IsNeedUpdateAfterReset || e.Initiators.Contains(ecoType)
                || quality.IsNeedUpdateAfterReset || e.Initiators.Contains(quality))
            {
                UpdateEcoCalculation();
            }
        }

        /// <summary>
        /// Percentages stay 0 when eco is off, so the bars are drawn at full height with the
        /// lowest-range images and zero tags.
        /// </summary>
        private void UpdateEcoCalculation()
        {
            double paper = 0;
            double energy = 0;
            double CO2 = 0;
            //Calculate pawer preview only if eco mode is enabled, asi no eco data exist.
            if((aggregator.Service.GetEcoState(ecoType.Value) == EcoState.esOn ||
                aggregator.Service.GetEcoState(ecoType.Value) == EcoState.esPrinterOn || 
                aggregator.Service.GetEcoState(ecoType.Value) == EcoState.esPrinterAFOn))
            {
                // A missing duplex option is passed as 0; the three results come back through the
                // ref parameters.
                CalculateEco(duplex == null ? (ushort)0 : (ushort)duplex.Value,
                    (ushort)layoutMode.Value,
                    (ushort)nupCount.Value,
                    (ushort)color.Value,
                    (ushort)toner.Value,
                    (ushort)quality.Value,
                    ref paper,
                    ref energy,
                    ref CO2);
            }

            SetHeightFromPercantage(paper, energy, CO2);
        }

        /// <summary>
        /// Sets the content base on the preview settings that will be captured.
        /// Sets also the content of the preview manager.
        /// </summary>
        /// <param name="ecoType">FeatureOptionSetInfo for eco type</param>
        /// <param name="duplex">FeatureOptionSetInfo for duplex settings</param>
        /// <param name="color">FeatureOptionSetInfo for color settings</param>
        /// <param name="toner">FeatureOptionSetInfo for toner setting</param>
        /// <param name="quality">FeatureOptionSetInfo for print quality</param>
        public void SetContent(FeatureOptionSetInfo ecoType, FeatureOptionInfo layoutMode, FeatureOptionInfo nupCount, FeatureOptionInfo duplex, FeatureOptionSetInfo color, FeatureOptionSetInfo toner, FeatureOptionSetInfo quality)
        {
            
            // Every option except duplex is required. Each call adds a new EcoManager for ecoType
            // to spManager, so calling it again adds another manager beside the first.
            if (ecoType == null)
                throw new ArgumentNullException("ecoType");
            if (layoutMode == null)
                throw new ArgumentNullException("layoutMode");
            if (nupCount == null)
                throw new ArgumentNullException("nupCount");
            if (color == null)
                throw new ArgumentNullException("color");
            if (toner == null)
                throw new ArgumentNullException("toner");
            if (quality == null)
                throw new ArgumentNullException("quality");

            //Set Preview Manager content
            spManager.Children.Add(new EcoManager(ecoType, aggregator));

            this.ecoType = ecoType;
            this.layoutMode = layoutMode;
            this.nupCount = nupCount;
            this.color = color;
            this.toner = toner;
            this.duplex = duplex;
            this.quality = quality;
        }

        /// <summary>
        /// Captures the natural heights of the three front panels as the 100% reference. A zero
        /// ActualHeight means layout has not measured yet, so the current values remain and the
        /// handler stays attached for the next pass.
        /// </summary>
        private void SetFullValues()
        {
            //this is workaround ... sometimes LayoutUpdated is fired up ealier and does not have correct ActualHeight.
            if (spPaperFront.ActualHeight > 0d)
            {
                paperFull = spPaperFront.ActualHeight;
                CO2Full = spCO2Front.ActualHeight;
                EnergyFull = spEnergyFront.ActualHeight;
                // Detached once measured because SetHeightFromPercantage then sets explicit
                // heights, and measuring again would take a shrunken bar as full; removing with a
                // new delegate works since delegate equality compares target and method.
                this.LayoutUpdated -= new EventHandler(EcoPreview_LayoutUpdated);
            }
        }

        /// <summary>
        /// Front panel height is the unsaved share of the full height: with paperFull 68 and paper
        /// 75 the panel becomes 68 * 25 / 100 = 17.
        /// </summary>
        private void SetHeightFromPercantage(double paper, double energy, double CO2)
        {
            spPaperFront.Height = paperFull * ((100 - paper) / 100);
            spEnergyFront.Height = EnergyFull * ((100 - energy) / 100);
            spCO2Front.Height = CO2Full * ((100 - CO2) / 100);

            // Image ranges and Tags use the truncated value while the height uses the unrounded
            // one; paper 50.5 gives a height from 49.5% but a Tag of 50.
            UpdateColorImages((int)paper, (int)energy, (int)CO2);

            tbPaper.Tag = (int)paper;
            tbEnergy.Tag = (int)energy;
            tbCO2.Tag = (int)CO2;
        }

        /// <summary>
        /// Calculates the eco information
        /// </summary>
        /// <param name="duplex">Duplex setting</param>
        /// <param name="layoutMode">Layout mode(if its multiple up mode or not)</param>
        /// <param name="nupCount">Multiple up count</param>
        /// <param name="colorMode">Color mode</param>
        /// <param name="tonerMode">Toner mode</param>
        /// <param name="quality">Print quality</param>
        /// <param name="savedPaper">Saved paper value</param>
        /// <param name="nSavedEnergy">Saved energy value</param>
        /// <param name="nSavedCORate">Saved CO2 value</param>
        private void CalculateEco(ushort duplex, ushort layoutMode, ushort nupCount, ushort colorMode,
            ushort tonerMode, ushort quality, ref double savedPaper, ref double nSavedEnergy, ref double nSavedCORate)
        {
			// Duplex prints on both sides of a sheet, so the paper factor is 2 for long or short
			// edge and 1 otherwise.
			int nPprFactor = ((ushort)DevModeDef.DuplexMode.DuplexLongEdge == duplex || (ushort)DevModeDef.DuplexMode.DuplexShortEdge == duplex) ? 2 : 1;
			int nPageFactor = 1;
			// nPageFactor is pages per sheet side: the N-up count in multiple-up mode, 2 for
			// booklet (which also forces the paper factor to 2), and 1 for any other layout or an
			// unlisted N-up count.
			switch (layoutMode)
			{
			case (ushort)DevModeDef.LayoutMode.LayoutMultiple:// multiple up mode
				switch (nupCount)
				{
				case (ushort)DevModeDef.NupCount.Pages2://2up
					nPageFactor = 2;
					break;
				case (ushort)DevModeDef.NupCount.Pages4://4up
					nPageFactor = 4;
					break;
				case (ushort)DevModeDef.NupCount.Pages6://6up
					nPageFactor = 6;
					break;
				case (ushort)DevModeDef.NupCount.Pages9://9up
					nPageFactor = 9;
					break;
				case (ushort)DevModeDef.NupCount.Pages16://16up
					nPageFactor = 16;
					break;
				default:
					break;
				}
				break;
			case (ushort)DevModeDef.LayoutMode.LayoutBooklet://Booket mode
				nPageFactor = 2;
				nPprFactor = 2;
				break;
			default:
				break;
			}

			// Saved percentage is 100 minus the share of sheets still printed, plus 0.5 so later
			// truncation rounds; 4-up duplex gives 100.5 - 100 / 8 = 88.0 and plain simplex gives
			// 0.5. Energy depends on pages per side only and is truncated here, so 4-up gives
			// (int)75.5 = 75.
			savedPaper = (100.5 - 100d / (nPageFactor * nPprFactor));
			nSavedEnergy = (int)(100.5 - 100d / nPageFactor);

			// calc CO2
			double dSetTonerEfficiency = 100;

            // Without supplied options the default coefficients are used, so the CO2 estimate is
            // always computed.
            EcoOptions ecoOptLoc = null;
            if (EcoOpt == null)
            {
                ecoOptLoc = EcoOptions.GetDefault();
            }
			else
			{
                ecoOptLoc = EcoOpt;
			}

			//Toner saving
			if( tonerMode == 2 )	//if toner Saving...
			{
				// With toner saving, efficiency starts at 100 and is divided by the pages per
				// side, so 4-up leaves 25, before the mono and quality factors below scale it
				// further.
				if (nPageFactor > 1)
					dSetTonerEfficiency = dSetTonerEfficiency / nPageFactor;

                if (colorMode != (ushort)DevModeDef.ColorMode.Color)//MONO
                {
                    // fTRRMono is a percentage reduction and applies only when the color mode
                    // capability is enabled and the mode is not color.
                    if (aggregator.Service.IsCapabilityEnabled(aggregator.Service.GetFeatureName(CapabilityType.ftColorMode)))
                        dSetTonerEfficiency = (float)(dSetTonerEfficiency * (100 - ecoOptLoc.fTRRMono) / 100);    
                }

                if (aggregator.Service.IsCapabilityEnabled(aggregator.Service.GetFeatureName(CapabilityType.ftQuality)))
                {
                    FeatureOptionSetInfo foiQuality = aggregator.Service.GetFeatureOption(FeatureOptionType.QualityData_wQuality) as FeatureOptionSetInfo;
                    // The quality factors are fractions: matching the first entry of the service's
                    // quality set multiplies by 1 + fTRRQualityBest, matching the last multiplies
                    // by 1 - fTRRQualityDraft, other values leave efficiency unchanged, and a
                    // single-entry set only reaches the first case.
                    if (foiQuality != null && foiQuality.Set.Count > 0)
                    {
                        //quality is from 1 to 5. Where 1 is draft and 5 best
                        if (quality == (ushort)foiQuality.Set[0])
                        {
                            dSetTonerEfficiency = (float)(dSetTonerEfficiency * (1 + ecoOptLoc.fTRRQualityBest));
                        }
                        else if (quality == (ushort)foiQuality.Set[foiQuality.Set.Count - 1])
                        {
                            dSetTonerEfficiency = (float)(dSetTonerEfficiency * (1 - ecoOptLoc.fTRRQualityDraft));
                        }
                    }  
                }
			}
			
			// The toner saving rate is 0 when toner saving is off, since efficiency then stays at
			// 100.
			float fSavingRateToner = (float)( 100 - dSetTonerEfficiency);
			// Baseline is the sum of the paper, toner and energy CO2 coefficients for the current
			// color mode.
			double dNoEcoCO2 = ecoOptLoc.fCO2PrintingPaper + (colorMode == (ushort)DevModeDef.ColorMode.Color ? ecoOptLoc.fCO2TonerColor : ecoOptLoc.fCO2TonerMono) + (colorMode == (ushort)DevModeDef.ColorMode.Color ? ecoOptLoc.fCO2EnergyColor : ecoOptLoc.fCO2EnergyMono);
			//% of co2 that is saved
			double dEcoCO2 = (float)(ecoOptLoc.fCO2PrintingPaper * (100 - 100d / ((double)nPageFactor * nPprFactor)) + (colorMode == (ushort)DevModeDef.ColorMode.Color ? (double)ecoOptLoc.fCO2TonerColor : (double)ecoOptLoc.fCO2TonerMono) * fSavingRateToner + (colorMode == (ushort)DevModeDef.ColorMode.Color ? (double)ecoOptLoc.fCO2EnergyColor : (double)ecoOptLoc.fCO2EnergyMono)  * (100 - 100d / nPageFactor));

			// Each coefficient in dEcoCO2 is weighted by its saved percentage, so the ratio to the
			// baseline is already a percentage, and adding 0.5 before the int cast rounds to
			// nearest. With 2-up duplex and no toner saving, paper counts 75%, toner 0% and energy
			// 50%.
			nSavedCORate = (int)(dEcoCO2 / dNoEcoCO2 + 0.5);
        }
    }
}
