/*
 * Turns printer feature options into localized UI text: labels, tooltips, display strings for sets
 * of option values, about-box and password-dialog texts, and validation error messages. Most
 * methods map a FeatureOptionType to a CapabilityType through DataToOptionMapping. When the option
 * is listed in the static ControlIdByFeatureOptions table, that entry's capability replaces the
 * mapped one and the entry supplies control and item ids. The method then asks the
 * FeatureHandlerService, directly or through a FeatureService.FeatureDescriptor, for a keyword and
 * localizes it under the capability's name. The handler passed to the internal constructor and the
 * cached right-to-left flag are the only instance state; the Instance singleton is built without a
 * handler. Many methods test the handler for null and return null, the raw keyword or the id,
 * while others dereference it directly.
 */
namespace TouchBasedUI.Common
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using System.Linq;
	using System.Reflection;

	[SuppressMessage("Microsoft.Design", "CA1020:AvoidNamespacesWithFewTypes", Justification = "Sorry but it seems natural.")]
	[SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate", Justification = "Probably, we don't intend to use events.")]
	public class LangService
	{
		#region Private_Fields

		/// <summary>
		/// Created on first read of Instance by the parameterless constructor, so this shared
		/// object's featureHandler stays null and only the null-checked fallbacks give it any text.
		/// </summary>
		private static LangService _Instance;

		/// <summary>
		/// Source of every feature, keyword and localized-string lookup; assigned only by the
		/// internal constructor. Methods that test it for null return a fallback value, and the
		/// others call it directly, so they need a handler.
		/// </summary>
		private FeatureHandlerService featureHandler;

		/// <summary>
		/// Options whose item strings must be read from a capability other than the one
		/// DataToOptionMapping gives. GetStringsForSet fetches the strings from the capability
		/// listed here, then localizes each result again under the original capability's name.
		/// </summary>
		private static readonly Dictionary<FeatureOptionType, CapabilityType> specialCapabilities =
			new Dictionary<FeatureOptionType, CapabilityType>
				{
					{FeatureOptionType.LayoutData_wNupBorder, CapabilityType.ctNupBorder},
					{FeatureOptionType.EcoPrintingData_Layout_wNupBorder, CapabilityType.ctNupBorder}
				};

		/// <summary>
		/// Shared by the plain and eco layout-mode options, so both read their item keywords from
		/// the same TypeCombo control; the keys are the raw ushort option values, e.g. 2 becomes
		/// item id PosterPrinting.
		/// </summary>
		private static readonly ControlInfo LayoutMode_ControlInfo =
			new ControlInfo(CapabilityType.ftLayout, "TypeCombo", "TypeCombo", new Dictionary<ushort, string>
				{
					{0, "SinglePagePerSide"},
					{1, "MultiplePagePerSide"},
					{2, "PosterPrinting"},
					{3, "BookletPrinting"},
					{4, "PreFormattedBookletPrinting"}
				});

		/// <summary>
		/// Has no label or items control id, so GetItemLocalizedString receives a null control id
		/// and uses the item id itself ("Color" or "Grayscale") as the keyword; plain and eco
		/// colour mode both use this entry.
		/// </summary>
		private static readonly ControlInfo ColorMode_ControlInfo =
			new ControlInfo(CapabilityType.ftColorMode, null, null, new Dictionary<ushort, string>
				{
					{1, "Color"},
					{0, "Grayscale"}
				});

		/// <summary>
		/// The keys are indices, not counts. Value 2 becomes item id "4" and value 5 becomes "16",
		/// each looked up in the PagesPSideCombo control.
		/// </summary>
		private static readonly ControlInfo NupCount_ControlInfo =
			new ControlInfo(CapabilityType.ftLayout, "PagesPSideStatic", "PagesPSideCombo", new Dictionary<ushort, string>
				{
					{0, "1"},
					{1, "2"},
					{2, "4"},
					{3, "6"},
					{4, "9"},
					{5, "16"}
				});

		/// <summary>
		/// Label only. With no item map, GetStringsForSet skips the hard-coded item path for the
		/// border options and resolves them through specialCapabilities instead.
		/// </summary>
		private static readonly ControlInfo NupBorder_ControlInfo =
			new ControlInfo(CapabilityType.ftLayout, "PrintPageBorderStatic");

		/// <summary>
		/// Only value 0 has an item id here. If any value in a set ends up with a null string on
		/// the hard-coded path, GetStringsForSet drops that path for the whole set.
		/// </summary>
		private static readonly ControlInfo NupOrder_ControlInfo =
			new ControlInfo(CapabilityType.ftLayout, "PageOrderStatic", "PageOrderCombo", new Dictionary<ushort, string>
				{
					{0, "Down"}
				});

		/// <summary>
		/// Central lookup used by the label, tooltip and item-string methods. CapType overrides the
		/// capability from DataToOptionMapping, and LabelControlId names the control used for
		/// labels and tooltips; null means the feature itself. ItemsControlId plus ItemIds turn a
		/// raw ushort value into an item keyword. The overlay entry maps both 1 and 2 to "On". The
		/// print-mode and job-accounting user-id entries assign the same item ids to different
		/// value keys.
		/// </summary>
		private static readonly Dictionary<FeatureOptionType, ControlInfo> ControlIdByFeatureOptions =
			new Dictionary<FeatureOptionType, ControlInfo>
				{
					{
						FeatureOptionType.Collate,
						new ControlInfo(CapabilityType.ftCollate, null, null, new Dictionary<ushort, string> {{0, "Off"}, {1, "On"}})
					},
					{
						FeatureOptionType.DuplexData_wReverse,
						new ControlInfo(CapabilityType.ftDuplex, null, null, new Dictionary<ushort, string> {{0, "Off"}, {1, "On"}})
					},
					{
						FeatureOptionType.OrientationData_bMirror,
						new ControlInfo(CapabilityType.ftOrientation, null, null, new Dictionary<ushort, string> {{0, "Off"}, {1, "On"}})
					},
					{
						FeatureOptionType.SmoothingData_wSmoothing,
						new ControlInfo(CapabilityType.ftSmoothing, null, null, new Dictionary<ushort, string> {{0, "Off"}, {1, "On"}})
					},
					{
						FeatureOptionType.OverlayData_wOverlay,
						new ControlInfo(CapabilityType.ftOverlay, null, null, new Dictionary<ushort, string> {{0, "Off"}, {2, "On"}, {1, "On"}})
					},
					{FeatureOptionType.Copies, new ControlInfo(CapabilityType.ftCopies, "CopiesStatic")},
					{FeatureOptionType.ColorModeData_wColorMode, ColorMode_ControlInfo},
					{
						FeatureOptionType.ColorModeData_bBlackOptimization,
						new ControlInfo(CapabilityType.ftColorMode, "BlackOptimization", null, new Dictionary<ushort, string> {{0, "Off"}, {1, "On"}})
					},
					{FeatureOptionType.LayoutData_wLayoutMode, LayoutMode_ControlInfo},
					{FeatureOptionType.LayoutData_wNupCount, NupCount_ControlInfo},
					{FeatureOptionType.LayoutData_wNupBorder, NupBorder_ControlInfo},
					{FeatureOptionType.LayoutData_wNupLayout, NupOrder_ControlInfo},
					{
						FeatureOptionType.LayoutData_wPosterCount,
						new ControlInfo(CapabilityType.ftLayout, "PagesLayoutCombo", "PagesLayoutCombo", new Dictionary<ushort, string>
							{
								{1, "Poster2x2"},
								{2, "Poster3x3"},
								{3, "Poster4x4"}
							})
					},
					{FeatureOptionType.LayoutData_wPosterOverlap, new ControlInfo(CapabilityType.ftLayout, "PosterOverlapStatic")},
					{FeatureOptionType.LayoutData_wFoldMethod, new ControlInfo(CapabilityType.ftLayout, "FoldOption")},
					{FeatureOptionType.LayoutData_wSheetsPerSet, new ControlInfo(CapabilityType.ftLayout, "FoldMethodSpinEdit")},
					{FeatureOptionType.LayoutData__FoldMethodBookletFinishing, new ControlInfo(CapabilityType.ftLayout, "SaddleStitchStatic")},
					{FeatureOptionType.PaperSizeData_wPaperWidth, new ControlInfo(CapabilityType.ftPaperSize, "WidthStatic")},
					{FeatureOptionType.PaperSizeData_wPaperLength, new ControlInfo(CapabilityType.ftPaperSize, "HeightStatic")},
					{
						FeatureOptionType.ScalingData_bFitToPage,
						new ControlInfo(CapabilityType.ftScaling, "FitToPageStatic", null, new Dictionary<ushort, string> {{0, "Off"}, {1, "On"}})
					},
					{FeatureOptionType.ScalingData_wERRatio, new ControlInfo(CapabilityType.ftScaling, "PercentageEdit")},
					{
						FeatureOptionType.EcoPrintingData_wType,
						new ControlInfo(CapabilityType.ftEco, null, "EcoPrintingTypesCombo", new Dictionary<ushort, string>
							{
								{0, "None"},
								{1, "EcoPrinting"},
								{2, "PrinterDefault"}
							})
					},
					{FeatureOptionType.EcoPrintingData_wColorMode, ColorMode_ControlInfo},
					{FeatureOptionType.EcoPrintingData_Duplex_wDuplex, new ControlInfo(CapabilityType.ftDuplex, null)},
					{FeatureOptionType.EcoPrintingData_wTonerSave, new ControlInfo(CapabilityType.ftTonerSave, null)},
					{FeatureOptionType.EcoPrintingData_bSkipBlankPages, new ControlInfo(CapabilityType.ftSkipBlankPages, null)},
					{FeatureOptionType.EcoPrintingData_Layout_wLayoutMode, LayoutMode_ControlInfo},
					{FeatureOptionType.EcoPrintingData_Layout_wNupCount, NupCount_ControlInfo},
					{FeatureOptionType.EcoPrintingData_Layout_wNupBorder, NupBorder_ControlInfo},
					{FeatureOptionType.EcoPrintingData_Layout_wNupLayout, NupOrder_ControlInfo},
					{
						FeatureOptionType.PrintModeData_szJobName,
						new ControlInfo(CapabilityType.ftPrintMode, "JobNameComboboxLabel", "JobNameCombobox", new Dictionary<ushort, string>
							{
								{0, "JobNameComboboxDocumentName"},
								{1, "JobNameComboboxComputerName"},
								{2, "JobNameComboboxEnterName"}
							})
					},
					{
						FeatureOptionType.PrintModeData_szUserId,
						new ControlInfo(CapabilityType.ftPrintMode, "UserNameComboboxLabel", "UserNameCombobox", new Dictionary<ushort, string>
							{
								{1, "UserNameComboboxComputerName"},
								{2, "UserNameComboboxDomainLogonName"},
								{3, "UserNameComboboxEnterName"},
								{0, "UserNameComboboxLogonName"}
							})
					},
					{FeatureOptionType.PrintModeData_szPassword, new ControlInfo(CapabilityType.ftPrintMode, "PasswordStatic")},
					{FeatureOptionType.PrintModeData__szPasswordConfirm, new ControlInfo(CapabilityType.ftPrintMode, "CfrmPasswordStatic")},
					{FeatureOptionType.PrintModeData_wConfirm, new ControlInfo(CapabilityType.ftPrintMode, "ConfirmationCheckbox")},
					{FeatureOptionType.PrintModeData_bStore, new ControlInfo(CapabilityType.ftPrintMode, "StoreCheck")},
					{FeatureOptionType.PrintModeData_stDateTime, new ControlInfo(CapabilityType.ftPrintMode, "ScheduleStatic")},
					{FeatureOptionType.JobAccounting, new ControlInfo(CapabilityType.ftJobAccounting, "JobAccountingDlg")},
					{
						FeatureOptionType.JobAccounting_wPermission,
						new ControlInfo(CapabilityType.ftJobAccounting, "PermissionStatic", null, new Dictionary<ushort, string>
							{
								{0, "PersonalRadio"},
								{1, "GroupRadio"}
							})
					},
					{FeatureOptionType.JobAccounting__szPasswordConfirm, new ControlInfo(CapabilityType.ftJobAccounting, "PasswordConfirmStatic")},
					{FeatureOptionType.JobAccounting_szPassword, new ControlInfo(CapabilityType.ftJobAccounting, "PasswordStatic")},
					{FeatureOptionType.JobAccounting_szPinCode, new ControlInfo(CapabilityType.ftJobAccounting, "PinCodeEditboxLabel")},
					{FeatureOptionType.JobAccounting_wEncryption, new ControlInfo(CapabilityType.ftJobAccounting, "EncryptCheck", null, new Dictionary<ushort, string> {{0, "Off"}, {1, "On"}})},
					{
						FeatureOptionType.JobAccounting_szUserId,
						new ControlInfo(CapabilityType.ftJobAccounting, "UserNameComboboxLabel", "UserNameCombobox", new Dictionary<ushort, string>
							{
								{2, "UserNameComboboxComputerName"},
								{3, "UserNameComboboxDomainLogonName"},
								{0, "UserNameComboboxEnterName"},
								{1, "UserNameComboboxLogonName"}
							})
					},
					{
						FeatureOptionType.JobAccounting_wConfirm,
						new ControlInfo(CapabilityType.ftJobAccounting, string.Empty, "ConfirmationComboboxJobAccounting", new Dictionary<ushort, string>
							{
								{0, "NotConfirm"},
								{1, "Always"},
								{2, "ForColorOnly"}
							})
					},
					{FeatureOptionType.JobAccounting_szPinCode2, new ControlInfo(CapabilityType.ftJobAccounting, "PinCode2EditboxLabel")},
					{FeatureOptionType.JobAccounting__szPinCode2Confirm, new ControlInfo(CapabilityType.ftJobAccounting, "PinCode2ConfirmEditboxLabel")},
					{FeatureOptionType.JobAccounting_IdEncryption, new ControlInfo(CapabilityType.ftJobAccounting, "IdEncryptionCheckbox", null, new Dictionary<ushort, string> {{0, "Off"}, {1, "On"}})},
					{FeatureOptionType.JobAccounting_PinCodeEncryption, new ControlInfo(CapabilityType.ftJobAccounting, "PinCodeEncryptionCheckbox", null, new Dictionary<ushort, string> {{0, "Off"}, {1, "On"}})},
					{
						FeatureOptionType.QualityData_wLevel,
						new ControlInfo(CapabilityType.ftQuality, null, "LevelCombo", new Dictionary<ushort, string>
							{
								{0, "Auto"},
								{1, "Minimum"},
								{2, "Middle"},
								{3, "Maximum"}
							})
					},
					{FeatureOptionType.QualityData_bGlossy, new ControlInfo(CapabilityType.ftQuality, "GlossyCheck", null, new Dictionary<ushort, string> {{0, "Off"}, {1, "On"}})},
					{FeatureOptionType.PreviewLayout, new ControlInfo(CapabilityType.ftPreviewLayout, null)}
				};

		/// <summary>
		/// Cache for IsRTL. It is null until the first read asks the handler, and the answer is
		/// kept from then on.
		/// </summary>
		private bool? _isRTL;

		#endregion Private_Fields

		#region Constructors

		/// <summary>
		/// Used only by Instance. It leaves featureHandler null.
		/// </summary>
		private LangService()
		{
		}

		/// <summary>
		/// The handler given here backs every lookup in this object. A null handler is accepted;
		/// the methods that check for it then return their fallbacks and the rest fail on use.
		/// </summary>
		internal LangService(FeatureHandlerService featureHandler)
		{
			this.featureHandler = featureHandler;
		}

		#endregion Constructors

		#region Public_Properties

		/// <summary>
		/// Built on first read with the private constructor, so the shared instance has no handler:
		/// its labels come back null and its string lookups return raw keywords or ids.
		/// </summary>
		public static LangService Instance
		{
			get { return LangService._Instance ?? (LangService._Instance = new LangService()); }
		}

		#endregion Public_Properties

		#region Public_Methods

		/// <summary>
		/// Resolves the option's capability, letting a table entry's CapType win, and passes it
		/// with a control id to GetControlLocalizedString. Without a handler the result is null.
		/// </summary>
		public string GetLabelText(FeatureOptionType type)
		{
			string res = null;
			switch (type)
			{
				// Rotation has no table entry, so its label is fixed to the RotateCheck control of
				// the mapped capability.
				case FeatureOptionType.OrientationData_wRotate:
				{
					if (this.featureHandler != null)
					{
						var control = DataToOptionMapping.GetCapabilityType(type);

						ControlInfo controlInfo = Helpers.FindObject(ControlIdByFeatureOptions, type);
						if (controlInfo != null)
							control = controlInfo.CapType;

						return this.GetControlLocalizedString(control, "RotateCheck");
					}
				}
					break;
				default :
				{
					// A null control id, for an option absent from the table or an entry with no
					// label control, makes GetControlLocalizedString fall back to the feature's
					// own name.
					if (this.featureHandler != null)
					{
						var control = DataToOptionMapping.GetCapabilityType(type);

						ControlInfo controlInfo = Helpers.FindObject(ControlIdByFeatureOptions, type);
						if (controlInfo != null)
							control = controlInfo.CapType;

						return this.GetControlLocalizedString(control, controlInfo != null ? controlInfo.LabelControlId : null);
					}
				}
					break;
			}

			return res;
		}

		/// <summary>
		/// Follows the same capability and control resolution as GetLabelText but returns a ToolTip
		/// from a FeatureDescriptor. Without a handler it returns null.
		/// </summary>
		public string GetControlTooltip(FeatureOptionType type)
		{
			string res = null;
			switch (type)
			{
				case FeatureOptionType.OrientationData_wRotate:
				{
					if (this.featureHandler != null)
					{
						var control = DataToOptionMapping.GetCapabilityType(type);

						ControlInfo controlInfo = Helpers.FindObject(ControlIdByFeatureOptions, type);
						if (controlInfo != null)
							control = controlInfo.CapType;

						var fetureDescriptor = new FeatureService.FeatureDescriptor(this.featureHandler, control);
						var controlDescriptor = fetureDescriptor.GetControlDesc("RotateCheck");
						return controlDescriptor.ToolTip;
					}
				}
					break;
				default:
				{
					if (this.featureHandler != null)
					{
						var control = DataToOptionMapping.GetCapabilityType(type);

						ControlInfo controlInfo = Helpers.FindObject(ControlIdByFeatureOptions, type);
						if (controlInfo != null)
							control = controlInfo.CapType;

						// A table entry such as the eco printing type one has no label control;
						// the tooltip then comes from the feature descriptor as a whole.
						string controlId = controlInfo != null ? controlInfo.LabelControlId : null;

						var fetureDescriptor = new FeatureService.FeatureDescriptor(this.featureHandler, control);
						if (controlId == null)
							return fetureDescriptor.GetFeatureDesc().ToolTip;

						var controlDescriptor = fetureDescriptor.GetControlDesc(controlId);
						return controlDescriptor.ToolTip;
					}
				}
					break;
			}

			return res;
		}

		/// <summary>
		/// Unlike the one-argument overload, the control is named by the caller through cntr, and
		/// only the capability is resolved here. The table's label id is not consulted.
		/// </summary>
		public string GetControlLabelTooltip(FeatureOptionType type, string cntr)
		{
			string res = null;
			if (this.featureHandler != null)
			{
				var control = DataToOptionMapping.GetCapabilityType(type);

				ControlInfo controlInfo = Helpers.FindObject(ControlIdByFeatureOptions, type);
				if (controlInfo != null)
					control = controlInfo.CapType;

				var fetureDescriptor = new FeatureService.FeatureDescriptor(this.featureHandler, control);

				return fetureDescriptor.GetControlDesc(cntr).ToolTip;
			}

			return res;

		}

		/// <summary>
		/// Wraps the current handler for the given capability with no null check, so on the
		/// Instance singleton the descriptor receives a null handler.
		/// </summary>
		public FeatureService.FeatureDescriptor GetFetureDescriptor(CapabilityType tp)
		{
			return new FeatureService.FeatureDescriptor(this.featureHandler, tp);
		}

		/// <summary>
		/// For the layout options listed in the switch, the tooltip is read from the static caption
		/// control beside the value control, using only the mapped capability (for layout mode that
		/// is TypeStatic rather than the table's TypeCombo). Without a handler these cases return
		/// null. Other options defer to GetControlTooltip.
		/// </summary>
		public string GetControlLabelTooltip(FeatureOptionType type)
		{
			string res = null;
			switch (type)
			{
				case FeatureOptionType.LayoutData_wNupBorder:
					if (this.featureHandler != null)
					{
						var control = DataToOptionMapping.GetCapabilityType(type);

						const string controlId = "PrintPageBorderStatic";
						var fetureDescriptor = new FeatureService.FeatureDescriptor(this.featureHandler, control);
						var controlDescriptor = fetureDescriptor.GetControlDesc(controlId);

						return controlDescriptor.ToolTip;
					}
					break;
				case FeatureOptionType.LayoutData_wPosterCount:
					if (this.featureHandler != null)
					{
						var control = DataToOptionMapping.GetCapabilityType(type);

						const string controlId = "PagesLayoutStatic";
						var fetureDescriptor = new FeatureService.FeatureDescriptor(this.featureHandler, control);
						var controlDescriptor = fetureDescriptor.GetControlDesc(controlId);

						return controlDescriptor.ToolTip;
					}
					break;
				case FeatureOptionType.LayoutData_wPosterOverlap:
					if (this.featureHandler != null)
					{
						var control = DataToOptionMapping.GetCapabilityType(type);

						const string controlId = "PosterOverlapStatic";
						var fetureDescriptor = new FeatureService.FeatureDescriptor(this.featureHandler, control);
						var controlDescriptor = fetureDescriptor.GetControlDesc(controlId);

						return controlDescriptor.ToolTip;
					}
					break;
				case FeatureOptionType.LayoutData_wNupLayout:
					if (this.featureHandler != null)
					{
						var control = DataToOptionMapping.GetCapabilityType(type);

						const string controlId = "PageOrderStatic";
						var fetureDescriptor = new FeatureService.FeatureDescriptor(this.featureHandler, control);
						var controlDescriptor = fetureDescriptor.GetControlDesc(controlId);
						return controlDescriptor.ToolTip;
					}
					break;
				case FeatureOptionType.LayoutData_wLayoutMode:
					if (this.featureHandler != null)
					{
						var control = DataToOptionMapping.GetCapabilityType(type);

						const string controlId = "TypeStatic";
						var fetureDescriptor = new FeatureService.FeatureDescriptor(this.featureHandler, control);
						var controlDescriptor = fetureDescriptor.GetControlDesc(controlId);
						return controlDescriptor.ToolTip;
					}


					break;
				case FeatureOptionType.LayoutData_wNupCount:
					if (this.featureHandler != null)
					{
						var control = DataToOptionMapping.GetCapabilityType(type);

						const string controlId = "PagesPSideStatic";
						var fetureDescriptor = new FeatureService.FeatureDescriptor(this.featureHandler, control);
						var controlDescriptor = fetureDescriptor.GetControlDesc(controlId);
						return controlDescriptor.ToolTip;
					}
					break;
				// Fixed English text, not taken from the localization data.
				case FeatureOptionType.PrintModeData_wHoldMode:
					res = "Secure print";
					break;
					//Others...
				default:
					return this.GetControlTooltip(type);
			}

			return res;
		}


		/// <summary>
		/// Tool Tip label value for Otions/Control.
		/// </summary>
		public string GetControlItemTooltip(FeatureOptionType type, object value)
		{
			// Returns the tooltip for one item of an option, chosen by value where the option has
			// named items, otherwise the option-level tooltip; null without a handler.
			string res = null;
			switch (type)
			{
				case FeatureOptionType.OrientationData_wOrientation:
				{
					if (this.featureHandler != null)
					{
						var control = DataToOptionMapping.GetCapabilityType(type);

						ControlInfo controlInfo = Helpers.FindObject(ControlIdByFeatureOptions, type);
						if (controlInfo != null)
							control = controlInfo.CapType;

						// The value selects the item control: a value equal to DMORIENT_LANDSCAPE
						// gives "Landscape", and any other value gives "Portrait".
						var item = Convert.ToInt32(value) == DevModeDef.DMORIENT_LANDSCAPE ? "Landscape" : "Portrait";

						var fetureDescriptor = new FeatureService.FeatureDescriptor(this.featureHandler, control);
						var controlDescriptor = fetureDescriptor.GetControlDesc(item);
						return controlDescriptor.ToolTip;
					}
				}
					break;
				case FeatureOptionType.ColorModeData_wColorMode:
				case FeatureOptionType.EcoPrintingData_wColorMode:
				{
					if (this.featureHandler != null)
					{
						// Both colour-mode options resolve through the plain ColorModeData entry,
						// so eco colour mode shows the same tooltips. A value equal to
						// ColorMode.Color picks "Color", anything else "Grayscale".
						var control = DataToOptionMapping.GetCapabilityType(FeatureOptionType.ColorModeData_wColorMode);

						ControlInfo controlInfo = Helpers.FindObject(ControlIdByFeatureOptions, FeatureOptionType.ColorModeData_wColorMode);
						if (controlInfo != null)
							control = controlInfo.CapType;

						var item = Convert.ToInt32(value) == (int)DevModeDef.ColorMode.Color ? "Color" : "Grayscale";

						var fetureDescriptor = new FeatureService.FeatureDescriptor(this.featureHandler, control);
						var controlDescriptor = fetureDescriptor.GetControlDesc(item);
						return controlDescriptor.ToolTip;
					}
				}
					break;


				case FeatureOptionType.DuplexData_wDuplex: // fallthrough
				case FeatureOptionType.DuplexManualData_wDuplex: // fallthrough
				case FeatureOptionType.EcoPrintingData_Duplex_wDuplex:
		        {
				    if (this.featureHandler != null)
				    {
					    // Eco duplex is looked up as plain duplex. The value is sent as a
					    // "VALUE=n" argument, e.g. "VALUE=1" for 1, to find the item keyword,
					    // which is then localized under the capability's name.
					    var control = DataToOptionMapping.GetCapabilityType(type == FeatureOptionType.EcoPrintingData_Duplex_wDuplex ? FeatureOptionType.DuplexData_wDuplex : type);
					    var arg = string.Format("{0}={1}", "VALUE", value.ToString());
					    string keyword = this.featureHandler.GetCapabilityItemKeyword(control, arg);
					    return this.GetLocalizedString(this.featureHandler.GetCapabilityName(control), keyword);
				    }
		        }
			        break;

				// Reverse duplex shares the default path: the tooltip of the table's label
				// control, or the feature tooltip when the entry has none.
				case FeatureOptionType.DuplexData_wReverse:
				default:
				{
					if (this.featureHandler != null)
					{
						var control = DataToOptionMapping.GetCapabilityType(type);

						ControlInfo controlInfo = Helpers.FindObject(ControlIdByFeatureOptions, type);
						if (controlInfo != null)
							control = controlInfo.CapType;

						string controlId = controlInfo != null ? controlInfo.LabelControlId : null;

						var fetureDescriptor = new FeatureService.FeatureDescriptor(this.featureHandler, control);
						if (controlId == null)
							return fetureDescriptor.GetFeatureDesc().ToolTip;

						var controlDescriptor = fetureDescriptor.GetControlDesc(controlId);
						return controlDescriptor.ToolTip;
					}
				}
					break;
			}

			return res;
		}

		public AboutLogoInfo GetAboutLogoInfo()
		{
			// Gathers the about-box texts from the about-logo and about-info features. It
			// dereferences featureHandler without a check, so it needs a handler.
			var fetureDescriptor = new FeatureService.FeatureDescriptor(this.featureHandler, CapabilityType.ftAboutLogo);

			var descPrinterModel = fetureDescriptor.GetControlDesc("PrinterModel");
			var descOemName = fetureDescriptor.GetControlDesc("OemName");
			var aboutInfoDescriptor = new FeatureService.FeatureDescriptor(this.featureHandler, CapabilityType.ftAboutInfo);
			var descAboutCopyright = aboutInfoDescriptor.GetControlDesc("AboutCopyright");

			string driverVersion = null;
			string buildDate = null;
			// In separated mode the version and build date come from the entry assembly and its
			// linker timestamp, formatted as yyyy.MM.dd; otherwise they are the texts of the
			// about-info controls.
			if (this.featureHandler.IsSeparated())
			{
				var assembly = Assembly.GetEntryAssembly();
				driverVersion = assembly.GetName().Version.ToString();
				var linkTime = Helpers.RetrieveLinkerTimestamp(assembly.Location);
				buildDate = linkTime.ToString("yyyy.MM.dd");
			}
			else
			{	
				var descAboutDriverVersion = aboutInfoDescriptor.GetControlDesc("AboutDriverVersion");
				var descAboutBuildtDate = aboutInfoDescriptor.GetControlDesc("AboutBuildDate");
				driverVersion = descAboutDriverVersion.Text;
				buildDate = descAboutBuildtDate.Text;
			}

			// The printer type is the PRINTERTYPE attribute of the about-logo capability,
			// localized under that capability's name. The last AboutLogoInfo argument is passed as
			// null.
			var printerType = this.GetLocalizedString(this.featureHandler.GetCapabilityName(CapabilityType.ftAboutLogo),
			                                          this.featureHandler.GetCapabilityAttribute(
				                                          CapabilityType.ftAboutLogo, "PRINTERTYPE"));
			return new AboutLogoInfo(descPrinterModel.Text, descOemName.Text,
			                         driverVersion,
			                         descAboutCopyright.Text, buildDate, printerType, null);
		}

		public AfonPassworEnterStrings GetAfonPassworEnterStrings()
		{
			// Fills the password-entry dialog strings from the eco feature. Control texts come
			// from control descriptors and error texts through the two-step GetLocalizedMessage;
			// the button title reuses the dialog title.
			AfonPassworEnterStrings res = new AfonPassworEnterStrings();
			var featureDescriptor = new FeatureService.FeatureDescriptor(this.featureHandler, CapabilityType.ftEco);
			var controlDescriptor = featureDescriptor.GetControlDesc("PasswordDialog");
			res.Title = controlDescriptor.Text;

			controlDescriptor = featureDescriptor.GetControlDesc("PasswordDialogGroup");
			res.Label = controlDescriptor.Text;

			res.PwdLengthErrorTitle = this.GetLocalizedMessage(CapabilityType.ftEco, "PasswordDialogMessageTitle");
			res.PwdLengthErrorMessage = this.GetLocalizedMessage(CapabilityType.ftEco, "PasswordDialogMessageText");
			res.PwdWrongErrorTitle = this.GetLocalizedMessage(CapabilityType.ftEco, "WrongPasswordDialogMessageTitle");
			res.PwdWrongErrorMessage = this.GetLocalizedMessage(CapabilityType.ftEco, "WrongPasswordDialogMessageText");

			controlDescriptor = featureDescriptor.GetControlDesc("PasswordButton");
			res.PwdBtnText = controlDescriptor.Text;
			res.PwdBtnTitle = res.Title;

			return res;
		}

		public AboutServiceInfo GetAboutServiceInfo()
		{
			// Finds the current service code as the VALUE attribute of the
			// CONFIG=BuySuppliesWebLink item. That code's keyword and URL attribute give the promo
			// label and link, and the first different code in the option set gives the alternate
			// service label and link.
			var fetureDescriptor = new FeatureService.FeatureDescriptor(this.featureHandler, CapabilityType.ftAboutService);
			var controlDescriptor = fetureDescriptor.GetFeatureDesc();

			var serviceFneCodes = this.featureHandler.GetSetForOption(fetureDescriptor.Type);
			const string srvModelString = "CONFIG=BuySuppliesWebLink";
			const string value = "VALUE";
			string promoLabelString = null;
			string promoWebLink = null;
			string srvModelLabelString = null;
			string srvModelWebLink = null;
			var currentServiceFneCodeString =
				this.featureHandler.GetCapabilityItemAttribute(fetureDescriptor.Type, srvModelString, value);
			string currentServiceKeyword =
				this.featureHandler.GetCapabilityItemKeyword(fetureDescriptor.Type,
				                                             string.Format("{0}={1}", value, currentServiceFneCodeString));
			const string url = "URL";
			string urlId = this.featureHandler.GetCapabilityItemAttribute(fetureDescriptor.Type,
			                                                              string.Format("{0}={1}", value,
			                                                                             currentServiceFneCodeString), url);
			// The URL attribute id is localized into the promo link. The label is then replaced by
			// the current keyword, localized directly through the handler.
			promoWebLink = promoLabelString = this.GetLocalizedString(fetureDescriptor.Name, urlId);
			promoLabelString = this.featureHandler.GetLocalizedString(this.featureHandler.GetCapabilityName(CapabilityType.ftAboutService),
			                                                          currentServiceKeyword);
			{
				// A non-empty current code swaps the link for the handler's buy-supplies link.
				// That link is kept only when it is non-empty, so an empty one leaves the
				// localized URL in place.
				var webLink = promoWebLink;
				if (!string.IsNullOrEmpty(currentServiceFneCodeString))
					webLink = this.featureHandler.GetBuySuppliesWebLink();

				if (!string.IsNullOrEmpty(webLink))
					promoWebLink = webLink;
			}

			// Stops at the first code whose string differs from the current one. If the set is
			// empty or every code matches, the service label and link stay null.
			foreach (var codeWalker in serviceFneCodes)
			{
				if (!string.Equals(codeWalker.ToString(), currentServiceFneCodeString))
				{
					var keyword = this.featureHandler.GetCapabilityItemKeyword(fetureDescriptor.Type,
					                                                           string.Format("{0}={1}", value, codeWalker));
					srvModelLabelString = this.featureHandler.GetLocalizedString(
						this.featureHandler.GetCapabilityName(CapabilityType.ftAboutService), keyword);
					var link = this.featureHandler.GetCapabilityItemAttribute(fetureDescriptor.Type,
					                                                          string.Format("{0}={1}", value, codeWalker), url);
					srvModelWebLink = this.GetLocalizedString(fetureDescriptor.Name, link);
					break;
				}
			}
			return new AboutServiceInfo(controlDescriptor.Text, srvModelLabelString, srvModelWebLink, promoLabelString,
			                            promoWebLink);
		}

		/// <summary>
		/// Password description (User Name included) for error J.A. message.
		/// </summary>
		/// <param name="type">FeatureOptionType</param>
		/// <param name="isAlphanum">Is Alphanumeric.</param>
		/// <param name="isAlphanumExtended">Is Alphanumeric Extended.</param>
		/// <param name="isInterval">Is Integer Interval.</param>
		/// <returns>Restriction description.</returns>
		public string GetStringRestrictionComment(
			FeatureOptionType type,
			bool isAlphanum,
			bool isAlphanumExtended,
			bool isInterval)
    		{
    			// Stays empty unless the option maps to job accounting or print mode, since only
    			// those two branches fetch a control text.
    			string res = string.Empty;
    			var ctPasswordRestriction = DataToOptionMapping.GetCapabilityType(type);
    
    			var featureDescriptor = new FeatureService.FeatureDescriptor(this.featureHandler, ctPasswordRestriction);
    			if (ctPasswordRestriction == CapabilityType.ftJobAccounting)
    			{
    				string keyword = null;
    				// Digit-only input takes the Digit keys, plain alphanumeric the base keys, and
    				// extended alphanumeric the AplhanumericExtended keys. A fixed length
    				// (isInterval false) adds Alt. For example, alphanumeric, not extended and
    				// fixed length gives PasswordInfoStaticAlt.
    				if (!isAlphanum)
    				{
    					keyword = isInterval ? "PasswordInfoStaticDigit" : "PasswordInfoStaticDigitAlt";
    				}
    				else if (!isAlphanumExtended)
    				{
    					keyword = isInterval ? "PasswordInfoStatic" : "PasswordInfoStaticAlt";
    				}
    				else
    				{
    					keyword = isInterval
    						          ? "PasswordInfoStaticAplhanumericExtended"
    						          : "PasswordInfoStaticAplhanumericExtendedAlt";
    				}
    
    
    				var controlDescriptor = featureDescriptor.GetControlDesc(keyword);
    				res = controlDescriptor.Text;
    			}
    			else if (ctPasswordRestriction == CapabilityType.ftPrintMode)
    			{
    				string keyword = null;
    				// Print mode pairs the Alt keys with isInterval true, unlike the
    				// job-accounting keys above. For example, digits only with a length range
    				// gives PasswordInfoStaticAlt, and extended alphanumeric with a fixed length
    				// gives PasswordInfoAlphaNumExtStatic.
    				if (isInterval)
    				{
    					keyword = isAlphanum
    						          ? (isAlphanumExtended ? "PasswordInfoAlphaNumExtStaticAlt" : "PasswordInfoAlphaNumStaticAlt")
    						          : "PasswordInfoStaticAlt";
    				}
    				else
    				{
    					keyword = isAlphanum
    						          ? (isAlphanumExtended ? "PasswordInfoAlphaNumExtStatic" : "PasswordInfoAlphaNumStatic")
    						          : "PasswordInfoStatic";
    				}
    
    				var controlDescriptor = featureDescriptor.GetControlDesc(keyword);
    				res = controlDescriptor.Text;
    			}
    
    			// The text passes through Helpers.ToCSharpFormat with "%d", the same step the
    			// error-message methods take before string.Format.
    			res = Helpers.ToCSharpFormat(res, "%d", "");
    
    			return res;
    		}


    /// <summary>
    /// J.A. error message.
    /// </summary>
	public Tuple<string, string> GetJAUserIDErrorMessage(
		FeatureOptionType type,
		bool mAlphanumericExtended,
		int mUserNameLengthMin,
		int mUserNameLengthMax,
		int mUserNameWithoutDomainLengthMax,
		int mUserNameDomainLengthMin,
		int mUserNameDomainLengthMax)
	{
		// Domain-id messages are used when the domain length has a range (max above min), pin-code
		// messages when it is fixed. Inside each branch, the interval keys apply when the other
		// length has a range and the plain keys when max equals min. A domain max below its min
		// skips both branches and returns two nulls.
		string featureID = this.featureHandler.GetCapabilityName(DataToOptionMapping.GetCapabilityType(type));
		string messageText = null;
		string messageTitle = null;

		if (mUserNameDomainLengthMax > mUserNameDomainLengthMin)
		{
			if (mUserNameWithoutDomainLengthMax > mUserNameLengthMin)
			{
				messageText = this.GetLocalizedMessage(featureID,
				                                       "ErrorMessageTextDomainIdRestrictionAlphanumericExtendedInterval");
				messageTitle =
					 this.GetLocalizedMessage(featureID, "ErrorMessageTitleDomainIdRestrictionAlphanumericExtendedInterval");
			}
			else if (mUserNameWithoutDomainLengthMax == mUserNameLengthMin)
			{
				messageText = this.GetLocalizedMessage(featureID, "ErrorMessageTextDomainIdRestrictionAlphanumericExtended");
				messageTitle =
					 this.GetLocalizedMessage(featureID, "ErrorMessageTitleDomainIdRestrictionAlphanumericExtended");
			}

			// The domain case fills four numbers in order: domain min, domain max, name min, then
			// name-without-domain max. For example 1, 15, 3, 20 would read as a 1–15 domain and a
			// 3–20 name.
			messageText = string.Format(Helpers.ToCSharpFormat(messageText, "%d", ""), mUserNameDomainLengthMin,
			                            mUserNameDomainLengthMax, mUserNameLengthMin, mUserNameWithoutDomainLengthMax);
		}
		else if (mUserNameDomainLengthMax == mUserNameDomainLengthMin)
		{
			if (mUserNameLengthMax > mUserNameLengthMin)
			{
				messageText = this.GetLocalizedMessage(featureID,
				                                       "ErrorMessageTextPinCodeRestrictionAlphanumericExtendedInterval");
				messageTitle =
					GetLocalizedMessage(featureID, "ErrorMessageTitlePinCodeRestrictionAlphanumericExtendedInterval");
			}
			else if (mUserNameLengthMax == mUserNameLengthMin)
			{
				messageText = this.GetLocalizedMessage(featureID, "ErrorMessageTextPinCodeRestrictionAlphanumericExtended");
				messageTitle = GetLocalizedMessage(featureID, "ErrorMessageTitlePinCodeRestrictionAlphanumericExtended");
			}
			// The fixed-domain case fills only the overall name min and max.
			messageText = string.Format(Helpers.ToCSharpFormat(messageText, "%d", ""), mUserNameLengthMin,
			                            mUserNameLengthMax);
		}
		return new Tuple<string, string>(messageTitle, messageText);
	}

		public Tuple<string, string> GetJAErrorMessage(
			FeatureOptionType type,
			bool isAlphanumericExtended,
			bool isAlphanumeric,
			int lengthMin,
			int lengthMax,
			int withoutDomainLengthMax,
			int domainLengthMin,
			int domainLengthMax)
		{
			// Follows the same split as GetJAUserIDErrorMessage, but the keys are built by
			// GetJAErrorMessageKeyword. A domain range forces isDomain and isAlphanumeric to true,
			// with isInterval from withoutDomainLengthMax > lengthMin. A fixed domain uses the
			// caller's alphanumeric flag and lengthMax > lengthMin. A domain max below its min
			// returns two nulls.
			string featureID = this.featureHandler.GetCapabilityName(DataToOptionMapping.GetCapabilityType(type));
			string messageText = null;
			string messageTitle = null;

		if (domainLengthMax > domainLengthMin)
		{
			bool isInterval = withoutDomainLengthMax > lengthMin;
			string keyText = GetJAErrorMessageKeyword(type, true, true, isAlphanumericExtended, isInterval, false);
			string keyTitle = GetJAErrorMessageKeyword(type, true, true, isAlphanumericExtended, isInterval, true);
			messageText = GetLocalizedMessage(featureID, keyText);
			messageTitle = GetLocalizedMessage(featureID, keyTitle);
			// Placeholders receive domain min, domain max, name min and name-without-domain max,
			// in that order.
			messageText = string.Format(Helpers.ToCSharpFormat(messageText, "%d", ""), domainLengthMin, domainLengthMax, lengthMin, withoutDomainLengthMax);
		}
		else if (domainLengthMax == domainLengthMin)
		{
			bool isInterval = lengthMax > lengthMin;
			string keyText = GetJAErrorMessageKeyword(type, false, isAlphanumeric, isAlphanumericExtended, isInterval, false);
			string keyTitle = GetJAErrorMessageKeyword(type, false, isAlphanumeric, isAlphanumericExtended, isInterval, true);
			messageText = GetLocalizedMessage(featureID, keyText);
			messageTitle = GetLocalizedMessage(featureID, keyTitle);
			// Only the overall min and max are formatted here, e.g. 4 and 8 for a length of four
			// to eight.
			messageText = string.Format(Helpers.ToCSharpFormat(messageText, "%d", ""), lengthMin, lengthMax);
		}

		return new Tuple<string, string>(messageTitle, messageText);
	}

		private static string GetJAErrorMessageKeyword(
			FeatureOptionType type,
			bool isDomain,
			bool isAlphanumeric,
			bool isAlphanumericExtended,
			bool isInterval,
			bool isTitle)
		{
			// For the job-accounting password the key is Message, then Title or Text, then
			// AlphanumericExtended, empty or Digit, then empty or Alt. The extended flag counts
			// only when isAlphanumeric is true, so digits with extended set still give Digit.
			// Example: a fixed-length alphanumeric title is MessageTitleAlt.
			if (type == FeatureOptionType.JobAccounting_szPassword)
			{
				return string.Format("Message{0}{1}{2}",
				                     isTitle ? "Title" : "Text",
				                     isAlphanumeric && isAlphanumericExtended ? "AlphanumericExtended" : (isAlphanumeric ? "" : "Digit"),
				                     isInterval ? "" : "Alt");
			}
			else
			{
				// Other options build ErrorMessage, Title or Text, a property part, Restriction,
				// the character class, then Interval or nothing. The property part is DomainId
				// when isDomain, PinCode2 for the second pin, PinCode for both the pin code and
				// the user id, and empty otherwise. Example: text for a non-domain numeric pin
				// code with a range is ErrorMessageTextPinCodeRestrictionNumericInterval.
				var propertyItemString = isDomain ? "DomainId" : (type == FeatureOptionType.JobAccounting_szPinCode2 ? "PinCode2" : (type == FeatureOptionType.JobAccounting_szPinCode ? "PinCode" : (type == FeatureOptionType.JobAccounting_szUserId ? "PinCode" : "")));
				return string.Format("ErrorMessage{0}{1}Restriction{2}{3}",
				                     isTitle ? "Title" : "Text",
				                     propertyItemString,
				                     isAlphanumeric && isAlphanumericExtended
					                     ? "AlphanumericExtended"
					                     : (isAlphanumeric ? "Alphanumeric" : "Numeric"),
				                     isInterval ? "Interval" : "");
			}
		}

		/// <summary>
		/// J.A. error message.
		/// </summary>
		public Tuple<string, string> GetPasswordErrorMessage(
			FeatureOptionType type,
			bool mAlphanumericExtended,
			bool mIsPasswordAlphanumeric,
			int mPasswordLengthMin,
			int mPasswordLengthMax)
		{
			// Job accounting uses one key family, with Alt marking a fixed length. Every other
			// capability uses MessageText2 keys for a length range, the MessageText keys for a
			// fixed length, and MessageTitle for every title.
			var ctPasswordRestriction = DataToOptionMapping.GetCapabilityType(type);
			string featureID = this.featureHandler.GetCapabilityName(ctPasswordRestriction);
			string messageText = null;
			string messageTitle = null;
			string messageTextAlphanumericExtended;
			string messageTextAlphanumeric;
			string messageTextDigit;
			string messageTitleAlphanumericExtended;
			string messageTitleAlphanumeric;
			string messageTitleDigit;

			string messageTextAlphanumericExtendedAlt;
			string messageTextAlt;
			string messageTextDigitAlt;
			string messageTitleAlphanumericExtendedAlt;
			string messageTitleAlt;
			string messageTitleDigitAlt;

			if (ctPasswordRestriction == CapabilityType.ftJobAccounting)
			{
				messageTextAlphanumericExtended = "MessageTextAlphanumericExtended";
				messageTextAlphanumeric = "MessageText";
				messageTextDigit = "MessageTextDigit";
				messageTitleAlphanumericExtended = "MessageTitleAlphanumericExtended";
				messageTitleAlphanumeric = "MessageTitle";
				messageTitleDigit = "MessageTitleDigit";

				messageTextAlphanumericExtendedAlt = "MessageTextAlphanumericExtendedAlt";
				messageTextAlt = "MessageTextAlt";
				messageTextDigitAlt = "MessageTextDigitAlt";
				messageTitleAlphanumericExtendedAlt = "MessageTitleAlphanumericExtendedAlt";
				messageTitleAlt = "MessageTitleAlt";
				messageTitleDigitAlt = "MessageTitleDigitAlt";
			}
			else
			{
				messageTextAlphanumericExtended = "MessageText2AlphanumericExtended";
				messageTextAlphanumeric = "MessageText2Alphanumeric";
				messageTextDigit = "MessageText2";
				messageTitleAlphanumericExtended = "MessageTitle";
				messageTitleAlphanumeric = "MessageTitle";
				messageTitleDigit = "MessageTitle";

				messageTextAlphanumericExtendedAlt = "MessageTextAlphanumericExtended";
				messageTextAlt = "MessageTextAlphanumeric";
				messageTextDigitAlt = "MessageText";
				messageTitleAlphanumericExtendedAlt = "MessageTitle";
				messageTitleAlt = "MessageTitle";
				messageTitleDigitAlt = "MessageTitle";
			}

			// A length range selects the first key set and equal min and max the Alt set. A min
			// above its max selects neither, leaving the title null.
			if (mPasswordLengthMax > mPasswordLengthMin)
			{
				messageText = mIsPasswordAlphanumeric
									  ? (mAlphanumericExtended ? this.GetLocalizedMessage(featureID, messageTextAlphanumericExtended) : this.GetLocalizedMessage(featureID, messageTextAlphanumeric))
					  : this.GetLocalizedMessage(featureID, messageTextDigit);
				messageTitle = mIsPasswordAlphanumeric
					                ? (mAlphanumericExtended
						                   ? this.GetLocalizedMessage(featureID, messageTitleAlphanumericExtended)
						                   : this.GetLocalizedMessage(featureID, messageTitleAlphanumeric))
					                : this.GetLocalizedMessage(featureID, messageTitleDigit);
			}
			else if (mPasswordLengthMax == mPasswordLengthMin)
			{
				messageText = mIsPasswordAlphanumeric
									  ? (mAlphanumericExtended ? this.GetLocalizedMessage(featureID, messageTextAlphanumericExtendedAlt) : this.GetLocalizedMessage(featureID, messageTextAlt))
					  : this.GetLocalizedMessage(featureID, messageTextDigitAlt);
				messageTitle = mIsPasswordAlphanumeric
					                ? (mAlphanumericExtended
						                   ? this.GetLocalizedMessage(featureID, messageTitleAlphanumericExtendedAlt)
						                   : this.GetLocalizedMessage(featureID, messageTitleAlt))
					                : this.GetLocalizedMessage(featureID, messageTitleDigitAlt);
			}

			// Min then max fill the placeholders, e.g. 4 and 8.
			messageText = string.Format(Helpers.ToCSharpFormat(messageText, "%d", ""), mPasswordLengthMin, mPasswordLengthMax);

			return new Tuple<string, string>(messageTitle, messageText);
		}
    
    		/// <summary>
    		/// Schedule error message.
    		/// </summary>
    		public Tuple<string, string> GetScheduleErrorMessage(
    			FeatureOptionType type)
    		{
    			// Returns the fixed print-time-expired title and text, looked up under the
    			// capability that the option maps to.
    			var ctPasswordRestriction = DataToOptionMapping.GetCapabilityType(type);
    			string featureID = this.featureHandler.GetCapabilityName(ctPasswordRestriction);
    			string messageText = null;
    			string messageTitle = null;
    			messageText = this.GetLocalizedMessage(featureID, "ErrorMessageTextPrintTimeExpired");
    			messageTitle = this.GetLocalizedMessage(featureID, "ErrorMessageTitlePrintTimeExpired");
    			return new Tuple<string, string>(messageTitle, messageText);
    		}

		/// <summary>
		/// J.A. error message.
		/// </summary>
		public Tuple<string, string> GetPasswordDifferErrorMessage(
			FeatureOptionType type,
			bool mIsPasswordAlphanumeric,
			bool mAlphanumericExtended)
		{
			// The text key depends only on whether the option is the second pin code. The title is
			// built by GetJAErrorMessageKeyword with isDomain and isInterval false, so the
			// job-accounting password with alphanumeric, not extended input gets MessageTitleAlt.
			var ctPasswordRestriction = DataToOptionMapping.GetCapabilityType(type);
			string featureID = this.featureHandler.GetCapabilityName(ctPasswordRestriction);
			string messageText = null;
			string messageTitle = null;
			messageText = this.GetLocalizedMessage(featureID,
			                                       type ==
			                                       FeatureOptionType.JobAccounting_szPinCode2
					? "ErrorMessageTextPinCode2Differ"
					: "ErrorMessageTextPasswordsDiffer");
			messageTitle = this.GetLocalizedMessage(featureID,
			                                        GetJAErrorMessageKeyword(type, false, mIsPasswordAlphanumeric,
			                                                                 mAlphanumericExtended, false, true));

			return new Tuple<string, string>(messageTitle, messageText);
		}

		public string GetLanguageSuffix()
		{
			// Passed straight to the handler without a null check, as is GetHeaderFooterText
			// below.
			return featureHandler.GetLanguageSuffix();
		}

		public string GetHeaderFooterText(DevModeDef.HeaderFooter hf)
		{
			return featureHandler.GetHeaderFooterText(hf);
		}

		/// <param name="featureID">
		/// ID to find group of localized strings.
		/// </param>
		/// <param name="keyword">
		/// ID to find the string.
		/// </param>
		public string GetLocalizedString(string featureID, string keyword)
		{
			// Without a handler the keyword itself comes back, which is why the null-handler paths
			// of other methods show raw keywords.
			if (featureHandler == null)
				return keyword;

			return featureHandler.GetLocalizedString(featureID, keyword);
		}

		public string GetLocalizedCapabilityItem(CapabilityType ct, ushort value)
		{
			// Sends a one-element array to GetCapabilityStrings and returns its first entry; there
			// is no handler check.
			return featureHandler.GetCapabilityStrings(ct, new ushort[1] {value})[0];
		}

		/// <param name="featureID">
		/// ID to find group of localized strings.
		/// </param>
		/// <param name="keyword">
		/// ID to find the string message.
		/// </param>
		public string GetLocalizedMessage(string featureID, string keyword)
		{
			// A two-step lookup: the handler first turns the keyword into a message id under the
			// feature, then that id is localized under the same feature. Without a handler the
			// keyword is returned unchanged.
			if (featureHandler == null)
				return keyword;

			var messageId = featureHandler.GetMessageString(featureID, keyword);
			return GetLocalizedString(featureID, messageId);
		}


		public string GetLocalizedMessage(CapabilityType capType, string keyword)
		{
			if (featureHandler == null)
				return keyword;

			// Same two steps as the string overload, with the feature name taken from the
			// capability.
			var messageId =
				featureHandler.GetMessageString(this.featureHandler.GetCapabilityName(capType), keyword);
			return GetLocalizedString(this.featureHandler.GetCapabilityName(capType), messageId);
		}

		public string GetStringForValue(FeatureOptionType type, object val)
		{
			// Runs a one-item set through GetStringsForSet and picks out the entry for val. A null
			// value returns null at once.
			if (val == null)
				return null;

			var values = new List<object> {val};
			var res = GetStringsForSet(type, values);
			return Helpers.FindObject(res, val);
		}

		public Dictionary<object, string> GetStringsForSet(FeatureOptionType type, List<object> vals)
		{
			// Maps each value to display text, keyed by the value itself. Options with special
			// formatting have their own cases. The rest try the table's hard-coded item ids, then
			// capability strings, then Convert.ToString. The ToDictionary and Add branches throw
			// on duplicate values, while the GroupBy branches keep the first text.
			if (vals == null)
				throw new ArgumentNullException("vals");

			Dictionary<object, string> res = null;
			switch (type)
			{
				case FeatureOptionType.JobAccounting_wPermission:
					res = this.GetStringsForJobAccounting_wPermission(vals);
					break;
				case FeatureOptionType.LayoutData_wFoldMethod:
					res = GetStringsForFoldMethod(vals);
					break;
				case FeatureOptionType.PrintModeData_stDateTime:
					// Shows each SystemTime by its year. The empty-text fallback borrows the
					// watermark combo's None item.
					res = vals.ToDictionary(val => val, val =>
					{
						var item = ((SystemTime)val).wYear.ToString();
						if (string.IsNullOrEmpty(item))
							item = this.GetItemLocalizedString(CapabilityType.ftWaterMark, "WatermarkCombo", "None");
						return item;
					});
					break;
				case FeatureOptionType.PaperSizeData_wPaperSize:
				case FeatureOptionType.ScalingData_FitPage_wPaperSize:
				{
					// Every value is unboxed as ushort, so values of any other type throw here.
					// The names come from one GetCapabilityStrings call and line up with vals by
					// index.
					var data = vals.Select(val => (ushort) val).ToArray();
					var paperSizeCapability = DataToOptionMapping.GetCapabilityType(FeatureOptionType.PaperSizeData_wPaperSize);
					var strs = this.featureHandler.GetCapabilityStrings(paperSizeCapability, data);
					// Custom and device papers are merged and grouped by paper size, so each size
					// keeps its first entry; they name values the capability has no string for.
					var custDictNames =
						this.featureHandler.GetCustomPapers(false).Union(this.featureHandler.GetCustomDevicePapers()).GroupBy(itm => (object) itm.wPaperSize).ToDictionary(
							group => group.Key, group => group.First());

					// Special ComboBox item - "None" for ScalingData_FitPage_wPaperSize.
					// PaperSize.Value = -1;
					res = vals.Select((val, i) => new {val, i}).ToDictionary(t => t.val, t =>
					{
						// Overrides apply in order: the edit item first, then the MinusOne value.
						// If the text is still empty, the custom paper's form name is used.
						var item = strs[t.i];
						if (object.Equals(t.val, SpecialConstants.PaperSizeCombo_EditItem))
						{
							item = this.GetItemLocalizedString(CapabilityType.ftPaperSize, "PaperSizeCombo", "EditItem");
						}

						if (object.Equals(t.val, SpecialConstants.MinusOne))
						{
							item = this.GetItemLocalizedString(CapabilityType.ftScaling, "FitToPageCombo", "None");
						}

						if (string.IsNullOrEmpty(item))
						{
							item = custDictNames.FindObject(t.val).Safely(paper => paper.szFormName);
						}
						return item;
					});
				}
					break;

				case FeatureOptionType.WaterMark_szName:
				{
					// Grouping by value collapses duplicates to the first text. The special edit
					// and image items are matched by reference: the image item takes a message
					// text, and a watermark with an empty name shows the None item.
					res = vals.GroupBy(val => val, val =>
					{
						var item = ((WatermarkData) val).szName;
						if (object.ReferenceEquals(val, SpecialConstants.WatermarkCombo_EditItem))
							item = this.GetItemLocalizedString(CapabilityType.ftWaterMark, "WatermarkCombo", "Edit");

						if (object.ReferenceEquals(val, SpecialConstants.WatermarkCombo_ImageItem))
							item = this.GetLocalizedMessage(CapabilityType.ftWaterMark, "AddImage");
						else if (string.IsNullOrEmpty(item))
							item = this.GetItemLocalizedString(CapabilityType.ftWaterMark, "WatermarkCombo", "None");


						return item;
					}).ToDictionary(group => group.Key, group => group.First());
				}
					break;

				case FeatureOptionType.OrientationData_wOrientation:
				{
					res = vals.GroupBy(val => val, val =>
					{
						// A value equal to DMORIENT_LANDSCAPE shows the Landscape control's text,
						// and every other value shows Portrait.
						return this.GetControlLocalizedString(CapabilityType.ftOrientation,
						                                      Convert.ToInt32(val) == DevModeDef.DMORIENT_LANDSCAPE ? "Landscape" : "Portrait");
					}).ToDictionary(group => group.Key, group => group.First());
				}
					break;
				case FeatureOptionType.PreviewLayout:
				{
					res = vals.ToDictionary(val => val, val =>
					{
						// Zero shows the Metric control text and any other ushort shows Inch; a
						// value that is not a ushort throws on the unboxing cast.
						return this.GetControlLocalizedString(CapabilityType.ftPreviewLayout,
						                                      Equals((ushort)val, (ushort)0) ? "Metric" : "Inch");
					});
				}
					break;

				default:
				{
					// Fallback path for all remaining options. It first tries the table's
					// hard-coded item ids, then strings from the capability, then each value's own
					// text.
					ControlInfo controlInfo = Helpers.FindObject(ControlIdByFeatureOptions, type);
					if (this.featureHandler != null)
					{
						if (controlInfo != null && controlInfo.ItemIds != null)
						{
							CapabilityType capType = controlInfo.CapType;
							// Each value must be a ushort whose item id localizes to non-null
							// text. If any single value fails, the whole hard-coded result is
							// discarded and the capability path below is tried.
							var dictItemsWithHardCodedLables = vals.ToDictionary<object, object, string>(val => val, val =>
		                    {									
								if (val == null)
									return null;

								var number = val as ushort?;
								if (number == null)
									return null;

			                    var itemId = controlInfo.ItemIds.FindObject((ushort) number);
			                    return this.GetItemLocalizedString(capType, controlInfo.ItemsControlId, itemId);

		                    });

							if (dictItemsWithHardCodedLables.Values.All(str => str != null))
								return dictItemsWithHardCodedLables;
						}

						// Continue with non-hard-coded strings
						var ct = DataToOptionMapping.GetCapabilityType(type);
						// A specialCapabilities entry redirects the border options to the n-up
						// border capability for their strings.
						CapabilityType? specialCapType = Helpers.FindValue(specialCapabilities, type);
						var capTypeWhereToGetControlLabel = specialCapType != null
							                                    ? specialCapType.GetValueOrDefault()
							                                    : ct;

						if (capTypeWhereToGetControlLabel != CapabilityType.ftUnknown)
						{
							// Values that are not ushort are left out of the lookup array; if none
							// remain, the capability path is skipped.
							var data =
								vals.Select(
									val => val as ushort?)
								    .Where(val => val != null)
								    .Select(
									    val => val.Value)
								    .ToArray();


							if (data.Length > 0)
							{
								var arrStrings = this.featureHandler.GetCapabilityStrings(capTypeWhereToGetControlLabel, data);

								// arrStrings follows the ushort array built above, so each ushort
								// value takes the string at its place there. Any other value maps to
								// null, and the raw-value fallback below is used.
								res = vals.ToDictionary(val => val, val => val is ushort ? arrStrings[Array.IndexOf(data, (ushort)val)] : null);

								// When the strings were redirected, each one is treated as a
								// keyword and localized again under the original capability's
								// name.
								if (capTypeWhereToGetControlLabel != ct)
								{
									// The work-around to make the localization properly.
									string featureName = this.featureHandler.GetCapabilityName(ct);
									res = res.ToDictionary(pair => pair.Key,
															pair => GetLocalizedString(featureName, pair.Value));
								}

								// Returned only when every value got a string. Otherwise all
								// values, resolved ones included, fall through to plain text.
								if (res.Values.All(str => str != null))
									return res;
							}
						}
					}

					// Last resort, and the only path when there is no handler: each value's own
					// text, e.g. ushort 3 becomes "3".
					res = vals.ToDictionary(key => key, val => Convert.ToString(val));
				}
					break;
			}

			return res;
		}

		/// <summary>
		/// Used for some item-less controls only.
		/// </summary>
		public string GetControlLocalizedString(CapabilityType capType, string controlId)
		{
			// The keyword is the feature's name when controlId is null and the control's keyword
			// otherwise. Localized text wins, then the raw keyword, then the capability name when
			// there is no keyword. Without a handler the control id comes back unchanged.
			if (featureHandler == null)
				return controlId;

			nint featureRef = featureHandler.GetFeature(capType);
			string keyword = (controlId == null) ? featureHandler.GetName(featureRef) : featureHandler.GetKeyword(featureHandler.GetControl(featureRef, controlId));
			
			if (!string.IsNullOrEmpty(keyword))
			{
				var localized = GetLocalizedString(featureHandler.GetCapabilityName(capType), keyword);
				if (!string.IsNullOrEmpty(localized))
					return localized;

				return keyword;
			}

			return featureHandler.GetCapabilityName(capType);
		}

		public string GetItemLocalizedString(CapabilityType capType, string controlId, string itemId)
		{
			if (featureHandler == null)
				return itemId;

			// With a control id the keyword comes from that control's item; with none, the item id
			// is itself the keyword. The fallbacks are localized text, then the keyword, then the
			// item id.
			string keyword = controlId != null ? featureHandler.GetKeyword(capType, controlId, itemId) : itemId;
			if (!string.IsNullOrEmpty(keyword))
			{
				var localized = GetLocalizedString(featureHandler.GetCapabilityName(capType), keyword);
				if (!string.IsNullOrEmpty(localized))
					return localized;

				return keyword;
			}

			return itemId;
		}

		public Dictionary<object, string> GetStringsForJobAccounting_wPermission(List<object> vals)
		{
			// Value 0 as a boxed ushort maps to the PersonalRadio control and anything else to
			// GroupRadio. A boxed int 0 is not equal to ushort 0, so it gets GroupRadio. The
			// keyword is localized directly through the handler, and duplicate values throw on
			// Add.
			if (vals == null)
				throw new ArgumentNullException("vals");

			var featureName = this.featureHandler.GetCapabilityName(CapabilityType.ftJobAccounting);

			var res = new Dictionary<object, string>(vals.Count);
			foreach (var val in vals)
			{
				var featureRef = featureHandler.GetFeature(CapabilityType.ftJobAccounting);
				var keyword = featureHandler.GetKeyword(featureHandler.GetControl(featureRef, Equals(val, (ushort)0) ? "PersonalRadio" : "GroupRadio"));
				res.Add(val, this.featureHandler.GetLocalizedString(featureName, keyword));
			}

			return res;
		}

		public Dictionary<object, string> GetStringsForFoldMethod(List<object> vals)
		{
			if (vals == null)
				throw new ArgumentNullException("vals");

			// Fixed English labels for the two fold values. Any value the map gives null for shows
			// its own text.
			return ConvertToStrings(vals, new Dictionary<ushort, string>
										{
											{0, "All pages"},
											{1, "Divide in to Sets"}
										});
		}

		private static Dictionary<object, string> ConvertToStrings(IEnumerable<object> vals,
		                                                            IDictionary<ushort, string> map)
		{
			// Each value is unboxed as ushort, so values of any other type throw
			// InvalidCastException; a null map result falls back to the value's ToString.
			return vals.ToDictionary(val => val, val => map.FindObject((ushort) val) ?? val.ToString());
		}

		public string GetLabelForPoster()
		{
			// Fixed English text, not taken from the localization data.
			return "Poster Printing";
		}

		private Dictionary<object, string> GetStringsForOrientationSet(List<object> vals)
		{
			// Accepts only the two orientation constants, with fixed English names. Any other
			// ushort throws ArgumentOutOfRangeException, and a value that is not a ushort throws
			// on the cast.
			var res = new Dictionary<object, string>(vals.Count);
			foreach (var val in vals)
			{
				switch ((ushort) val)
				{
					case DevModeDef.DMORIENT_LANDSCAPE:
						res.Add(val, "Landscape");
						break;
					case DevModeDef.DMORIENT_PORTRAIT:
						res.Add(val, "Portrait");
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
			return res;
		}

		#endregion Public_Methods

		#region Public_properties

		public bool IsRTL
		{
			get
			{
				// Asks the handler on the first read only and caches the answer in _isRTL, so it
				// needs a handler at that point.
				if (!_isRTL.HasValue)
				{
					_isRTL = this.featureHandler.IsRTL();
				}
				return _isRTL.Value;
			}
		}

		#endregion Public_properties

		#region Nested_Types

		/// <summary>
		/// Describes one option's controls: the capability to search, the label control, the items
		/// control and the map from raw value to item id.
		/// </summary>
		private class ControlInfo
		{
			public CapabilityType CapType;
			public string LabelControlId;
			public string ItemsControlId;
			public Dictionary<ushort, string> ItemIds;

			/// <summary>
			/// Label-only form. With no items control or item map, GetStringsForSet skips the
			/// hard-coded item path for such entries.
			/// </summary>
			public ControlInfo(CapabilityType capType, string controlId)
				: this(capType, controlId, null, null)
			{
			}

			public ControlInfo(CapabilityType capType, string labelControlId, string itemsControlId, Dictionary<ushort, string> itemIds)
			{
				CapType = capType;
				LabelControlId = labelControlId;
				ItemsControlId = itemsControlId;
				ItemIds = itemIds;
			}
		}

		#endregion Nested_Types
	}
}
