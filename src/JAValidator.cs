/*
 * A text validator whose SetText stores the text and records two flags. IsNeedReset marks text
 * that is too long or holds a character outside the allowed set, and IsNotValid marks those cases
 * plus text shorter than MinLength. The allowed set is digits only, ASCII codes 1–127, or Unicode
 * letters and digits plus optional slashes, minus any prohibited characters. Length can also be
 * split at a delimiter, capping the part before it and the part after it separately.
 * ContstrainedTextBox reads IsNeedReset to decide whether to keep or refuse an edit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TouchBasedUI.Common;

namespace TouchBasedUI
{
    public class JAValidator : ITextValidator
    {
		public enum LetterType
		{
			NumOnly,
			Alphanum, 
			AlphanumExtended
		}

		//*** constructor
		public JAValidator(bool isDigitOnly, bool isExtendedAlphanum, bool isSlashAllowed, string restrictedSymb, int min, int max, int domainMax, string defaultV)
		{
			// Digit-only wins: when isDigitOnly is true the extended flag is ignored.
			if (isDigitOnly)
			{
				IsDigitOnly = true;
				IsAlphanumExtended = false;
			}
			else
			{
				IsDigitOnly = false;
				IsAlphanumExtended = isExtendedAlphanum;
			}
			// A null prohibited string means no prohibited characters.
			SetProhibitedChars(restrictedSymb == null ? string.Empty : restrictedSymb);
			
			SetLengthRestriction(min, max, domainMax);
			
			// DefaultValue keeps a null as given, while Text starts from an empty string in that
			// case; ContstrainedTextBox.CheckValidator refuses a validator whose DefaultValue is
			// null.
			DefaultValue = defaultV;

			IsSlashAllowed = isSlashAllowed;

			SetText(defaultV == null ? string.Empty : defaultV);
		}
		/// <summary>
		/// The shorter overloads allow slashes, start empty and pass -1 for any limit not given,
		/// which SetLengthRestriction treats as no limit.
		/// </summary>
		public JAValidator(LetterType type) : this(type == LetterType.NumOnly, type == LetterType.AlphanumExtended, true, null, 0, -1, -1, string.Empty)
		{}

		public JAValidator(LetterType type, int min, int max) : this(type == LetterType.NumOnly, type == LetterType.AlphanumExtended, true, null, min, max, -1, string.Empty)
		{}

		public JAValidator(LetterType type, string restrictedSymb, int min, int max) : this(type == LetterType.NumOnly, type == LetterType.AlphanumExtended, true, restrictedSymb, min, max, -1, string.Empty)
		{}

		public JAValidator(LetterType type, string restrictedSymb, int min, int max, int maxDomain) : this(type == LetterType.NumOnly, type == LetterType.AlphanumExtended, true, restrictedSymb, min, max, maxDomain, string.Empty)
		{}

		/// <summary>
		/// Indicates if the allowed character set is digit-only
		/// </summary>
		public bool IsDigitOnly { get; private set; }
		/// <summary>
		/// Indicates that the allowed character set is extended alphanumeric
		/// </summary>
		public bool IsAlphanumExtended { get; private set; }
		/// <summary>
		/// Indicates that slash is allowed
		/// </summary>
		public bool IsSlashAllowed { get; private set; }
		/// <summary>
		/// Defines if the character is alphanumeric depending on the <see cref="IsAlphanumExtended"/> and <see cref="IsSlashAllowed"/> properties
		/// </summary>
		/// <param name="c"></param>
		/// <returns></returns>
		private bool IsAlphanum(char c)
		{
			// In extended mode the check is only the ASCII range, so slashes pass there whatever
			// IsSlashAllowed says.
			if (IsAlphanumExtended)
			{
				// ascii characters only
				return c >= 1 && c <= 127;
			}
			else
			{
				return char.IsLetterOrDigit(c) || ((IsSlashAllowed) && (c == '/' || c == '\\'));
			}
		}

		public void SetProhibitedChars(string s)
		{
			if (s == null)
			{
				throw new ArgumentNullException("s");
			}
			// Duplicates are removed and the list replaces the previous one; the current Text is
			// not checked again until the next SetText.
			ProhibitedChars = s.ToCharArray().Distinct().ToList();
		}

		private List<char> ProhibitedChars { get; set; }

		/// <summary>
		/// Defines if the character is acceptable by this validator.
		/// </summary>
		private bool IsCharAccepted(char c)
		{
			if(IsDigitOnly) 
			{
				return char.IsDigit(c) && (ProhibitedChars == null || ProhibitedChars.Contains(c) == false);
			}
			else 
			{
				return IsAlphanum(c) && (ProhibitedChars == null || ProhibitedChars.Contains(c) == false);
			}
		}

		#region LengthRestriction
		public void SetLengthRestriction()
		{
			SetLengthRestriction(0, -1, -1);
		}

		public void SetLengthRestriction(int min)
		{
			SetLengthRestriction(min, -1, -1);
		}

		public void SetLengthRestriction(int min, int max)
		{
			SetLengthRestriction(min, max, -1);
		}

		/// <summary>
		/// A negative min becomes 0, and a max or maxDomain of zero or less becomes -1, meaning
		/// unused. A positive maxDomain needs a positive max, and one of MaxLength - 1 or more is
		/// dropped: with max 10, maxDomain 9 becomes -1 and maxDomain 8 is kept. The current Text
		/// is not revalidated.
		/// </summary>
		public void SetLengthRestriction(int min, int max, int maxDomain)
		{
			if (min < 0)
			{
				MinLength = 0;
			}
			else
			{
				MinLength = min;
			}

			if (max <= 0)
			{
				MaxLength = -1;
			}
			else
			{
				if (max < MinLength)
				{
					throw new ArgumentOutOfRangeException("max", max, "Max value must be negative or zero(if not use) or greater than min value");
				}
				MaxLength = max;
			}

			if (maxDomain <= 0)
			{
				MaxDomainLength = -1;
			}
			else 
			{
				if (UseMaxLength == false)
				{
					throw new ArgumentOutOfRangeException("maxDomain", maxDomain, "Max domain length value must be use with positive max vaue.");
				}
				if (maxDomain >= MaxLength - 1)
				{
					MaxDomainLength = -1;
				}
				else
				{
					MaxDomainLength = maxDomain;
				}
			}
			// Text without the delimiter (IndexOf gives -1) has no domain part to hold to this
			// minimum.
			MinDomainLength = 0;
		}

		public int MinLength { get; private set; }

		private bool UseMaxLength
		{
			get { return MaxLength > 0; }
		}
		public int MaxLength { get; private set; }

		private bool UseMaxDomainLength
		{
			get { return MaxDomainLength > 0; }
		}

		private int MaxDomainLength { get; set; }
		private int MinDomainLength { get; set; }
		/// <summary>
		/// With MaxLength 20 and MaxDomainLength 5 this is 14: at most 5 characters before the
		/// delimiter, then the delimiter, then up to 14 after it.
		/// </summary>
		private int MaxLenghthWithoutDomain
		{
			get { return MaxLength - MaxDomainLength - 1; }
		}

		/// <summary>
		/// With a domain limit the checks fall on the two parts: the delimiter index must not
		/// exceed MaxDomainLength, and the characters after it must not exceed
		/// MaxLenghthWithoutDomain. Text without the delimiter is held to MaxLenghthWithoutDomain
		/// as a whole; with limits 20 and 5, a 15-character string without it is too long.
		/// </summary>
		private bool IsLengthExceedMaximum(string text)
		{
			bool result = false;
			if (UseMaxLength)
			{
				int tLenght = text.Length;
				result = tLenght > MaxLength;
				if (UseMaxDomainLength)
				{
					int domainDelPos = text.IndexOf(SpecialConstants.DomainDelimeter);
					result = domainDelPos > MaxDomainLength;
					if (!result)
					{
						result = tLenght - (domainDelPos == -1 ? 0 : domainDelPos + 1) > MaxLenghthWithoutDomain;
					}
				}
			}
			return result;
		}

		private bool IsLengthLessThanMinimum(string text)
		{
			bool result = false;
			int tLenght = text.Length;
			result = tLenght < MinLength;
			if (!result)
			{
				int domainDelPos = text.IndexOf(SpecialConstants.DomainDelimeter);
				result = domainDelPos != -1 && domainDelPos < MinDomainLength;
			}
			return result;
		}

		#endregion

		/// <summary>
		/// Defines if the specified string is valid according to the settings
		/// </summary>
		/// <param name="text">String to validate</param>
		private void Validate(string text)
		{
			// Length is checked first, and characters only when the length passes. Anything
			// needing a reset is also marked not valid; otherwise only a text that is too short
			// is.
			IsNeedReset = IsLengthExceedMaximum(text);
			if (IsNeedReset == false)
			{
				// each character of string must be acceptable by this validator
                IsNeedReset = text.Any(el =>
                                       {
                                           return IsCharAccepted(el) == false;
                                       });
			}
			if (IsNeedReset)
			{
				IsNotValid = true;
			}
			else
			{
				IsNotValid = IsLengthLessThanMinimum(text);
			}
		}
		public string Text { get; private set; }

		/// <summary>
		/// Text is stored even when refused; the caller decides whether to set the previous text
		/// back, as ContstrainedTextBox.UpdateValidator does.
		/// </summary>
		public bool SetText(string text)
		{
			if (text == null)
			{
				throw new ArgumentNullException("text");
			}
			Text = text;
			Validate(text);
			return !IsNeedReset;
		}

		public bool IsNeedReset { get; private set; }

		public string Info { get; set; }

		public bool IsNotValid { get; private set; }

		public string ErrorMessage { get; private set; }

		public string DefaultValue { get; private set; }

		public string ToolTipTitle { get; set; }
		public string ToolTipText { get; set; }
	}
}
