/*
 * Holds the shared string and integer constants used by the rest of the program. These cover node
 * names, boolean words, on/off keywords, special combo-box entries, paper and media values,
 * preview keys, size limits for watermark and header/footer text, and, in the nested Attributes
 * class, a long table of attribute names. Nothing here has behaviour or state; every field is a
 * public const, so the compiler copies each value into every place that uses it. A changed value
 * therefore reaches another assembly only after that assembly is rebuilt against this one. Case
 * matters to any ordinal comparison against these strings, and several constants differ only in
 * case.
 */
using System;

namespace TouchBasedUI.Common
{
    /// <summary>
    /// Define constant value.
    /// </summary>
    public static class Defs
    {
        //-------------
        // Constant value definitions
        //-------------
        /// <summary>Nodes.</summary>
        public const string DEF_NODE_ITEM = "Item";
        /// <summary>
        /// Node names come in singular and plural pairs, Item with Items and Capability with
        /// Capabilities, while Model has no plural partner here. The plural of Capability changes
        /// the ending rather than adding "s", so neither plural can be built from its singular by
        /// appending one letter.
        /// </summary>
        public const string DEF_NODE_ITEMS = "Items";
        public const string DEF_NODE_CAPABILITY = "Capability";
        public const string DEF_NODE_CAPABILITIES = "Capabilities";
        public const string DEF_NODE_MODEL = "Model";

        /// <summary>Boolean value("TRUE"/"FALSE").</summary>
        public const string DEF_VAL_TRUE = "TRUE";
        /// <summary>
        /// Each boolean word exists as two separate constants, upper case and lower case. An
        /// ordinal comparison against DEF_VAL_TRUE alone does not match "true", so a caller
        /// accepting both spellings needs both constants or a case-insensitive comparison. A mixed
        /// spelling such as "True" matches neither constant ordinally.
        /// </summary>
        public const string DEF_VAL_TRUE_LC = "true";
        public const string DEF_VAL_FALSE = "FALSE";
        public const string DEF_VAL_FALSE_LC = "false";

        /// <summary>
        /// These keywords capitalise only the first letter. KEYWORD_ON ("On") and
        /// Attributes.DEF_ATTR_ON ("ON") are equal only under a case-insensitive comparison, so
        /// swapping one for the other changes what an ordinal match accepts.
        /// </summary>
        public const string KEYWORD_ON = "On";
        public const string KEYWORD_OFF = "Off";

        /// <summary>Special combobox.</summary>
        public const string NONE_COMBO_ITEM = "None";
        /// <summary>
        /// Both special entries are ordinary words. A combo box whose real data held the text
        /// "None" or "Edit" could not be told apart from these entries by string value alone.
        /// </summary>
        public const string EDIT_COMBO_ITEM = "Edit";

        /// <summary>Paper size value.</summary>
        public const string DEF_VAL_CUSTOMPAPER = "Custom size";
        
        /// <summary>Mediatype value.</summary>
        public const string DEF_VAL_STANDARD = "Standard";

        /// <summary>Media indicator value.</summary>
        public const string DEF_VAL_HIGHCAPACITY = "HighCapacity";
        /// <summary>
        /// The media indicator values are PascalCase with no space, while DEF_VAL_CUSTOMPAPER holds
        /// a space and a lower-case second word. These strings follow no single spelling scheme, so
        /// each must be copied exactly where it is matched.
        /// </summary>
        public const string DEF_VAL_LARGECAPACITY = "LargeCapacity";

        /// <summary>Preview update</summary>
        public const string DEF_VAL_DEFAULT_COMPARE = "DEFAULT_COMPARE";
        /// <summary>
        /// DEF_VAL_DEFAULT_COMPARE is upper case with an underscore, while the four values after it
        /// are PascalCase. None of the five shares a prefix, so none can be derived from another by
        /// pattern.
        /// </summary>
        public const string DEF_VAL_NUP = "Nup";
        public const string DEF_VAL_BOOKLET = "Booklet";
        public const string DEF_VAL_STYLISH_UI = "StylishUI";
        public const string DEF_VAL_CLOUD_UI = "CloudUI";

        /// <summary>Image attributes related to "Watermark".</summary>
        public const int WATERMARK_SCALE_MIN = 10;
        /// <summary>
        /// Each MIN is below its MAX, and a clamp such as Math.Clamp(value, MIN, MAX) depends on
        /// that because Math.Clamp throws when min exceeds max. With the scale pair, Math.Clamp(5,
        /// 10, 1000) gives 10 and Math.Clamp(1500, 10, 1000) gives 1000, and MAX is 100 times MIN.
        /// </summary>
        public const int WATERMARK_SCALE_MAX = 1000;
        /// <summary>
        /// The watermark text size range, 8 to 400, uses the same numbers as the header and footer
        /// range below. They are separate constants, so changing one pair leaves the other as it
        /// is.
        /// </summary>
        public const int WATERMARK_TEXT_SIZE_MIN = 8;
        public const int WATERMARK_TEXT_SIZE_MAX = 400;

        /// <summary>Image attributes related to "Header and Footer".</summary>
        public const int HEADER_FOOTER_TEXT_SIZE_MIN = 8;
        /// <summary>
        /// MAX here is 50 times MIN (400 / 8). Clamped the same way, a requested size of 4 becomes
        /// 8 and 500 becomes 400.
        /// </summary>
        public const int HEADER_FOOTER_TEXT_SIZE_MAX = 400;

        /// <summary>
        /// Attribute names.
        /// </summary>
        public static class Attributes
        {
            /// <summary>
            /// Callers reach these names as Defs.Attributes.&lt;name&gt;, and the nesting keeps
            /// them apart from the values above. Apart from the "%u" in DEF_ATTR_MP_OPTTRAY_N, the
            /// values use only upper-case letters and digits. Most identifiers repeat their value
            /// after the DEF_ATTR_ prefix, so a search for one usually finds the other; the
            /// exceptions are noted where they occur.
            /// </summary>
            public const string DEF_ATTR_ADDQUEUE = "ADDQUEUE";
            public const string DEF_ATTR_ADMIN = "ADMIN";
            public const string DEF_ATTR_ALIGN = "ALIGN";
            /// <summary>
            /// Here the identifier and value differ: the identifier reads ALLLANGS while the value
            /// spells ALLLANGUAGE. A text search for the value string will not find this
            /// identifier, and the next constant has the same mismatch.
            /// </summary>
            public const string DEF_ATTR_ALLLANGSSUPPORT = "ALLLANGUAGESUPPORT";
            public const string DEF_ATTR_ALLLANGSSUPPORTUSERID = "ALLLANGUAGESUPPORTUSERID";
            public const string DEF_ATTR_ALPHANUM = "ALPHANUM";
            public const string DEF_ATTR_ALPHANUMEXT = "ALPHANUMEXT";
            public const string DEF_ATTR_ALPHANUMPASS = "ALPHANUMPASS";
            public const string DEF_ATTR_AMCU = "AMCU";
            public const string DEF_ATTR_ANGLE = "ANGLE";
            public const string DEF_ATTR_AUTO = "AUTO";
            public const string DEF_ATTR_AUTOCHANGE = "AUTOCHANGE";
            /// <summary>
            /// The identifier ends in MEM but the value is "AVAILABLEMEMORY", so search by the
            /// value when looking for uses of this name.
            /// </summary>
            public const string DEF_ATTR_AVAILABLEMEM = "AVAILABLEMEMORY";
            public const string DEF_ATTR_BINDAUTOREDUCTION = "BINDAUTOREDUCTION";
            /// <summary>
            /// BINDBACKOFFSET and BINDFRONTOFFSET form a back/front pair, and BINDSAME sits beside
            /// them with the same BIND prefix. The SHIFT names further down follow the same back,
            /// front and same pattern.
            /// </summary>
            public const string DEF_ATTR_BINDBACKOFFSET = "BINDBACKOFFSET";
            public const string DEF_ATTR_BINDFRONTOFFSET = "BINDFRONTOFFSET";
            public const string DEF_ATTR_BINDPOSITION = "BINDPOSITION";
            public const string DEF_ATTR_BINDSAME = "BINDSAME";
            /// <summary>
            /// The colour component names BLUE, GRAY, GREEN and RED are spread through the list by
            /// alphabetical position rather than kept together.
            /// </summary>
            public const string DEF_ATTR_BLUE = "BLUE";
            public const string DEF_ATTR_BOOKLETGUTTER = "BOOKLETGUTTER";
            public const string DEF_ATTR_BOOKLETNUPBORDER = "BOOKLETNUPBORDER";
            public const string DEF_ATTR_BOOKLETNUPCOUNT = "BOOKLETNUPCOUNT";
            public const string DEF_ATTR_BOOKLETNUPLAYOUT = "BOOKLETNUPLAYOUT";
            public const string DEF_ATTR_BOOKLETRIGHTPAGE = "BOOKLETRIGHTPAGE";
            public const string DEF_ATTR_BOOKLETSHEETSPERSET = "BOOKLETSHEETSPERSET";
            public const string DEF_ATTR_BOTTOM = "BOTTOM";
            public const string DEF_ATTR_BPP = "BPP";
            public const string DEF_ATTR_BRIGHTNESS = "BRIGHTNESS";
            /// <summary>
            /// The six header and footer position names are CENTER, LEFT and RIGHT, each with
            /// HEADER and FOOTER. They are split across three places in the list by their first
            /// word.
            /// </summary>
            public const string DEF_ATTR_CENTERFOOTER = "CENTERFOOTER";
            public const string DEF_ATTR_CENTERHEADER = "CENTERHEADER";
            public const string DEF_ATTR_CHECKBOX = "CHECKBOX";
            public const string DEF_ATTR_COLOR = "COLOR";
            public const string DEF_ATTR_COLORECO = "COLORECO";
            public const string DEF_ATTR_CONFIRMCOLORPRINT = "CONFIRMCOLORPRINT";
            public const string DEF_ATTR_CONFIRMPRINT = "CONFIRMPRINT";
            public const string DEF_ATTR_CONSTRAINT = "CONSTRAINT";
            public const string DEF_ATTR_CONTRAST = "CONTRAST";
            public const string DEF_ATTR_COPYRIGHTCOLOR = "COPYRIGHTCOLOR";
            public const string DEF_ATTR_COUNTRY = "COUNTRY";
            public const string DEF_ATTR_COVER = "COVER";
            public const string DEF_ATTR_CUSTOMPAPER = "CUSTOMPAPER";
            public const string DEF_ATTR_CUTSHEET = "CUTSHEET";
            public const string DEF_ATTR_DEFAULTJOBNAME = "DEFAULTJOBNAME";
            /// <summary>
            /// The identifier says DEFPAGE but the value is "DEFAULTPAGE"; the same shortening
            /// appears in DEF_ATTR_DOCPROPERTY, whose value is "DOCUMENTPROPERTY".
            /// </summary>
            public const string DEF_ATTR_DEFPAGE = "DEFAULTPAGE";
            public const string DEF_ATTR_DEFAULTUSERNAME = "DEFAULTUSERNAME";
            public const string DEF_ATTR_DELETABLE = "DELETABLE";
            public const string DEF_ATTR_DESCRIPTION = "DESCRIPTION";
            public const string DEF_ATTR_DEVICE = "DEVICE";
            public const string DEF_ATTR_DISABLE = "DISABLE";
            public const string DEF_ATTR_DISPLAYNAME = "DISPLAYNAME";
            public const string DEF_ATTR_DOCPROPERTY = "DOCUMENTPROPERTY";
            public const string DEF_ATTR_DRAWPERSIDE = "DRAWPERSIDE";
            public const string DEF_ATTR_DRIVERVERSIONCOLOR = "DRIVERVERSIONCOLOR";
            public const string DEF_ATTR_DYNAMICQUEUE = "DYNAMICQUEUE";
            public const string DEF_ATTR_EDITCUSTOMPAPER = "EDITCUSTOMPAPER";
            public const string DEF_ATTR_EEDSL = "EEDSL";
            public const string DEF_ATTR_ENCRYPTEDPASSWORD = "ENCRYPTEDPASSWORD";
            public const string DEF_ATTR_ENCRYPTION = "ENCRYPTION";
            public const string DEF_ATTR_ENHANCEDDLG = "ENHANCEDDLG";
            public const string DEF_ATTR_ENHANCEDSLIDER = "ENHANCEDSLIDER";
            public const string DEF_ATTR_ENVELOPE = "ENVELOPE";
            public const string DEF_ATTR_ERRATIO = "ERRATIO";
            public const string DEF_ATTR_EXTUITYPE = "EXTUITYPE";
            public const string DEF_ATTR_FACENAME = "FACENAME";
            public const string DEF_ATTR_FEATURES = "FEATURES";
            public const string DEF_ATTR_FEEDDIRECTION = "FEEDDIRECTION";
            public const string DEF_ATTR_FIRSTPAGE = "FIRSTPAGE";
            public const string DEF_ATTR_FITPAGE = "FITPAGE";
            public const string DEF_ATTR_FOLDMETHOD = "FOLDMETHOD";
            /// <summary>
            /// The list is mostly alphabetical by value, but FONTSIZEMIN comes before FONTSIZEMAX
            /// and IMAGEQUALITY before IMAGEPATH. Order has no effect on behaviour, since each
            /// constant stands alone.
            /// </summary>
            public const string DEF_ATTR_FONTSIZEMIN = "FONTSIZEMIN";
            public const string DEF_ATTR_FONTSIZEMAX = "FONTSIZEMAX";
            public const string DEF_ATTR_FPPT = "FPPT";
            public const string DEF_ATTR_GRAY = "GRAY";
            public const string DEF_ATTR_GREEN = "GREEN";
            public const string DEF_ATTR_GROUP = "GROUP";
            public const string DEF_ATTR_GUTTER = "GUTTER";
            public const string DEF_ATTR_HEIGHT = "HEIGHT";
            public const string DEF_ATTR_HIDDEN = "HIDDEN";
            public const string DEF_ATTR_HIDEEXCEPTIONDUPLEX = "HIDEEXCEPTIONDUPLEX";
            public const string DEF_ATTR_HIDEFRONTBACKDIFMARGIN = "HIDEFRONTBACKDIFMARGIN";
            public const string DEF_ATTR_HIDEMODELNAME = "HIDEMODELNAME";
            public const string DEF_ATTR_HIDEPWCONFIRM = "HIDEPWCONFIRM";
            public const string DEF_ATTR_HIDEUSERID = "HIDEUSERID";
            public const string DEF_ATTR_ICON = "ICON";
            /// <summary>
            /// "ID" is a leading part of "IDENCRYPTION", so matching by StartsWith would treat both
            /// as the same attribute. The same holds for LAYOUT and LAYOUTVERSION, PIN and PIN2 or
            /// PINCODEENCRYPTION, RTL and RTLBOOKSHELF, and STARTUP and its two longer forms. Only
            /// exact equality keeps them apart.
            /// </summary>
            public const string DEF_ATTR_ID = "ID";
            public const string DEF_ATTR_IDENCRYPTION = "IDENCRYPTION";
            public const string DEF_ATTR_IGNOREORIENTATION = "IGNOREORIENTATION";
            public const string DEF_ATTR_IGNORERANGES = "IGNORERANGES";
            public const string DEF_ATTR_IMAGEALIGNEDRIGHT = "IMAGEALIGNEDRIGHT";
            public const string DEF_ATTR_IMAGEQUALITY = "IMAGEQUALITY";
            public const string DEF_ATTR_IMAGEPATH = "IMAGEPATH";
            public const string DEF_ATTR_JOBINVALIDTKN = "JOBINVALIDTKN";
            public const string DEF_ATTR_JOBMONITOR = "JOBMONITOR";
            public const string DEF_ATTR_JOBVALIDTKN = "JOBVALIDTKN";
            public const string DEF_ATTR_KEEPJOBACCOUNTINGVALUE = "KEEPJOBACCOUNTINGVALUE";
            public const string DEF_ATTR_KEEPPRINTMODEVALUE = "KEEPPRINTMODEVALUE";
            public const string DEF_ATTR_KEY = "KEY";
            public const string DEF_ATTR_KOREANSUPPORT = "KOREANSUPPORT";
            public const string DEF_ATTR_LARGE = "LARGE";
            public const string DEF_ATTR_LAYOUT = "LAYOUT";
            public const string DEF_ATTR_LAYOUTVERSION = "LAYOUTVERSION";
            public const string DEF_ATTR_LEFT = "LEFT";
            public const string DEF_ATTR_LEFTFOOTER = "LEFTFOOTER";
            public const string DEF_ATTR_LEFTHEADER = "LEFTHEADER";
            public const string DEF_ATTR_LEVEL = "LEVEL";
            public const string DEF_ATTR_LOCK = "LOCK";
            public const string DEF_ATTR_LOGOIMAGE = "LOGOIMAGE";
            public const string DEF_ATTR_LSROTATE = "LSROTATE";
            public const string DEF_ATTR_MAILBOX = "MAILBOX";
            /// <summary>
            /// MAX and MIN are generic bound names, while more specific bounds such as MAXHEIGHT
            /// and MINHEIGHT exist as their own constants. A lookup of "MAX" does not find
            /// "MAXHEIGHT" under exact comparison.
            /// </summary>
            public const string DEF_ATTR_MAX = "MAX";
            public const string DEF_ATTR_MAXDOMAINLEN = "MAXDOMAINLEN";
            public const string DEF_ATTR_MAXGUTTER = "MAXGUTTER";
            public const string DEF_ATTR_MAXHEIGHT = "MAXHEIGHT";
            public const string DEF_ATTR_MAXPASS = "MAXPASS";
            public const string DEF_ATTR_MAXPINCODE = "MAXPINCODE";
            public const string DEF_ATTR_MAXRANGE = "MAXRANGE";
            public const string DEF_ATTR_MAXSET = "MAXSET";
            public const string DEF_ATTR_MAXSHEETSPERSET = "MAXSHEETSPERSET";
            public const string DEF_ATTR_MAXSHEETSPERSETFOLD = "MAXSHEETSPERSETFOLD";
            public const string DEF_ATTR_MAXSHEETSPERSETFOLDSTAPLE = "MAXSHEETSPERSETFOLDSTAPLE";
            public const string DEF_ATTR_MAXUSERID = "MAXUSERID";
            public const string DEF_ATTR_MAXVSET = "MAXVSET";
            public const string DEF_ATTR_MAXWIDTH = "MAXWIDTH";
            public const string DEF_ATTR_MDL = "MDL";
            public const string DEF_ATTR_METRIC = "METRIC";
            public const string DEF_ATTR_MIN = "MIN";
            public const string DEF_ATTR_MINGUTTER = "MINGUTTER";
            public const string DEF_ATTR_MINHEIGHT = "MINHEIGHT";
            public const string DEF_ATTR_MINMARGIN = "MINMARGIN";
            public const string DEF_ATTR_MINPASS = "MINPASS";
            public const string DEF_ATTR_MINPINCODE = "MINPINCODE";
            public const string DEF_ATTR_MINRANGE = "MINRANGE";
            public const string DEF_ATTR_MINRATIO = "MINRATIO";
            public const string DEF_ATTR_MINWIDTH = "MINWIDTH";
            public const string DEF_ATTR_MIRROR = "MIRROR";
            public const string DEF_ATTR_MODE = "MODE";
            public const string DEF_ATTR_MODELNAME = "MODELNAME";
            /// <summary>
            /// The value holds the literal text "%u", which .NET composite formatting does not
            /// recognise because it uses braces. string.Format leaves this value unchanged, so a
            /// tray number can only be put in by replacing that text directly. It is also the one
            /// value here with a lower-case letter and a symbol.
            /// </summary>
            public const string DEF_ATTR_MP_OPTTRAY_N = "MPOPTIONALTRAY%u";
            public const string DEF_ATTR_NAME = "NAME";
            public const string DEF_ATTR_NONREDUCEDBOOKLET = "NONREDUCEDBOOKLET";
            public const string DEF_ATTR_NUPBORDER = "NUPBORDER";
            public const string DEF_ATTR_NUPBORDERSCALE = "NUPBORDERSCALE";
            public const string DEF_ATTR_NUPCOUNT = "NUPCOUNT";
            public const string DEF_ATTR_NUPLAYOUT = "NUPLAYOUT";
            public const string DEF_ATTR_OEMNAME = "OEMNAME";
            public const string DEF_ATTR_OEMNAMECOLOR = "OEMNAMECOLOR";
            /// <summary>
            /// DEF_ATTR_ON is the all-capitals form; it differs from Defs.KEYWORD_ON ("On") only in
            /// case.
            /// </summary>
            public const string DEF_ATTR_ON = "ON";
            public const string DEF_ATTR_OPTIONALDADF = "OPTIONALDADF";
            public const string DEF_ATTR_OPTIONALFINISHER = "OPTIONALFINISHER";
            public const string DEF_ATTR_OPTIONALHDD = "OPTIONALHDD";
            public const string DEF_ATTR_OPTIONALIMAGE = "OPTIONALIMAGE";
            /// <summary>
            /// The identifier shortens OUTPUT to OUT while the value keeps
            /// "OPTIONALINNEROUTPUTBIN"; DEF_ATTR_OPTIONALOUTBIN below does the same with
            /// "OPTIONALOUTPUTBIN".
            /// </summary>
            public const string DEF_ATTR_OPTIONALINNEROUTBIN = "OPTIONALINNEROUTPUTBIN";
            public const string DEF_ATTR_OPTIONALOUTBIN = "OPTIONALOUTPUTBIN";
            /// <summary>
            /// Optional trays appear as fixed constants: the unnumbered OPTIONALTRAY followed by
            /// OPTIONALTRAY2 through OPTIONALTRAY6, five numbered names in all. They carry no
            /// placeholder, unlike DEF_ATTR_MP_OPTTRAY_N.
            /// </summary>
            public const string DEF_ATTR_OPTIONALTRAY = "OPTIONALTRAY";
            public const string DEF_ATTR_OPTIONALTRAY2 = "OPTIONALTRAY2";
            public const string DEF_ATTR_OPTIONALTRAY3 = "OPTIONALTRAY3";
            public const string DEF_ATTR_OPTIONALTRAY4 = "OPTIONALTRAY4";
            public const string DEF_ATTR_OPTIONALTRAY5 = "OPTIONALTRAY5";
            public const string DEF_ATTR_OPTIONALTRAY6 = "OPTIONALTRAY6";
            public const string DEF_ATTR_OUTPUTBIN = "OUTPUTBIN";
            public const string DEF_ATTR_OUTPUTPATH = "OUTPUTPATH";
            public const string DEF_ATTR_OUTPUTTYPE = "OUTPUTTYPE";
            public const string DEF_ATTR_PAPERLENGTH = "PAPERLENGTH";
            public const string DEF_ATTR_PAPERSIZE = "PAPERSIZE";
            public const string DEF_ATTR_PAPERSOURCE = "PAPERSOURCE";
            public const string DEF_ATTR_PAPERTYPE = "PAPERTYPE";
            public const string DEF_ATTR_PAPERWIDTH = "PAPERWIDTH";
            public const string DEF_ATTR_PASS = "PASS";
            public const string DEF_ATTR_PATH = "PATH";
            public const string DEF_ATTR_PATTERN = "PATTERN";
            public const string DEF_ATTR_PCLCOMMAND = "PCLCOMMAND";
            public const string DEF_ATTR_PERMISSION = "PERMISSION";
            /// <summary>
            /// PIN2 is PIN with a trailing digit, so any prefix or contains test on "PIN" would
            /// also accept PIN2 and PINCODEENCRYPTION.
            /// </summary>
            public const string DEF_ATTR_PIN = "PIN";
            public const string DEF_ATTR_PIN2 = "PIN2";
            public const string DEF_ATTR_PINCODEENCRYPTION = "PINCODEENCRYPTION";
            public const string DEF_ATTR_PINCODEINVALIDTKN = "PINCODEINVALIDTKN";
            public const string DEF_ATTR_PJLCOMMAND = "PJLCOMMAND";
            public const string DEF_ATTR_POPUP = "POPUP";
            public const string DEF_ATTR_PORTRAIT = "PORTRAIT";
            public const string DEF_ATTR_POSTERCOUNT = "POSTERCOUNT";
            public const string DEF_ATTR_POSTEROVERLAP = "POSTEROVERLAP";
            public const string DEF_ATTR_PPDINDEX = "PPDINDEX";
            public const string DEF_ATTR_PPDKEYWORD = "PPDKEYWORD";
            public const string DEF_ATTR_PREBOOKLET = "PREBOOKLET";
            public const string DEF_ATTR_PREFERREDCOLORCHECK = "PREFERREDCOLORCHECK";
            public const string DEF_ATTR_PREFERREDCOLORCOMBO = "PREFERREDCOLORCOMBO";
            public const string DEF_ATTR_PREVENTPOPUP = "PREVENTPOPUP";
            public const string DEF_ATTR_PRINTERNAMECOLOR = "PRINTERNAMECOLOR";
            public const string DEF_ATTR_PRINTERNAMEFONTBOLD = "PRINTERNAMEFONTBOLD";
            public const string DEF_ATTR_PRINTERTYPE = "PRINTERTYPE";
            public const string DEF_ATTR_PRINTERTYPECOLOR = "PRINTERTYPECOLOR";
            public const string DEF_ATTR_PRIVATE = "PRIVATE";
            public const string DEF_ATTR_PSBOOKLET = "PSBOOKLET";
            public const string DEF_ATTR_PSFITPAGE = "PSFITPAGE";
            public const string DEF_ATTR_PSNAME = "PSNAME";
            public const string DEF_ATTR_PSPRIVATENS = "PSPRIVATENS";
            public const string DEF_ATTR_PUBLIC = "PUBLIC";
            public const string DEF_ATTR_PWINVALIDTKN = "PWINVALIDTKN";
            public const string DEF_ATTR_PWVALIDTKN = "PWVALIDTKN";
            /// <summary>
            /// QUERYCHECK and QUERYEXT share the QUERY prefix, so only a full-string match tells
            /// them apart.
            /// </summary>
            public const string DEF_ATTR_QUERYCHECK = "QUERYCHECK";
            public const string DEF_ATTR_QUERYEXT = "QUERYEXT";
            public const string DEF_ATTR_RED = "RED";
            public const string DEF_ATTR_REDUCEDMARGIN = "REDUCEDMARGIN";
            public const string DEF_ATTR_RESET = "RESET";
            public const string DEF_ATTR_RESTORABLE = "RESTORABLE";
            public const string DEF_ATTR_REVERSE = "REVERSE";
            public const string DEF_ATTR_RIGHT = "RIGHT";
            public const string DEF_ATTR_RIGHTFOOTER = "RIGHTFOOTER";
            public const string DEF_ATTR_RIGHTHEADER = "RIGHTHEADER";
            public const string DEF_ATTR_ROTATE = "ROTATE";
            public const string DEF_ATTR_RTL = "RTL";
            public const string DEF_ATTR_RTLBOOKSHELF = "RTLBOOKSHELF";
            public const string DEF_ATTR_SATURATION = "SATURATION";
            public const string DEF_ATTR_SCALE = "SCALE";
            public const string DEF_ATTR_SECTION = "SECTION";
            public const string DEF_ATTR_SECURE = "SECURE";
            public const string DEF_ATTR_SHADE = "SHADE";
            public const string DEF_ATTR_SHARED = "SHARED";
            /// <summary>
            /// The eight shift names cover BACK and FRONT, each on X and Y, each with and without
            /// an OFFSET suffix. SHIFTSAME follows them. Every plain name is a leading part of its
            /// OFFSET partner, for example "SHIFTBACKX" inside "SHIFTBACKXOFFSET".
            /// </summary>
            public const string DEF_ATTR_SHIFTBACKX = "SHIFTBACKX";
            public const string DEF_ATTR_SHIFTBACKXOFFSET = "SHIFTBACKXOFFSET";
            public const string DEF_ATTR_SHIFTBACKY = "SHIFTBACKY";
            public const string DEF_ATTR_SHIFTBACKYOFFSET = "SHIFTBACKYOFFSET";
            public const string DEF_ATTR_SHIFTFRONTX = "SHIFTFRONTX";
            public const string DEF_ATTR_SHIFTFRONTXOFFSET = "SHIFTFRONTXOFFSET";
            public const string DEF_ATTR_SHIFTFRONTY = "SHIFTFRONTY";
            public const string DEF_ATTR_SHIFTFRONTYOFFSET = "SHIFTFRONTYOFFSET";
            public const string DEF_ATTR_SHIFTSAME = "SHIFTSAME";
            public const string DEF_ATTR_SHOWDMCHANGES = "SHOWDMCHANGES";
            public const string DEF_ATTR_SHOWVERSIONINLOGO = "SHOWVERSIONINLOGO";
            public const string DEF_ATTR_SHOWWARNING = "SHOWWARNING";
            public const string DEF_ATTR_SINGLEPAGE = "SINGLEPAGE";
            public const string DEF_ATTR_SIZE = "SIZE";
            public const string DEF_ATTR_SMARTVALIDATE = "SMARTVALIDATE";
            public const string DEF_ATTR_STARTPOSX = "STARTPOSX";
            public const string DEF_ATTR_STARTPOSY = "STARTPOSY";
            public const string DEF_ATTR_STARTUP = "STARTUP";
            public const string DEF_ATTR_STARTUPCHECK = "STARTUPCHECK";
            public const string DEF_ATTR_STARTUPCURRENT = "STARTUPCURRENT";
            public const string DEF_ATTR_STATICPREVIEW = "STATICPREVIEW";
            public const string DEF_ATTR_STORE = "STORE";
            public const string DEF_ATTR_STYLE = "STYLE";
            public const string DEF_ATTR_SUPPORTADMINFORCED = "SUPPORTADMINFORCED";
            public const string DEF_ATTR_SUPPORTALIGNMENT = "SUPPORTALIGNMENT";
            /// <summary>
            /// The SUPPORT names are a run of eleven values sharing that prefix, from
            /// SUPPORTADMINFORCED to SUPPORTWEIGHT. SUPPRESSPOPUPS follows them alphabetically but
            /// does not share the prefix.
            /// </summary>
            public const string DEF_ATTR_SUPPORTDOCUMENTBOX = "SUPPORTDOCUMENTBOX";
            public const string DEF_ATTR_SUPPORTGIF = "SUPPORTGIF";
            public const string DEF_ATTR_SUPPORTIMAGE = "SUPPORTIMAGE";
            public const string DEF_ATTR_SUPPORTMULTIPLE = "SUPPORTMULTIPLE";
            public const string DEF_ATTR_SUPPORTNAMECOMPUTER = "SUPPORTNAMECOMPUTER";
            public const string DEF_ATTR_SUPPORTNAMEDOMAIN = "SUPPORTNAMEDOMAIN";
            public const string DEF_ATTR_SUPPORTNAMELOGON = "SUPPORTNAMELOGON";
            public const string DEF_ATTR_SUPPORTUSB = "SUPPORTUSB";
            public const string DEF_ATTR_SUPPORTWEIGHT = "SUPPORTWEIGHT";
            public const string DEF_ATTR_SUPPRESSPOPUPS = "SUPPRESSPOPUPS";
            public const string DEF_ATTR_TEXTALIGNEDLEFT = "TEXTALIGNEDLEFT";
            public const string DEF_ATTR_TIME = "TIME";
            public const string DEF_ATTR_TOP = "TOP";
            /// <summary>
            /// TRAY1 and TRAY34 are single constants, each with digits in the value, so "TRAY34" is
            /// one name and is not built from two tray numbers.
            /// </summary>
            public const string DEF_ATTR_TRAY1 = "TRAY1";
            public const string DEF_ATTR_TRAY34 = "TRAY34";
            public const string DEF_ATTR_TRAYTYPE = "TRAYTYPE";
            public const string DEF_ATTR_TUISL = "TUISL";
            public const string DEF_ATTR_TYPE = "TYPE";
            public const string DEF_ATTR_UIDINVALIDTKN = "UIDINVALIDTKN";
            public const string DEF_ATTR_UIDVALIDTKN = "UIDVALIDTKN";
            public const string DEF_ATTR_UNLOCKCONFIRM = "UNLOCKCONFIRM";
            public const string DEF_ATTR_UNLOCKJOBNAME = "UNLOCKJOBNAME";
            /// <summary>
            /// The UNLOCK names come as a run of six sharing that prefix: CONFIRM, JOBNAME,
            /// PASSENCRYPTION, PASSWORD, PERMISSION and USERID.
            /// </summary>
            public const string DEF_ATTR_UNLOCKPASSENCRYPTION = "UNLOCKPASSENCRYPTION";
            public const string DEF_ATTR_UNLOCKPASSWORD = "UNLOCKPASSWORD";
            public const string DEF_ATTR_UNLOCKPERMISSION = "UNLOCKPERMISSION";
            public const string DEF_ATTR_UNLOCKUSERID = "UNLOCKUSERID";
            public const string DEF_ATTR_UPDATENOW = "UPDATENOW";
            public const string DEF_ATTR_USEDETAILS = "USEDETAILS";
            public const string DEF_ATTR_USEEXTERNAL = "USEEXTERNAL";
            public const string DEF_ATTR_USEFILE = "USEFILE";
            public const string DEF_ATTR_USEGRAPHICSDLLBORDER = "USEGRAPHICSDLLBORDER";
            public const string DEF_ATTR_USELINKS = "USELINKS";
            public const string DEF_ATTR_USERBOX = "USERBOX";
            public const string DEF_ATTR_USERID = "USERID";
            public const string DEF_ATTR_VALUE = "VALUE";
            /// <summary>
            /// VALUEGREATERTHAN and VALUELESSTHAN both begin with VALUE, the plain attribute just
            /// above. A prefix test on "VALUE" would match all three, so they need exact
            /// comparison.
            /// </summary>
            public const string DEF_ATTR_VALUEGREATERTHAN = "VALUEGREATERTHAN";
            public const string DEF_ATTR_VALUELESSTHAN = "VALUELESSTHAN";
            public const string DEF_ATTR_VERIFY = "VERIFY";
            public const string DEF_ATTR_VISIBLEPRESETSCOUNT = "VISIBLEPRESETSCOUNT";
            public const string DEF_ATTR_WAKEUP = "WAKEUP";
            public const string DEF_ATTR_WARMUP = "WARMUP";
            public const string DEF_ATTR_WEBTS = "WEBTS";
            public const string DEF_ATTR_WIDTH = "WIDTH";
            public const string DEF_ATTR_XPOSITION = "XPOSITION";
            public const string DEF_ATTR_YPOSITION = "YPOSITION";
            /// <summary>
            /// YRESOLUTION is the last name in the table and has no X counterpart here. XPOSITION
            /// and YPOSITION, just above it, do form a pair.
            /// </summary>
            public const string DEF_ATTR_YRESOLUTION = "YRESOLUTION";
        }
    }
}
