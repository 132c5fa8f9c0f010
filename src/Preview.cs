using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TouchBasedUI.Common;

namespace TouchBasedUI
{
    /// <summary>
    /// The page preview beside the main tab: a plain drawing of the sheet from the current option
    /// values (orientation and paper, n-up with its borders, duplex as a second sheet behind,
    /// colour or gray text, toner save as lighter text, the watermark's name across the page and
    /// the paper's name below). It is drawn again whenever the settings change. A missing option
    /// counts as its plainest value.
    /// </summary>
    public class Preview : UserControl
    {
        #region Fields

        // The drawing's own units; the image scales it to the control.
        private const double AreaWidth = 260;
        private const double AreaHeight = 340;
        private const double CaptionHeight = 30;
        private const double SheetOffset = 8;

        /// <summary>
        /// Pages per sheet by NupCount value (list positions, not counts).
        /// </summary>
        private static readonly int[] NupPages = { 1, 2, 4, 6, 9, 16, 8 };

        private readonly FeatureOptionInfo orientation;
        private readonly FeatureOptionInfo layoutMode;
        private readonly FeatureOptionInfo nupCount;
        private readonly FeatureOptionInfo colorMode;
        private readonly FeatureOptionInfo duplex;
        private readonly FeatureOptionInfo width;
        private readonly FeatureOptionInfo height;
        private readonly FeatureOptionInfo tonerSave;
        private readonly FeatureOptionSetInfo paperSize;
        private readonly FeatureOptionSetInfo waterMark;
        private readonly FeatureOptionSetInfo nupBorder;
        private readonly ServiceAggregator aggregator;
        private readonly DrawingGroup drawing = new DrawingGroup();

        #endregion

        public Preview(FeatureOptionInfo orientation, FeatureOptionSetInfo rotate, FeatureOptionInfo layoutMode, FeatureOptionInfo nupCount,
            FeatureOptionInfo colorMode, FeatureOptionInfo duplex, FeatureOptionInfo nupLayout, FeatureOptionInfo secureMode,
            FeatureOptionInfo posterDivision, FeatureOptionSetInfo paperSize, FeatureOptionInfo width, FeatureOptionInfo height,
            FeatureOptionSetInfo previewLayout, FeatureOptionSetInfo waterMark, FeatureOptionSetInfo quality, FeatureOptionSetInfo ecoType,
            FeatureOptionSetInfo nupBorder, FeatureOptionInfo docType, FeatureOptionInfo tonerSave, FeatureOptionInfo headerFooter,
            ServiceAggregator aggregator)
        {
            if (aggregator == null)
                throw new ArgumentNullException("aggregator");

            this.orientation = orientation;
            this.layoutMode = layoutMode;
            this.nupCount = nupCount;
            this.colorMode = colorMode;
            this.duplex = duplex;
            this.width = width;
            this.height = height;
            this.tonerSave = tonerSave;
            this.paperSize = paperSize;
            this.waterMark = waterMark;
            this.nupBorder = nupBorder;
            this.aggregator = aggregator;

            Width = 280;
            Content = new Image { Source = new DrawingImage(drawing), Stretch = Stretch.Uniform, Margin = new Thickness(10) };
            Draw();
            aggregator.BatchUpdate.ValuesUpdated += (s, e) => Draw();
        }

        /// <summary>
        /// The option's value as a number, or -1 when there is no option or no number.
        /// </summary>
        private static int NumberOf(FeatureOptionInfo option)
        {
            return option != null && option.Value is IConvertible ? Convert.ToInt32(option.Value) : -1;
        }

        private void Draw()
        {
            using (DrawingContext dc = drawing.Open())
            {
                // Fixes the drawing's bounds, so the scale does not change with the content.
                dc.DrawRectangle(Brushes.Transparent, null, new Rect(0, 0, AreaWidth, AreaHeight));

                // The sheet: custom width and length when given (A4 otherwise), turned for
                // landscape.
                double pw = 210, ph = 297;
                if (NumberOf(width) > 0 && NumberOf(height) > 0)
                {
                    pw = NumberOf(width);
                    ph = NumberOf(height);
                }
                bool landscape = NumberOf(orientation) == DevModeDef.DMORIENT_LANDSCAPE;
                if (landscape != pw > ph)
                {
                    double t = pw;
                    pw = ph;
                    ph = t;
                }
                double scale = Math.Min((AreaWidth - SheetOffset) / pw, (AreaHeight - CaptionHeight - SheetOffset) / ph);
                var sheet = new Rect((AreaWidth - pw * scale) / 2, SheetOffset + (AreaHeight - CaptionHeight - SheetOffset - ph * scale) / 2,
                    pw * scale, ph * scale);

                var pen = new Pen(Brushes.Gray, 1);
                // Duplex: the back side shows as a second sheet behind.
                if (NumberOf(duplex) > 0)
                {
                    var back = sheet;
                    back.Offset(SheetOffset, -SheetOffset);
                    dc.DrawRectangle(Brushes.WhiteSmoke, pen, back);
                }
                dc.DrawRectangle(Brushes.White, pen, sheet);

                DrawPages(dc, sheet, landscape);

                // The watermark's name, across the sheet; the list's "edit" and "image" entries
                // are no watermark.
                if (waterMark != null && waterMark.Value is WatermarkData
                    && !ReferenceEquals(waterMark.Value, SpecialConstants.WatermarkCombo_EditItem)
                    && !ReferenceEquals(waterMark.Value, SpecialConstants.WatermarkCombo_ImageItem))
                {
                    string name = ((WatermarkData)waterMark.Value).szName;
                    if (!string.IsNullOrEmpty(name))
                    {
                        var text = Text(name, 20, new SolidColorBrush(Color.FromArgb(0x80, 0xC0, 0x30, 0x30)));
                        dc.PushTransform(new RotateTransform(-45, sheet.X + sheet.Width / 2, sheet.Y + sheet.Height / 2));
                        dc.DrawText(text, new Point(sheet.X + (sheet.Width - text.Width) / 2, sheet.Y + (sheet.Height - text.Height) / 2));
                        dc.Pop();
                    }
                }

                if (paperSize != null)
                {
                    var caption = Text(aggregator.LangService.GetStringForValue(paperSize.Type, paperSize.Value) ?? string.Empty, 14, Brushes.Black);
                    dc.DrawText(caption, new Point((AreaWidth - caption.Width) / 2, AreaHeight - CaptionHeight + 6));
                }
            }
        }

        /// <summary>
        /// The pages on the sheet: one, or the n-up grid (more rows than columns on a portrait
        /// sheet), each with a few lines of text.
        /// </summary>
        private void DrawPages(DrawingContext dc, Rect sheet, bool landscape)
        {
            int pages = 1;
            int nup = NumberOf(nupCount);
            if (NumberOf(layoutMode) == (int)DevModeDef.LayoutMode.LayoutMultiple && nup >= 0 && nup < NupPages.Length)
                pages = NupPages[nup];

            int cols = (int)Math.Floor(Math.Sqrt(pages));
            while (pages % cols != 0)
                cols--;
            int rows = pages / cols;
            if (landscape)
            {
                int t = cols;
                cols = rows;
                rows = t;
            }

            Brush ink = NumberOf(colorMode) == (int)DevModeDef.ColorMode.Color ? Brushes.SteelBlue : Brushes.DimGray;
            double opacity = NumberOf(tonerSave) > 0 ? 0.4 : 1.0;
            var borderPen = NumberOf(nupBorder) > 0 ? new Pen(Brushes.DarkGray, 1) : null;
            double cw = sheet.Width / cols, ch = sheet.Height / rows;

            for (int r = 0; r < rows; r++)
            {
                for (int c = 0; c < cols; c++)
                {
                    var cell = new Rect(sheet.X + c * cw, sheet.Y + r * ch, cw, ch);
                    if (pages > 1 && borderPen != null)
                        dc.DrawRectangle(null, borderPen, cell);

                    cell.Inflate(-cell.Width * 0.12, -cell.Height * 0.1);
                    dc.PushOpacity(opacity);
                    for (int line = 0; line < 5; line++)
                    {
                        double lw = line == 4 ? cell.Width * 0.6 : cell.Width;
                        dc.DrawRectangle(ink, null, new Rect(cell.X, cell.Y + line * cell.Height / 5, lw, Math.Max(cell.Height / 20, 1)));
                    }
                    dc.Pop();
                }
            }
        }

        private FormattedText Text(string text, double size, Brush brush)
        {
            return new FormattedText(text, CultureInfo.CurrentUICulture, FlowDirection, new Typeface("Segoe UI"), size, brush,
                VisualTreeHelper.GetDpi(this).PixelsPerDip);
        }
    }
}
