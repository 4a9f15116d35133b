// Stand-in for Telerik RadControls for WinForms, which no registry here serves. Each type is built
// on the plain Windows Forms control or tool-strip item it resembles, with only the members that
// BluStack's forms call. Written from those calls, not from Telerik's code or documents.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Telerik.WinControls
{
    public enum ElementVisibility
    {
        Visible,
        Hidden,
        Collapsed
    }

    /// <summary>
    /// This stub is an empty component that describes no shape, unlike Telerik's RoundRectShape,
    /// which defines a rounded-rectangle outline with a corner radius.
    /// </summary>
    public class RoundRectShape : Component
    {
    }
}

namespace Telerik.WinControls.Themes
{
    /// <summary>
    /// This stub registers no theme, so controls keep the plain Windows Forms look, unlike
    /// Telerik's DesertTheme component, which makes that theme available to controls.
    /// </summary>
    public class DesertTheme : Component
    {
    }
}

namespace Telerik.WinControls.UI
{
    /// <summary>
    /// This stub carries no data, unlike Telerik's event arguments, which report the new
    /// ToggleState.
    /// </summary>
    public class StateChangedEventArgs : EventArgs
    {
    }

    public delegate void StateChangedEventHandler(object sender, StateChangedEventArgs args);

    /// <summary>
    /// This stub is a plain rectangular Form with no Shape property, unlike Telerik's ShapedForm,
    /// which can draw the window in a custom outline.
    /// </summary>
    public class ShapedForm : Form
    {
    }

    /// <summary>
    /// This stub is only a label, unlike Telerik's title bar, which draws the caption with
    /// minimize, maximize and close buttons and lets the user drag the form.
    /// </summary>
    public class RadTitleBar : Label
    {
    }

    public class RadPanel : Panel
    {
    }

    public class RadLabel : Label
    {
    }

    public class RadTextBox : TextBox
    {
    }

    public class RadButton : Button
    {
    }

    public class RadRadioButton : RadioButton
    {
        public event StateChangedEventHandler ToggleStateChanged;

        public bool IsChecked
        {
            get { return this.Checked; }
            set { this.Checked = value; }
        }

        protected override void OnCheckedChanged(EventArgs e)
        {
            base.OnCheckedChanged(e);
            if (this.ToggleStateChanged != null)
            {
                this.ToggleStateChanged(this, new StateChangedEventArgs());
            }
        }
    }

    public class RadCheckBox : CheckBox
    {
        public event StateChangedEventHandler ToggleStateChanged;

        public bool IsChecked
        {
            get { return this.Checked; }
            set { this.Checked = value; }
        }

        protected override void OnCheckedChanged(EventArgs e)
        {
            base.OnCheckedChanged(e);
            if (this.ToggleStateChanged != null)
            {
                this.ToggleStateChanged(this, new StateChangedEventArgs());
            }
        }
    }

    // A bar that moves an indicator of WaitingIndicatorWidth pixels to and fro, with its text, while waiting.
    public class RadWaitingBar : Control
    {
        private Timer timer = new Timer();
        private int position;
        private int direction = 4;

        public RadWaitingBar()
        {
            this.DoubleBuffered = true;
            this.timer.Interval = 50;
            this.timer.Tick += new EventHandler(this.timer_Tick);
        }

        public int WaitingIndicatorWidth { get; set; }

        public void StartWaiting()
        {
            this.timer.Start();
            this.Invalidate();
        }

        public void EndWaiting()
        {
            this.timer.Stop();
            this.position = 0;
            this.Invalidate();
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            if (this.position + this.direction < 0 || this.position + this.direction + this.WaitingIndicatorWidth > this.Width)
            {
                this.direction = -this.direction;
            }
            this.position += this.direction;
            this.Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            ControlPaint.DrawBorder(e.Graphics, this.ClientRectangle, SystemColors.ControlDark, ButtonBorderStyle.Solid);
            if (this.timer.Enabled)
            {
                e.Graphics.FillRectangle(SystemBrushes.Highlight, this.position, 1, this.WaitingIndicatorWidth, this.Height - 2);
                TextRenderer.DrawText(e.Graphics, this.Text, this.Font, this.ClientRectangle, this.ForeColor);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.timer.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    // A list that draws each RadListBoxItem: its image, its text and, below a separator, its description.
    public class RadListBox : ListBox
    {
        private RadListBoxItemCollection items;

        public RadListBox()
        {
            this.DrawMode = DrawMode.OwnerDrawFixed;
            this.ItemHeight = 36;
            this.items = new RadListBoxItemCollection(this);
        }

        public new RadListBoxItemCollection Items
        {
            get { return this.items; }
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index >= 0 && e.Index < base.Items.Count)
            {
                RadListBoxItem item = this.items[e.Index];
                Rectangle bounds = Rectangle.Inflate(e.Bounds, -item.BorderThickness.Left, -item.BorderThickness.Top);
                Font font = item.Font ?? e.Font;
                if (item.Image != null && item.TextImageRelation == TextImageRelation.ImageBeforeText)
                {
                    e.Graphics.DrawImage(item.Image, bounds.Left, bounds.Top + (bounds.Height - item.Image.Height) / 2);
                    bounds = new Rectangle(bounds.Left + item.Image.Width + 4, bounds.Top, bounds.Width - item.Image.Width - 4, bounds.Height);
                }
                int half = bounds.Height / 2;
                TextRenderer.DrawText(e.Graphics, item.Text, font, new Rectangle(bounds.Left, bounds.Top, bounds.Width, half), e.ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
                if (item.TextSeparatorVisibility == ElementVisibility.Visible)
                {
                    e.Graphics.DrawLine(SystemPens.ControlDark, bounds.Left, bounds.Top + half, bounds.Right, bounds.Top + half);
                }
                TextRenderer.DrawText(e.Graphics, item.DescriptionText, e.Font, new Rectangle(bounds.Left, bounds.Top + half, bounds.Width, half), e.ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
            }
            e.DrawFocusRectangle();
        }
    }

    public class RadListBoxItemCollection
    {
        private ListBox owner;

        internal RadListBoxItemCollection(ListBox owner)
        {
            this.owner = owner;
        }

        public RadListBoxItem this[int index]
        {
            get { return (RadListBoxItem)this.owner.Items[index]; }
        }

        public void Add(RadListBoxItem item)
        {
            item.Owner = this.owner;
            this.owner.Items.Add(item);
        }

        public void Clear()
        {
            this.owner.Items.Clear();
        }
    }

    public class RadListBoxItem
    {
        private String text;

        internal ListBox Owner;

        public Padding BorderThickness { get; set; }
        public Font Font { get; set; }
        public bool CanFocus { get; set; }
        public Size DefaultSize { get; set; }
        public String DescriptionText { get; set; }
        public TextImageRelation TextImageRelation { get; set; }
        public ElementVisibility TextSeparatorVisibility { get; set; }
        public Image Image { get; set; }

        public String Text
        {
            get { return this.text; }
            set
            {
                this.text = value;
                if (this.Owner != null)
                {
                    this.Owner.Invalidate();
                }
            }
        }

        public override String ToString()
        {
            return this.text;
        }
    }

    public class RadStatusStrip : StatusStrip
    {
    }

    public class RadLabelElement : ToolStripStatusLabel
    {
    }

    public class RadToolStripSeparatorItem : ToolStripSeparator
    {
    }

    public class RadProgressBarElement : ToolStripProgressBar
    {
        /// <summary>
        /// This stub drives one ordinary tool-strip progress bar, unlike Telerik's element, which
        /// also has a secondary Value2 bar.
        /// </summary>
        public int Value1
        {
            get { return this.Value; }
            set { this.Value = value; }
        }

        public void PerformStepValue1()
        {
            this.PerformStep();
        }
    }

    public class RadTrackBarElement : ToolStripControlHost
    {
        public RadTrackBarElement()
            : base(new TrackBar())
        {
            this.TrackBar.AutoSize = false;
            this.TrackBar.TickStyle = TickStyle.None;
        }

        private TrackBar TrackBar
        {
            get { return (TrackBar)this.Control; }
        }

        public int Minimum
        {
            get { return this.TrackBar.Minimum; }
            set { this.TrackBar.Minimum = value; }
        }

        public int Maximum
        {
            get { return this.TrackBar.Maximum; }
            set { this.TrackBar.Maximum = value; }
        }

        public int Value
        {
            get { return this.TrackBar.Value; }
            set { this.TrackBar.Value = value; }
        }

        public event EventHandler Scroll
        {
            add { this.TrackBar.Scroll += value; }
            remove { this.TrackBar.Scroll -= value; }
        }
    }
}
