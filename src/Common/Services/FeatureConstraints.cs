/*
 * Checks a requested printer-settings change for conflicts and turns the resulting corrections and
 * reasons into tooltip text. ValidateUI has the feature handler's ValidateEx compare the old, new
 * and default DevModes into two temporary working DevModes. ValidateAdditional then applies one
 * extra color rule to the new DevMode. Device-side changes, reordered by ResortConflicts, and
 * UI-side changes become localized "feature: value" lines. GetReasonMessage turns reason codes
 * into explanation lines through the keys from GetReasonText. Every string goes through
 * GetLocalizedString, and a result equal to the key passed in is treated as a missing resource.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace TouchBasedUI.Common.Services
{
    // class contains feature constraints
    public class FeatureConstraints
    {
        /// <summary>
        /// Internal constructor, so instances are created only inside this assembly, each bound to
        /// one feature handler.
        /// </summary>
        internal FeatureConstraints(FeatureHandlerService fh)
        {
            featureHandler = fh;
        }

        /// <summary>
        /// Every method below relies on this handler for validation, DevMode creation, capability
        /// checks and localization.
        /// </summary>
        FeatureHandlerService featureHandler;

        // color mode goes first, remaining changes are appended to ui list
        private void ResortConflicts(List<CapabilityType> dmList, List<CapabilityType> uiList)
        {
            // Mutates both lists: ftColorMode is moved out of dmList, and it lands first only if
            // uiList starts empty, as it does in ValidateUI. Example: dmList [Duplex, ColorMode,
            // Nup] gives uiList [ColorMode, Duplex, Nup]. List.Remove takes out only the first
            // occurrence.
            if (dmList.Exists(ct => ct == CapabilityType.ftColorMode))
            {
                uiList.Add(CapabilityType.ftColorMode);
                dmList.Remove(CapabilityType.ftColorMode);
            }
            uiList.AddRange(dmList);
        }

        // return text for reason or empty string for unknown
        private string GetReasonText(FeatureReason fr)
        {
            // The returned strings are resource keys, not display text; callers pass them to
            // GetLocalizedString and compare the result with the same key to detect a missing
            // resource.
            switch(fr)
            {
                // Color and grayscale reasons map to the opposite action: a color conflict
                // suggests grayscale, and a grayscale conflict suggests color.
                case FeatureReason.frColor:
                    return "SetGrayscale";
                case FeatureReason.frGrayscale:
                    return "SetColor";
                case FeatureReason.frMultiple:
                    return "SwitchOffNup";
                case FeatureReason.frPoster:
                    return "SwitchOffPoster";
                case FeatureReason.frBooklet:
                    return "SwitchOffBooklet";
                case FeatureReason.frPreFormattedBooklet:
                    return "SwitchOffPreFormattedBooklet";
                case FeatureReason.frBookletDivideOnSet:
                    return "SwitchOffBookletDivideOnSet";
                case FeatureReason.frBorder:
                    return "SwitchOffBorder";
                case FeatureReason.frEnlargeReduce:
                    return "SwitchOffEnlargeReduce";
                case FeatureReason.frFitToPage:
                    return "SwitchOffFitToPage";
                case FeatureReason.frRotate90:
                    return "SwitchOffRotate90";
                case FeatureReason.frDuplex:
                    return "SwitchOffDuplex";
                // The "No" duplex reasons ask to switch the feature on, while their positive
                // counterparts ask to switch it off.
                case FeatureReason.frNoDuplex:
                    return "SwitchOnDuplex";
                case FeatureReason.frDuplexManual:
                    return "SwitchOffManualDuplex";
                case FeatureReason.frNoDuplexManual:
                    return "SwitchOnManualDuplex";
                case FeatureReason.frDuplexReverse:
                    return "SwitchOffReverseDuplex";
                case FeatureReason.frCoverPrinted:
                    return "SetCoverLessPrinted";
                case FeatureReason.frCoverBack:
                    return "ResetBackCover";
                case FeatureReason.frPaperSize:
                    return "ChangePaperSize";
                case FeatureReason.frFitPaperSize:
                    return "ChangeFitToPageSize";
                case FeatureReason.frCoverPaperSize:
                    return "ChangeCoverPageSize";
               case FeatureReason.frNonDeviceCustomPaperSize:
                   return "ChangeNonDeviceCustomPaperSize";
                case FeatureReason.frPaperType:
                    return "ChangePaperType";
                case FeatureReason.frFirstPaperType:
                    return "ChangeFirstPageType";
                case FeatureReason.frLastPaperType:
                    return "ChangeLastPageType";
                case FeatureReason.frCoverPaperType:
                    return "ChangeCoverPageType";
                case FeatureReason.frPaperSource:
                    return "ChangePaperSource";
                case FeatureReason.frFirstPaperSource:
                    return "ChangeFirstPageSource";
                case FeatureReason.frLastPaperSource:
                    return "ChangeLastPageSource";
                case FeatureReason.frCoverPaperSource:
                    return "ChangeCoverPageSource";
                // Both gray-copies reasons share one key and so produce the same message.
                case FeatureReason.frGrayCopies:
                case FeatureReason.frGrayColorCopies:
                    return "SwitchOffGrayCopies";
                case FeatureReason.frTransparencySeparator:
                    return "SwitchOffOhpSeparator";
                case FeatureReason.frTrueTypeGraphics:
                    return "SwitchOffTtGraphics";
                case FeatureReason.frTrueTypeMode:
                    return "ChangeTrueTypeMode";
                case FeatureReason.frTonerSave:
                    return "SwitchOffTonerSave";
                case FeatureReason.frCover:
                    return "SwitchOffCoverPage";
                case FeatureReason.frCopySetNumbering:
                    return "SwitchOffCopySetNumbering";
                case FeatureReason.frSorting:
                    return "SwitchOffSortOptions";
                case FeatureReason.frHolePunch:
                    return "SwitchOffHolePunching";
                case FeatureReason.frPrintHold:
                    return "ChangePrintHold";
                case FeatureReason.frPrintMode:
                    return "ChangePrintMode";
                case FeatureReason.frNonOhpPaper:
                    return "SetOhpPaper";
                case FeatureReason.frNoOutputBin:
                    return "SetOutputBin";
                case FeatureReason.frNoDuplexUnit:
                    return "SetDuplexUnit";
                case FeatureReason.frNoMpFinisher:
                    return "SetMPFinisher";
                case FeatureReason.frNoHolePuncher:
                    return "SetHolePuncher";
                case FeatureReason.frNoHDD:
                    return "SetHDD";
                case FeatureReason.frHDD:
                    return "SwitchOffHDD";
                case FeatureReason.frNoRAMDisk:
                    return "SetRAMDisk";
                case FeatureReason.frRAMDisk:
                    return "SwitchOffRAMDisk";
                case FeatureReason.frNoInternalUSBMemory:
                    return "SetInternalUSBMemory";
                case FeatureReason.frInternalUSBMemory:
                    return "SwitchOffInternalUSBMemory";
                case FeatureReason.frNoMemory:
                    return "SetMemory";
                case FeatureReason.frNetwork:
                    return "ChangeNWPort";
                case FeatureReason.frOffline:
                    return "ChangeOfflineMode";
                case FeatureReason.frOvlCreate:
                    return "CancelCreateOL";
                case FeatureReason.frDeviceOverlay:
                    return "SwitchOffDeviceOverlay";
                case FeatureReason.frPrintOrder:
                    return "SwitchOffPrintOrder";
                case FeatureReason.frFilePort:
                    return "ChangeFilePort";
                case FeatureReason.frPrintProc:
                    return "ChangePrintProc";
                case FeatureReason.frPrintDirect:
                    return "ChangePrintDirect";
                case FeatureReason.frPrintRaw:
                    return "ChangePrintRaw";
                case FeatureReason.frEmulLang:
                    return "IncompatibleLanguage";
                // frReadOnly, frLocked, frEmulLang, frSPLOnly, frAutoConfig and several later
                // device reasons also appear in SpecialReasons, where a match replaces all other
                // reason text.
                case FeatureReason.frReadOnly:
                    return "NotEnoughPrivileges";
                case FeatureReason.frLocked:
                    return "PreinstalledFeature";
                case FeatureReason.frOffset:
                    return "SwitchOffOffset";
                case FeatureReason.frStapler:
                    return "SwitchOffStapler";
                case FeatureReason.frMailBox:
                    return "ChangeMailBox";
                case FeatureReason.frMultiBinMode:
                    return "ChangeMultiBinMode";
                case FeatureReason.frGlossyPrinting:
                    return "SwitchOffGlossy";
                case FeatureReason.frFoldMethod:
                    return "ChangeFoldMethod";
                case FeatureReason.frBookletFinishing:
                    return "ChangeBookletFinishing";
                case FeatureReason.frSkipBlankPages:
                    return "SwitchOffSkipBlankPages";
                case FeatureReason.frExceptionPages:
                    return "RemoveExceptionPages";
                case FeatureReason.frNoPubKey:
                    return "NoPubKey";
                // Both forced-on eco reasons share one key and so produce the same message.
                case FeatureReason.frEcoAdminForcedOn:
                case FeatureReason.frEcoAdminForcedOnConstrained:
                    return "EcoAdminForcedOn";
                case FeatureReason.frEcoTurnOff:
                    return "EcoTurnOff";
                case FeatureReason.frEcoTurnOn:
                    return "EcoTurnOn";
                case FeatureReason.frNoNetFramework:
                    return "NoNetFramework";
                case FeatureReason.frNoNetFramework40:
                    return "NoNetFramework40";
                case FeatureReason.frSystemNotSupportNetFramework:
                    return "SystemNotSupportNetFramework";
                case FeatureReason.frSystemNotSupportSCMS3:
                    return "SystemNotSupportSCMS3";
                case FeatureReason.frDeviceNotConnected:
                    return "DeviceNotConnected";
                case FeatureReason.frSecureMode:
                    return "SwitchOffSecureMode";
                case FeatureReason.frOptMPManual:
                    return "SetMPManualFeeder";
                case FeatureReason.frSPLOnly:
                    return "SPLOnlyDevice";
                case FeatureReason.frAutoConfig:
                    return "NoAutoConfig";
                case FeatureReason.frOutputBin:
                    return "ChangeOutputBin";
                case FeatureReason.frAdminJobAccounting:
                    return "SwitchOffAdminJobAccounting";
                case FeatureReason.frNonStandardDocumentType:
                    return "SetStandardDocumentType";
                case FeatureReason.frNonXrayDocumentType:
                    return "SetXrayDocumentType";
                case FeatureReason.frDocumentType:
                    return "ChangeDocumentType";
                case FeatureReason.frNotSameFrontBackBindMargin:
                    return "SetSameFrontBackBindMargins";
                case FeatureReason.frNotSameFrontBackShiftMargin:
                    return "SetSameFrontBackShiftMargins";
                case FeatureReason.frQuality:
                    return "ChangeQuality";
                case FeatureReason.frFinisher:
                    return "SwitchOffFinisher";
                case FeatureReason.frOptionalInnerOutputBin:
                    return "SwitchOffOptionalInnerOutputBin";
                case FeatureReason.frAdjustment:
                    return "ChangeColorAdjustmentSettings";
                case FeatureReason.frPaperSizeOrOrientation:
                    return "NotSupportedPaperSizeOrOrientation";
                case FeatureReason.frFitPaperSizeOrOrientation:
                    return "NotSupportedFitPaperSizeOrOrientation";
                case FeatureReason.frStaplerForPosition:
                    return "NotSupportedStaplerForPosition";
                case FeatureReason.frSpecialPages:
                    return "RemoveSpecialPages";
                case FeatureReason.frGrayscaleAlways:
                    return "SwitchOffGrayscaleAlways";
                case FeatureReason.frColorAlways:
                    return "SwitchOffColorAlways";
                case FeatureReason.frEMFSpooling:
                    return "ChangeSpoolingMode";
                case FeatureReason.frEsmInstalled:
                    return "EsmInstalled";
                case FeatureReason.frEsmInstalledShort:
                    return "EsmInstalledShort";
                case FeatureReason.frEsmPullPrint:
                    return "EsmPullPrint";
                case FeatureReason.frEsmPullPrintShort:
                    return "EsmPullPrintShort";
                case FeatureReason.frPresetsCountMax:
                    return "PresetsCountMax";
                case FeatureReason.frCFolding:
                    return "SwitchOffCFolding";
                case FeatureReason.frEcoPreview:
                    return "ChangeEcoPreview";
                case FeatureReason.frDisableToRestorePredefinedPresets:
                    return "DisableToRestorePredefinedPresets";
                case FeatureReason.frEcoPreviewNotInstalled:
                    return "EcoPreviewNotInstalled";
                case FeatureReason.frStylishUINotInstalled:
                    return "StylishUINotInstalled";
                case FeatureReason.frLocalPort:
                    return "ChangePortToNetwork";
                case FeatureReason.frWatermark:
                    return "SwitchOffWatermark";
                case FeatureReason.frHeaderFooter:
                    return "SwitchOffHeaderFooter";
                case FeatureReason.frSmartPanelTurnOn:
                    return "SwitchOnSmartPanel";
                case FeatureReason.frExternalUITurnOn:
                    return "SwitchOnExternalUI";
                // Unlisted reasons map to an empty key, which is then looked up and compared
                // against the empty string like any other key.
                default:
                    return "";
            }//switch
        }

        // break at last space within limit, or at the limit if there is none
        private void FormatTooltip(ref string tooltip, int lengthLimit)
        {
            // copy
            string itip = tooltip;
            // pos tracks the insertion point in the growing tooltip, while itip holds the part of
            // the original text not yet broken.
            int pos = 0;
            // A text at or under the limit skips the loop and stays unchanged. Example with limit
            // 6 on "aaaa bbbb cccc": the piece "aaaa b" has its last space at 4, so a newline and
            // space go in before that space, giving "aaaa", a newline and "  bbbb cccc". The
            // remainder becomes "bbbb cccc", and the next pass breaks it the same way.
            while (itip.Length > lengthLimit)
            {
                int last_space;
                string piece = itip.Substring(0, lengthLimit);
                // look back for space
                last_space = piece.LastIndexOf(' ');
                string linebreak = "\n ";
                // split at limitTooltip if no space
                if (last_space <= 0)
                {
                    last_space = lengthLimit;
                    // last_space == position to break
                    // insert one space for extra
                    linebreak += " ";
                }
                pos += last_space;

                // insert linebreak
                tooltip = tooltip.Insert(pos, linebreak);
                // prepare remainder
                itip = itip.Substring(last_space + 1);
                // update position pointer
                pos += linebreak.Length + 1;
            }//while
        }

        // constructs reason message
        public string GetReasonMessage(List<FeatureReason> reasonList, string pszSection = "")
        {
            string message = string.Empty;
            
            // check if any special reason to prefer
            for (int i = 0; i < SpecialReasons.GetLength(0); i++)
            {
                if (reasonList.Exists(fr => fr == SpecialReasons[i]))
                {
                    message = featureHandler.GetLocalizedString(pszSection, GetReasonText(SpecialReasons[i]));
                    // couldn't find resource switch back
                    if (message == GetReasonText(SpecialReasons[i]))
                    {
                        message = string.Empty;
                    }
                    break;
                }
            }//for


            // normal compilation of reasons -- no special reasons found
            if (string.IsNullOrEmpty(message))
            {
                bool success = false;
                // The usage-tip header is looked up first; if it has no resource, the ordinary
                // reasons are not listed.
                string KEYWORD_UsageTipText = "UsageTipText";
                message = featureHandler.GetLocalizedString(pszSection, KEYWORD_UsageTipText);
                if (message != KEYWORD_UsageTipText)
                {
                    int i;
                    // for each reason in the list
                    for (i = 0; i < reasonList.Count; i++)
                    {
                        // skip raw reasons
                        int rr;
                        // If rr reaches the RawReasons length, the reason is not raw; raw reasons
                        // are appended separately after the list.
                        for (rr = 0; rr < RawReasons.GetLength(0); rr++)
                        {
                            // found a raw reason move to next reason in the list
                            if (reasonList[i] == RawReasons[rr])
                            {
                                break;
                            }
                        }//for

                        // not raw reason -- get text and append
                        if (rr >= RawReasons.GetLength(0))
                        {
                            // get string for reason
                            string reason = featureHandler.GetLocalizedString(pszSection, GetReasonText(reasonList[i]));
                            // no resource for reason text skip it
                            if (reason != GetReasonText(reasonList[i]))
                            {
                                // found reason to display
                                success = true;
                                // append to usage tip
                                message += "\n  " + reason;
                            }//if
                        }//if
                    }//for
                }//if

                // Without at least one resolved ordinary reason the header is discarded too, so a
                // lone header is never returned.
                if (!success)
                {
                    message = string.Empty;
                }

                // look for raw text to show

                // append newline if message already has characters
                bool has_message = !string.IsNullOrEmpty(message);
                for (int i = 0; i < RawReasons.GetLength(0); i++)
                {
                    if (reasonList.Exists(fr => fr == RawReasons[i]))
                    {
                        string reason_raw = featureHandler.GetLocalizedString(pszSection, GetReasonText(RawReasons[i]));
                        if (reason_raw != GetReasonText(RawReasons[i]))
                        {
                            // has_message is fixed before this loop. With a prior message, every
                            // raw line starts with a newline; without one, the first raw line has
                            // none and later lines get one because message is then non-empty.
                            message += (has_message ? "\n" : (string.IsNullOrEmpty(message) ? "" : "\n")) + reason_raw;
                        }//if
                    }//if
                }//for
            }//if

            // Empty or whitespace-only results become null rather than an empty string.
            if (!string.IsNullOrWhiteSpace(message))
            {
                return message;
            }
            return null;
        }

        // validates DevModes and prepares UI message about corrections
        // ft that changed for alert
        // lpszPageID is the section containing strings for display
        internal bool ValidateUI(
            CapabilityType ft,
            FeatureHandlerService.DevMode oldDM,
            FeatureHandlerService.DevMode newDM, 
            FeatureHandlerService.DevMode defDM, 
            ref string sTooltip, 
            bool limitTooltip, 
            out List<CapabilityType> pChanges, 
            string lpszPageID
            )
        {
            List<CapabilityType> uiChanges;
            List<CapabilityType> dmChanges;
            List<FeatureReason> lstReasons;
            // setup working DevModes for correction
            using (var workingDM = featureHandler.CreateDevmode(false))
            using (var workingDefDM = featureHandler.CreateDevmode(false))
            {
 
                // ValidateEx fills pChanges, the UI and DevMode change lists, the reasons and the
                // two working DevModes, which the comparisons below read; the using blocks dispose
                // both working DevModes on every exit.
                bool bHasCorrections = featureHandler.ValidateEx(ft,
                    oldDM.DevModePtr,
                    newDM.DevModePtr,
                    defDM.DevModePtr,
                    false,
                    out pChanges,
                    out uiChanges, 
                    out dmChanges, 
                    out lstReasons, 
                    workingDM.DevModePtr,
                    workingDefDM.DevModePtr
                    );

                // additional validation combined with result from ValidateEx
                bool hasCorrex = ValidateAdditional(newDM, defDM, uiChanges);
                // Any correction from either validation, or any reason at all, leads to a true
                // result. If there are corrections but neither UI lines nor reasons, sTooltip is
                // left as passed in; with no correction and no reason, false is returned and
                // sTooltip is untouched.
                if (bHasCorrections || hasCorrex || lstReasons.Count > 0)
		        {
                
                    // finalChanges starts empty so ResortConflicts puts a color mode change first;
                    // dmChanges loses that entry in the process.
                    List<CapabilityType> finalChanges = new List<CapabilityType>();					
					// resort changes
					ResortConflicts(dmChanges, finalChanges);
                    
                    // tooltip messages
                    List<string> dmMessage = new List<string>();
                    List<string> uiMessage = new List<string>();

                    // Device-side lines compare the working DevMode against the working default.
                    for (int i = 0; i < finalChanges.Count; i++)
                    {
                        // Disabled capabilities are left out of the message.
                        if (featureHandler.IsCapabilityEnabled(finalChanges[i]))
                        {
                            // The CompareDevmodes result chooses the line: empty gives the feature
                            // name alone, DEFAULT_COMPARE drops the change, and anything else
                            // becomes the localized name, the delimiter and the value.
                            string value = featureHandler.CompareDevmodes(finalChanges[i], workingDM.DevModePtr, workingDefDM.DevModePtr);
                            if (string.IsNullOrEmpty(value))
                            {
                                // use UI
                                FeatureService.FeatureDescriptor desc = new FeatureService.FeatureDescriptor(featureHandler, finalChanges[i]);
                                value = desc.Name;
                            }
                            else if (value != DEF_VAL_DEFAULT_COMPARE)
                            {
                                FeatureService.FeatureDescriptor desc = new FeatureService.FeatureDescriptor(featureHandler, finalChanges[i]);
                                // The display name is looked up with the descriptor's Name as the
                                // section and its Keyword as the key.
                                value = featureHandler.GetLocalizedString(desc.Name, desc.Keyword) + COMPARE_DELIMITER + value;
                            }

                            if (value != DEF_VAL_DEFAULT_COMPARE)
                            {
                                dmMessage.Add(value);
                            }
                        }//if
                    }//for
                    
                    for (int i = 0; i < uiChanges.Count; i++)
                    {
                        if (featureHandler.IsCapabilityEnabled(uiChanges[i]))
                        {
                            // UI-side lines compare the working default against the new DevMode,
                            // which ValidateAdditional may already have corrected.
                            string value = featureHandler.CompareDevmodes(uiChanges[i], workingDefDM.DevModePtr, newDM.DevModePtr);
                            if (string.IsNullOrEmpty(value))
                            {
                                FeatureService.FeatureDescriptor desc = new FeatureService.FeatureDescriptor(featureHandler, uiChanges[i]);
                                value = desc.Name;
                            }
                            else if (value != DEF_VAL_DEFAULT_COMPARE)
                            {
                                FeatureService.FeatureDescriptor desc = new FeatureService.FeatureDescriptor(featureHandler, uiChanges[i]);
                                value = featureHandler.GetLocalizedString(desc.Name, desc.Keyword) + COMPARE_DELIMITER + value;
                            }

                            if (value != DEF_VAL_DEFAULT_COMPARE)
                            {
                                uiMessage.Add(value);
                            }
                        }//if
                    }//for
                
                    // tooltip string output are final values
                    if (uiMessage.Count > 0)
                    {
                        // When UI lines exist the full layout is used: the Conflicting header and
                        // device lines, a newline, then the Corrected header, the UI lines and any
                        // reason text.
                        string resultToolTip = featureHandler.GetLocalizedString(lpszPageID, MSG_CONFLICTING);
                        for(int i = 0; i < dmMessage.Count; i++)
                        {
                            string msg = dmMessage[i];
                            // With limitTooltip, a line over 50 characters is cut to 50 plus "..."
                            // (53 in all); any other line is wrapped at 70, which leaves lines of
                            // 50 or fewer unchanged.
                            if (limitTooltip && msg.Length > 50)
                            {
                                msg = msg.Substring(0, 50) + "...";
                            }
                            else
                            {
                                FormatTooltip(ref msg, 70);
                            }
                            resultToolTip += "\n  " + msg;
                        }//for
                        // The Corrected header goes on a new line even when no device lines were
                        // written.
                        resultToolTip += "\n";
                        resultToolTip += featureHandler.GetLocalizedString(lpszPageID, MSG_CORRECTED);
                        for (int i = 0; i < uiMessage.Count; i++)
                        {
                            string msg = uiMessage[i];
                            if (limitTooltip && msg.Length > 50)
                            {
                                msg = msg.Substring(0, 50) + "...";
                            }
                            else
                            {
                                FormatTooltip(ref msg, 70);
                            }
                            resultToolTip += "\n  " + msg;
                        }//for
                        // GetReasonMessage is called without a section, so reason keys are looked
                        // up under its default section argument.
                        if (lstReasons.Count > 0)
                        {
                            // generate reason message -- if reason is raw append
                            string msgReasons = GetReasonMessage(lstReasons);
                            if (!string.IsNullOrEmpty(msgReasons))
                            {
                                resultToolTip += "\n";
                                resultToolTip += msgReasons;
                            }//if
                        }//if

                        sTooltip = resultToolTip;
                    }//if
                    else
                        if (lstReasons.Count > 0)
                        {
                            // generate reason message -- if reason is raw append
                            string resultToolTip = dmMessage.Count > 0 ? featureHandler.GetLocalizedString(lpszPageID, MSG_CONFLICTING) : "";
                            // Without UI lines but with reasons, the Conflicting header appears
                            // only if device lines exist, and the reason text gets a separating
                            // newline only when something precedes it.
                            for (int i = 0; i < dmMessage.Count; i++)
                            {
                                string msg = dmMessage[i];
                                if (limitTooltip && msg.Length > 50)
                                {
                                    msg = msg.Substring(0, 50) + "...";
                                }
                                else
                                {
                                    FormatTooltip(ref msg, 70);
                                }
                                resultToolTip += "\n  " + msg;
                            }//for

                            string msgReasons = GetReasonMessage(lstReasons);
                            if (!string.IsNullOrEmpty(msgReasons))
                            {
                                if (!string.IsNullOrEmpty(resultToolTip)) resultToolTip += "\n";
                                resultToolTip += msgReasons;
                            }//if
                            // This can set sTooltip to an empty string when there are neither
                            // device lines nor resolvable reasons.
                            sTooltip = resultToolTip;
                        }//if

                    // correction occurred
                    return true;
                }//ValidateEx
            }//usings
            return false;
        }//ValidateUI

        /// <summary>
        /// Works on the new DevMode: in gray mode a non-zero bBlackOptimization is reset to 0 and
        /// written back, and ftColorMode is added once to the UI change list so the tooltip reports
        /// it. The &amp;&amp; keeps ValidateValue from running outside gray mode. Example: gray
        /// with bBlackOptimization 1 returns true; color mode, or gray with 0, returns false and
        /// changes nothing.
        /// </summary>
        private bool ValidateAdditional(FeatureHandlerService.DevMode devMode, FeatureHandlerService.DevMode defaultDevMode, List<CapabilityType> changesUI)
        {
            bool modified = false;
            // special case Black Optimize needs to be validated after
            // corrections to devMode are made
            ColorModeData colorMode = devMode.GetFeatureData<ColorModeData>(CapabilityType.ftColorMode);
            if ((colorMode.wColorMode == (int)DevModeDef.ColorMode.Gray) && ValidateValue<ushort>(ref colorMode.bBlackOptimization, 0))
            {
                devMode.SetFeature(colorMode, CapabilityType.ftColorMode);
                if (!changesUI.Contains(CapabilityType.ftColorMode))
                {
                    changesUI.Add(CapabilityType.ftColorMode);
                }
                modified = true;
            }
            
            return modified;
        }

        /// <summary>
        /// Overwrites value with checkValue when they differ and reports whether it did; equal
        /// values are left untouched and return false.
        /// </summary>
        private static bool ValidateValue<T>(ref T value, T checkValue)
            where T : IEquatable<T>
        {
            if (!value.Equals(checkValue))
            {
                value = checkValue;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Separates the localized feature name from the compared value in each tooltip line.
        /// </summary>
        static string    COMPARE_DELIMITER = ": ";
        /// <summary>
        /// Sentinel returned by CompareDevmodes meaning the change is not listed.
        /// </summary>
        static string    DEF_VAL_DEFAULT_COMPARE = "DEFAULT_COMPARE";
        /// <summary>
        /// MSG_CORRECTED and MSG_CONFLICTING are resource keys looked up in the page section, not
        /// literal output.
        /// </summary>
        static string    MSG_CORRECTED = "Corrected:";
        static string    MSG_CONFLICTING = "Conflicting:";
        /// <summary>
        /// Array order is priority order in GetReasonMessage: the first of these present in the
        /// reason list replaces all other reason text.
        /// </summary>
        static FeatureReason[] SpecialReasons =
        {
            FeatureReason.frAutoConfig,
            FeatureReason.frSPLOnly,
            FeatureReason.frNoPubKey,
            FeatureReason.frReadOnly,
            FeatureReason.frLocked,
            FeatureReason.frEmulLang,                   // disabled language
            FeatureReason.frEcoAdminForcedOn,
            FeatureReason.frSystemNotSupportNetFramework,
            FeatureReason.frSystemNotSupportSCMS3,
            FeatureReason.frDeviceNotConnected,
            FeatureReason.frEsmInstalled,
            FeatureReason.frEsmPullPrint,
        };

        /// <summary>
        /// These reasons are kept out of the usage-tip list and appended after it, each separated
        /// by a newline.
        /// </summary>
        static FeatureReason[] RawReasons =
        {
            FeatureReason.frPaperSizeOrOrientation,         
            FeatureReason.frFitPaperSizeOrOrientation, 
            FeatureReason.frStaplerForPosition
        };
    }//class FeatureContraints
}//namespace
