/*
 * Wraps a WatermarkData record as a bindable view model: each property reads or writes one field
 * of the record and raises PropertyChanged. Three cached values sit beside the record: a display
 * name override, the derived angle type, and an angle saved while a fixed orientation is chosen.
 * Replacing Data clears all three and signals that every property changed. Font color and shade
 * are stored as one packed color and split into indices of WatermarkColorsTable.
 */
namespace TouchBasedUI
{
    using System.ComponentModel;
    using Common;
    using System;
    using System.Linq;

    public class WatermarkViewModel : INotifyPropertyChanged
    {
        private WatermarkData data;
        /// <summary>
        /// Overrides szName for display until DisplayName or Message is set or Data is replaced.
        /// </summary>
        private string displayName;
        private string angleType;
        /// <summary>
        /// Holds the custom angle while Horizontal or Vertical is chosen, and is restored when the
        /// Angle type is chosen again.
        /// </summary>
        private short? savedAngle;

        public WatermarkViewModel(WatermarkData data)
        {
            this.data = data;
        }

        public WatermarkViewModel(WatermarkData data, string displayName)
        {
            this.data = data;
            this.displayName = displayName;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public WatermarkData Data
        {
            get { return data; }
            set
            {
                data = value;
                displayName = null;
                angleType = null;
                savedAngle = null;
                // A null property name tells WPF bindings that all properties changed.
                this.OnPropertyChanged(null);
            }
        }

        public string DisplayName
        {
            get
            {
                return displayName ?? data.szName;
            }
            set
            {
                displayName = null;
                data.szName = value;
                this.OnPropertyChanged("DisplayName");
            }
        }

        public string Message
        {
            get
            {
                return data.szText;
            }
            set
            {
                data.szText = value;
                // Setting the text also makes it the name, so ReadOnly, which depends on szName,
                // changes with it and is notified.
                data.szName = value;
                displayName = null;
                this.OnPropertyChanged("Message");
                this.OnPropertyChanged("DisplayName");
                this.OnPropertyChanged("ReadOnly");
            }
        }

        /// <summary>
        /// The image file of an image watermark. Unlike Message, it leaves the name as it is.
        /// </summary>
        public string ImagePath
        {
            get
            {
                return data.szText;
            }
            set
            {
                data.szText = value;
                this.OnPropertyChanged("ImagePath");
            }
        }

        public string AngleType
        {
            get
            {
                // The angle type is derived from wAngle on first read and cached until the setter
                // or a new Data replaces it: 0 is horizontal, 90 vertical, and any other angle
                // custom.
                if (angleType == null)
                {
                    switch (data.wAngle)
                    {
                        case 0:
                            angleType = WatermarkPopup.Angle_Horizontal;
                            break;
                        case 90:
                            angleType = WatermarkPopup.Angle_Vertical;
                            break;
                        default:
                            angleType = WatermarkPopup.Angle_Angle;
                            break;
                    }
                }
                return angleType;
            }
            set
            {
                angleType = value;
                // Traced from wAngle 45: Horizontal saves 45 and sets 0, Vertical keeps the saved
                // 45 and sets 90, and Angle restores 45 and clears the save. A value matching no
                // case is cached but leaves wAngle unchanged.
                switch (angleType)
                {
                    case WatermarkPopup.Angle_Horizontal:
                        if (!savedAngle.HasValue)
                            savedAngle = data.wAngle;
                        data.wAngle = 0;
                        break;
                    case WatermarkPopup.Angle_Vertical:
                        if (!savedAngle.HasValue)
                            savedAngle = data.wAngle;
                        data.wAngle = 90;
                        break;
                    case WatermarkPopup.Angle_Angle:
                        if (savedAngle.HasValue)
                        {
                            data.wAngle = savedAngle.Value;
                            savedAngle = null;
                        }
                        break;
                }
                this.OnPropertyChanged("AngleType");
                this.OnPropertyChanged("Angle");
                this.OnPropertyChanged("IsAngleEditEnabled");
            }
        }

        public bool IsAngleEditEnabled
        {
            get
            {
                return this.AngleType == WatermarkPopup.Angle_Angle;
            }
        }

        public short Angle
        {
            get
            {
                return data.wAngle;
            }
            set
            {
                data.wAngle = value;
                this.OnPropertyChanged("Angle");
            }
        }

        public bool IsFirstPage
        {
            // Any nonzero field reads as true; the setter writes 1 or 0.
            get { return data.bFirstPage != 0; }
            set
            {
                data.bFirstPage = (ushort)(value ? 1 : 0);
                this.OnPropertyChanged("IsFirstPage");
            }
        }

        public bool IsDrawPerSide
        {
            get { return data.DrawPerSide != 0; }
            set
            {
                data.DrawPerSide = (ushort)(value ? 1 : 0);
                this.OnPropertyChanged("IsDrawPerSide");
            }
        }

        public string FontName
        {
            get { return data.szFaceName; }
            set
            {
                data.szFaceName = value;
                this.OnPropertyChanged("FontName");
            }
        }

        public ushort FontStyle
        {
            get { return data.wStyle; }
            set
            {
                data.wStyle = value;
                this.OnPropertyChanged("FontStyle");
            }
        }

        public ushort FontSize
        {
            get { return data.wSize; }
            set
            {
                data.wSize = value;
                this.OnPropertyChanged("FontSize");
            }
        }

        public int FontColorIndex
        {
            get
            {
                // Returns the row containing the packed color; when the lookup yields null, the
                // result is row 1.
                return WatermarkColorsTable.ColorsTable.IndexOf(colorTable => colorTable.Any(color => color == data.dwColor)) ?? 1;
            }
            set
            {
                // The current shade is read before writing, so changing the color keeps the shade.
                // For example, red shade 2 (0x8080ff) set to row 6 becomes blue shade 2, packed
                // 0xff8080.
                int shadeIndex = FontShadeIndex;
                data.dwColor = WatermarkColorsTable.GetColorValue(value, shadeIndex);
                this.OnPropertyChanged("FontColorIndex");
            }
        }

        public int FontShadeIndex
        {
            get
            {
                // Returns the color's column within the first row that contains it, or 0 when no
                // row does.
                return (from colorTable in WatermarkColorsTable.ColorsTable
                        select colorTable.IndexOf(color => color == data.dwColor))
                    .FirstOrDefault(index => index.HasValue) ?? 0;
            }
            set
            {
                // Keeps the current row while changing the shade. A color not in the table counts
                // as row 1, through FontColorIndex.
                int colorIndex = FontColorIndex;
                data.dwColor = WatermarkColorsTable.GetColorValue(colorIndex, value);
                this.OnPropertyChanged("FontShadeIndex");
            }
        }

        public bool ReadOnly
        {
            get { return string.IsNullOrEmpty(data.szName); }
        }

        public Alignment Alignment
        {
            // The raw field is cast directly, so a value not defined in Alignment passes through
            // unchanged.
            get { return (Alignment)data.wAlignment; }
            set
            {
                data.wAlignment = (ushort)value;
                this.OnPropertyChanged("Alignment");
            }
        }

        public ushort Scale
        {
            get { return data.wScale; }
            set
            {
                data.wScale = value;
                this.OnPropertyChanged("Scale");
            }
        }

        public bool IsImageWatermarkType
        {
            get { return data.wType == (ushort)DevModeDef.WatermarkType.WatermarkImage; }
        }

        protected void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }
    }
}
