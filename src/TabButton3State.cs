using System;
using System.Drawing;
using System.Windows.Forms;

namespace VideoGrabber
{
    /// <summary>
    /// A Button3State that works as a tab: clicking it checks it, a checked tab stays in the Down
    /// state, and checking one tab clears the other tabs in the same parent. StateUpdated tells
    /// each change of the drawn state.
    /// </summary>
    public class TabButton3State : Button3State
    {
        public delegate void delStateUpdated(object sender, eButtonState state);

        /// <summary>
        /// Raised when the drawn state changes, with the new state.
        /// </summary>
        public event delStateUpdated StateUpdated;

        /// <summary>
        /// Raised when Checked changes.
        /// </summary>
        public event EventHandler CheckedChanged;

        private bool bChecked = false;

        public TabButton3State()
        {
            this.CloseButton = new InnerButton();
        }

        /// <summary>
        /// A small button drawn inside the tab (at Bounds) when ShowButton is set.
        /// </summary>
        public InnerButton CloseButton { get; set; }

        /// <summary>
        /// Set by the designer; kept for it.
        /// </summary>
        public bool LoadingComplete { get; set; }

        public bool Checked
        {
            get { return this.bChecked; }
            set
            {
                if (this.bChecked != value)
                {
                    this.bChecked = value;
                    if (value && this.Parent != null)
                    {
                        // Only one tab of a parent is checked at a time.
                        foreach (Control oControl in this.Parent.Controls)
                        {
                            TabButton3State oTab = oControl as TabButton3State;
                            if (oTab != null && oTab != this)
                            {
                                oTab.Checked = false;
                            }
                        }
                    }
                    if (this.Enabled)
                    {
                        this.SetState(value ? eButtonState.Down : eButtonState.Normal);
                    }
                    if (this.CheckedChanged != null)
                    {
                        this.CheckedChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        protected override void SetState(eButtonState eNewState)
        {
            // A checked tab keeps its Down look while the mouse moves over it.
            if (this.bChecked && eNewState != eButtonState.Disabled)
            {
                eNewState = eButtonState.Down;
            }
            if (eNewState != this.CurrentState)
            {
                base.SetState(eNewState);
                if (this.StateUpdated != null)
                {
                    this.StateUpdated(this, eNewState);
                }
            }
        }

        protected override void OnClick(EventArgs e)
        {
            this.Checked = true;
            base.OnClick(e);
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            base.OnPaint(pevent);
            if (this.CloseButton != null && this.CloseButton.ShowButton)
            {
                Image oImage = this.CloseButton.NormalImage;
                if (this.CloseButton.ButtonState == eButtonState.Hover && this.CloseButton.HoverImage != null)
                {
                    oImage = this.CloseButton.HoverImage;
                }
                else if (this.CloseButton.ButtonState == eButtonState.Down && this.CloseButton.DownImage != null)
                {
                    oImage = this.CloseButton.DownImage;
                }
                if (oImage != null)
                {
                    pevent.Graphics.DrawImage(oImage, this.CloseButton.Bounds);
                }
            }
        }

        /// <summary>
        /// The close button inside a tab: where it is, the state it is drawn in and its images.
        /// </summary>
        public class InnerButton
        {
            public Rectangle Bounds { get; set; }
            public eButtonState ButtonState { get; set; }
            public Image NormalImage { get; set; }
            public Image HoverImage { get; set; }
            public Image DownImage { get; set; }
            public bool ShowButton { get; set; }
            public string ToolTipText { get; set; }
        }
    }
}
