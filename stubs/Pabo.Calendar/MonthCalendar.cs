/*
 * Stand-in for the third-party Pabo.Calendar MonthCalendar control, which no package registry
 * serves. It holds only the members the configuration program uses, written from those callers:
 * a month grid drawn by hand, date info per day (bold, colour), owner drawing of single days
 * through DayRender, month navigation by the header arrows within MinDate..MaxDate, single
 * selection, and DayDoubleClick with the day's date as text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace Pabo.Calendar
{
    public enum mcSelectionMode
    {
        None,
        One
    }

    public class DateItem
    {
        public DateTime Date { get; set; }
        public bool BoldedDate { get; set; }
        public Color DateColor { get; set; }
    }

    public delegate void DayRenderEventHandler(object sender, DayRenderEventArgs e);

    public class DayRenderEventArgs : EventArgs
    {
        public DayRenderEventArgs(DateTime date, Graphics graphics, int width, int height)
        {
            Date = date;
            Graphics = graphics;
            Width = width;
            Height = height;
        }

        public DateTime Date { get; private set; }
        public Graphics Graphics { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }

        /// <summary>Set by a handler that has drawn the day itself.</summary>
        public bool OwnerDraw { get; set; }
    }

    public delegate void DayClickEventHandler(object sender, DayClickEventArgs e);

    public class DayClickEventArgs : EventArgs
    {
        public DayClickEventArgs(string date)
        {
            Date = date;
        }

        /// <summary>The day in the calendar culture's short date format.</summary>
        public string Date { get; private set; }
    }

    public class ActiveMonth
    {
        private readonly Control owner;
        private int month = DateTime.Today.Month;
        private int year = DateTime.Today.Year;

        internal ActiveMonth(Control owner)
        {
            this.owner = owner;
        }

        public int Month
        {
            get { return month; }
            set
            {
                if (value < 1 || value > 12)
                {
                    throw new ArgumentOutOfRangeException("value");
                }
                month = value;
                owner.Invalidate();
            }
        }

        public int Year
        {
            get { return year; }
            set
            {
                if (value < 1 || value > 9998)
                {
                    throw new ArgumentOutOfRangeException("value");
                }
                year = value;
                owner.Invalidate();
            }
        }
    }

    public class TextProperties
    {
        public Font Font { get; set; }
        public Color TextColor { get; set; }
    }

    public class HeaderProperties : TextProperties
    {
        public Color BackColor1 { get; set; }
        public Color BackColor2 { get; set; }
    }

    public class CellColors
    {
        public Color BackColor { get; set; }
        public Color Border { get; set; }
    }

    public class DayColors
    {
        public Color Date { get; set; }
    }

    public class MonthColors
    {
        public MonthColors()
        {
            Focus = new CellColors { BackColor = SystemColors.ControlLight, Border = SystemColors.ControlDark };
            Selected = new CellColors { BackColor = SystemColors.Highlight, Border = SystemColors.ControlDarkDark };
            BackColor1 = Color.White;
            Days = new DayColors { Date = Color.Black };
        }

        public CellColors Focus { get; private set; }
        public CellColors Selected { get; private set; }
        public Color BackColor1 { get; set; }
        public DayColors Days { get; private set; }
    }

    public class Transparency
    {
        /// <summary>Alpha (0-255) of the day numbers.</summary>
        public int Text { get; set; }
    }

    public class MonthProperties
    {
        public MonthProperties()
        {
            Colors = new MonthColors();
            Transparency = new Transparency { Text = 255 };
            DateFont = Control.DefaultFont;
            TextFont = Control.DefaultFont;
        }

        public Image BackgroundImage { get; set; }
        public Font DateFont { get; set; }
        public Font TextFont { get; set; }
        public MonthColors Colors { get; private set; }
        public Transparency Transparency { get; private set; }
    }

    public class MonthCalendar : Control
    {
        private readonly List<DateItem> dates = new List<DateItem>();
        private CultureInfo culture = CultureInfo.CurrentCulture;
        private DateTime minDate = DateTime.MinValue;
        private DateTime maxDate = DateTime.MaxValue;
        private DateTime? focusDate;
        private DateTime? selectedDate;

        public MonthCalendar()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            ActiveMonth = new ActiveMonth(this);
            Header = new HeaderProperties { Font = new Font(Control.DefaultFont, FontStyle.Bold), TextColor = SystemColors.ControlText, BackColor1 = SystemColors.Control, BackColor2 = SystemColors.Control };
            Weekdays = new TextProperties { Font = Control.DefaultFont, TextColor = SystemColors.ControlText };
            Weeknumbers = new TextProperties { Font = Control.DefaultFont, TextColor = SystemColors.GrayText };
            Footer = new TextProperties { Font = Control.DefaultFont, TextColor = SystemColors.ControlText };
            Month = new MonthProperties();
            BorderColor = SystemColors.ControlDark;
            TodayColor = Color.Red;
            SelectionMode = mcSelectionMode.One;
            ShowFooter = true;
            ShowToday = true;
            Size = new Size(220, 180);
        }

        public event DayRenderEventHandler DayRender;
        public event DayClickEventHandler DayDoubleClick;

        public ActiveMonth ActiveMonth { get; private set; }
        public HeaderProperties Header { get; private set; }
        public TextProperties Weekdays { get; private set; }
        public TextProperties Weeknumbers { get; private set; }
        public TextProperties Footer { get; private set; }
        public MonthProperties Month { get; private set; }
        public Color BorderColor { get; set; }
        public Color TodayColor { get; set; }
        public ImageList ImageList { get; set; }
        public mcSelectionMode SelectionMode { get; set; }
        public bool ShowFooter { get; set; }
        public bool ShowToday { get; set; }

        /// <summary>Draws the header with a gradient from Header.BackColor1 to BackColor2.</summary>
        public bool Theme { get; set; }

        public CultureInfo Culture
        {
            get { return culture; }
            set { culture = value ?? CultureInfo.CurrentCulture; Invalidate(); }
        }

        public DateTime MinDate
        {
            get { return minDate; }
            set { minDate = value; Invalidate(); }
        }

        public DateTime MaxDate
        {
            get { return maxDate; }
            set { maxDate = value; Invalidate(); }
        }

        /// <summary>The date info added, in the order it was added.</summary>
        public IList<DateItem> Dates
        {
            get { return dates.AsReadOnly(); }
        }

        public DateItem[] GetDateInfo(DateTime date)
        {
            return dates.Where(d => d.Date.Date == date.Date).ToArray();
        }

        public void AddDateInfo(DateItem item)
        {
            dates.Add(item);
            Invalidate();
        }

        public void RemoveDateInfo(DateTime date)
        {
            dates.RemoveAll(d => d.Date.Date == date.Date);
            Invalidate();
        }

        #region Layout

        private DateTime FirstOfMonth
        {
            get { return new DateTime(ActiveMonth.Year, ActiveMonth.Month, 1); }
        }

        private int HeaderHeight
        {
            get { return Header.Font.Height + 8; }
        }

        private Rectangle WeekdaysBounds
        {
            get { return new Rectangle(1, 1 + HeaderHeight, Width - 2, Weekdays.Font.Height + 4); }
        }

        private Rectangle GridBounds
        {
            get
            {
                int top = WeekdaysBounds.Bottom;
                int bottom = Height - 1 - (ShowFooter ? Footer.Font.Height + 6 : 0);
                return new Rectangle(1, top, Width - 2, Math.Max(0, bottom - top));
            }
        }

        private Rectangle PrevBounds
        {
            get { return new Rectangle(1, 1, HeaderHeight, HeaderHeight); }
        }

        private Rectangle NextBounds
        {
            get { return new Rectangle(Width - 1 - HeaderHeight, 1, HeaderHeight, HeaderHeight); }
        }

        private bool CanGoBack
        {
            get { return FirstOfMonth > new DateTime(minDate.Year, minDate.Month, 1); }
        }

        private bool CanGoForward
        {
            get { return FirstOfMonth < new DateTime(maxDate.Year, maxDate.Month, 1); }
        }

        /// <summary>Leading empty cells before the 1st, by the culture's first day of the week.</summary>
        private int Offset
        {
            get { return ((int)FirstOfMonth.DayOfWeek - (int)culture.DateTimeFormat.FirstDayOfWeek + 7) % 7; }
        }

        private Rectangle CellBounds(int index)
        {
            Rectangle grid = GridBounds;
            int col = index % 7, row = index / 7;
            int left = grid.Left + col * grid.Width / 7, top = grid.Top + row * grid.Height / 6;
            return new Rectangle(left, top, grid.Left + (col + 1) * grid.Width / 7 - left, grid.Top + (row + 1) * grid.Height / 6 - top);
        }

        private DateTime? DateAt(Point p)
        {
            Rectangle grid = GridBounds;
            if (!grid.Contains(p) || grid.Width == 0 || grid.Height == 0)
            {
                return null;
            }
            int index = (p.Y - grid.Top) * 6 / grid.Height * 7 + (p.X - grid.Left) * 7 / grid.Width;
            int day = index - Offset + 1;
            if (day < 1 || day > DateTime.DaysInMonth(ActiveMonth.Year, ActiveMonth.Month))
            {
                return null;
            }
            return FirstOfMonth.AddDays(day - 1);
        }

        #endregion

        #region Drawing

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            using (SolidBrush back = new SolidBrush(Month.Colors.BackColor1))
            {
                g.FillRectangle(back, ClientRectangle);
            }
            if (Month.BackgroundImage != null)
            {
                g.DrawImage(Month.BackgroundImage, GridBounds);
            }
            DrawHeader(g);
            DrawWeekdays(g);

            int days = DateTime.DaysInMonth(ActiveMonth.Year, ActiveMonth.Month);
            for (int day = 1; day <= days; day++)
            {
                DrawDay(g, FirstOfMonth.AddDays(day - 1), CellBounds(Offset + day - 1));
            }

            if (ShowFooter)
            {
                Rectangle footer = new Rectangle(4, GridBounds.Bottom, Width - 8, Height - 1 - GridBounds.Bottom);
                TextRenderer.DrawText(g, DateTime.Today.ToString("D", culture), Footer.Font, footer, Footer.TextColor,
                    TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
            }
            using (Pen border = new Pen(BorderColor))
            {
                g.DrawRectangle(border, 0, 0, Width - 1, Height - 1);
            }
        }

        private void DrawHeader(Graphics g)
        {
            Rectangle header = new Rectangle(1, 1, Width - 2, HeaderHeight);
            if (header.Width <= 0)
            {
                return;
            }
            using (Brush back = Theme
                ? (Brush)new LinearGradientBrush(header, Header.BackColor1, Header.BackColor2, LinearGradientMode.Vertical)
                : new SolidBrush(Header.BackColor1))
            {
                g.FillRectangle(back, header);
            }
            string title = FirstOfMonth.ToString(culture.DateTimeFormat.YearMonthPattern, culture);
            TextRenderer.DrawText(g, title, Header.Font, header, Header.TextColor,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            DrawArrow(g, PrevBounds, -1, CanGoBack);
            DrawArrow(g, NextBounds, 1, CanGoForward);
        }

        private void DrawArrow(Graphics g, Rectangle r, int direction, bool enabled)
        {
            int cx = r.Left + r.Width / 2, cy = r.Top + r.Height / 2, s = Math.Max(3, r.Height / 5);
            Point[] points =
            {
                new Point(cx + direction * s, cy),
                new Point(cx - direction * s, cy - s),
                new Point(cx - direction * s, cy + s)
            };
            using (SolidBrush brush = new SolidBrush(enabled ? Header.TextColor : SystemColors.GrayText))
            {
                g.FillPolygon(brush, points);
            }
        }

        private void DrawWeekdays(Graphics g)
        {
            Rectangle row = WeekdaysBounds;
            int first = (int)culture.DateTimeFormat.FirstDayOfWeek;
            for (int col = 0; col < 7; col++)
            {
                Rectangle cell = CellBounds(col);
                cell = new Rectangle(cell.Left, row.Top, cell.Width, row.Height);
                TextRenderer.DrawText(g, culture.DateTimeFormat.AbbreviatedDayNames[(first + col) % 7], Weekdays.Font, cell,
                    Weekdays.TextColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
            using (Pen line = new Pen(BorderColor))
            {
                g.DrawLine(line, row.Left + 2, row.Bottom - 1, row.Right - 3, row.Bottom - 1);
            }
        }

        private void DrawDay(Graphics g, DateTime date, Rectangle cell)
        {
            if (cell.Width <= 1 || cell.Height <= 1)
            {
                return;
            }

            // Offer the day to the owner first, in cell coordinates.
            DayRenderEventArgs args = new DayRenderEventArgs(date, g, cell.Width, cell.Height);
            GraphicsState state = g.Save();
            g.TranslateTransform(cell.Left, cell.Top);
            g.SetClip(new Rectangle(0, 0, cell.Width, cell.Height));
            DayRender?.Invoke(this, args);
            g.Restore(state);
            if (args.OwnerDraw)
            {
                return;
            }

            Rectangle rect = new Rectangle(cell.Left + 1, cell.Top + 1, cell.Width - 3, cell.Height - 3);
            CellColors colors = selectedDate == date ? Month.Colors.Selected : focusDate == date ? Month.Colors.Focus : null;
            if (colors != null)
            {
                using (SolidBrush back = new SolidBrush(colors.BackColor))
                using (Pen border = new Pen(colors.Border))
                {
                    g.FillRectangle(back, rect);
                    g.DrawRectangle(border, rect);
                }
            }
            if (ShowToday && date == DateTime.Today)
            {
                using (Pen today = new Pen(TodayColor))
                {
                    g.DrawRectangle(today, rect);
                }
            }

            DateItem[] info = GetDateInfo(date);
            Color color = info.Length > 0 ? info[0].DateColor : Month.Colors.Days.Date;
            using (Font font = new Font(Month.DateFont, info.Length > 0 && info[0].BoldedDate ? FontStyle.Bold : FontStyle.Regular))
            using (SolidBrush brush = new SolidBrush(Color.FromArgb(Math.Max(0, Math.Min(255, Month.Transparency.Text)), color)))
            using (StringFormat format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
            {
                g.DrawString(date.Day.ToString(culture), font, brush, cell, format);
            }
        }

        #endregion

        #region Mouse

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            DateTime? date = DateAt(e.Location);
            if (date != focusDate)
            {
                focusDate = date;
                Invalidate();
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            focusDate = null;
            Invalidate();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button != MouseButtons.Left)
            {
                return;
            }
            DateTime first = FirstOfMonth;
            if (PrevBounds.Contains(e.Location) && CanGoBack)
            {
                first = first.AddMonths(-1);
            }
            else if (NextBounds.Contains(e.Location) && CanGoForward)
            {
                first = first.AddMonths(1);
            }
            else
            {
                DateTime? date = DateAt(e.Location);
                if (date.HasValue && SelectionMode == mcSelectionMode.One)
                {
                    selectedDate = date;
                    Invalidate();
                }
                return;
            }
            ActiveMonth.Year = first.Year;
            ActiveMonth.Month = first.Month;
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            DateTime? date = DateAt(e.Location);
            if (date.HasValue && DayDoubleClick != null)
            {
                DayDoubleClick(this, new DayClickEventArgs(date.Value.ToString("d", culture)));
            }
        }

        #endregion
    }
}
