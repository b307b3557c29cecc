/*
 * These tests drive three of the program's own controls through the same entry points the system
 * uses. Mouse presses are built with Message.Create and passed by reflection to the control's
 * protected WndProc, and hover is raised by calling OnMouseEnter directly. The close-button test
 * paints each state image in its own solid colour, then reads the middle pixel back: first from
 * the screen, to prove the form is really visible, and then through DrawToBitmap after each state
 * change. The tab and grid tests build frmMain hidden but with its window created, so its controls
 * can take messages.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace VideoGrabber.Tests
{
    /// <summary>
    /// The program's own controls as its forms build them: a Button3State of frmRegister, the tab
    /// buttons of frmMain and the check box in the header of frmMain's download grid. The mouse
    /// reaches them as window messages (WndProc), the way the system hands clicks on.
    /// </summary>
    public class ControlsTests
    {
        /// <summary>
        /// These are the Win32 ids for a left-button press and release. SendMouse passes them to
        /// WndProc, and only the press carries the MK_LBUTTON flag in wParam.
        /// </summary>
        private const int WM_LBUTTONDOWN = 0x0201;
        private const int WM_LBUTTONUP = 0x0202;

        [Fact]
        public void RegisterCloseButton_DrawsHoverAndDownImagesAndClosesTheFormOnClick()
        {
            using (frmRegister oForm = new frmRegister())
            {
                // The button is read from the form's btnClose field, so the test acts on the
                // instance the form itself wired to btnClose_Click.
                Button3State btnClose = UiTest.Field<Button3State>(oForm, "btnClose");
                // One colour per state image, so the drawn state can be told apart.
                btnClose.NormalImage = Solid(Color.Red, btnClose.Size);
                btnClose.HoverImage = Solid(Color.Lime, btnClose.Size);
                btnClose.DownImage = Solid(Color.Blue, btnClose.Size);
                // The FormClosed handler is the test's only way to see that the click reached the
                // form.
                bool bClosed = false;
                oForm.FormClosed += (sender, e) => bClosed = true;
                oForm.Show();

                // The test waits up to 5000 ms until the screen shows red at the button's centre.
                // Show alone does not mean the form has painted, and a button under another window
                // would show a different colour.
                Assert.True(UiTest.WaitFor(() => OnScreen(btnClose) == Color.Red.ToArgb(), 5000), "the close button is not on the screen");
                // No real cursor moves, so the hover is raised by calling the protected
                // OnMouseEnter; Call finds it on a base type.
                Call(btnClose, "OnMouseEnter", EventArgs.Empty);
                Assert.Equal(Color.Lime.ToArgb(), Drawn(btnClose));
                // With no point given, the press lands at the control's centre.
                SendMouse(btnClose, WM_LBUTTONDOWN);
                Assert.Equal(Color.Blue.ToArgb(), Drawn(btnClose));

                // The click reaches frmRegister's btnClose_Click, which closes the form.
                SendMouse(btnClose, WM_LBUTTONUP);
                // This is checked straight after the release, with no wait, so the form has to
                // close while that WndProc call is still running.
                Assert.True(bClosed);
            }
        }

        [Fact]
        public void MainTabs_ClickedTabGoesDownAndTheOtherTabComesUp()
        {
            UiTest.InTestRegistry(sFolder =>
            {
                using (frmMain oForm = NewMainForm())
                {
                    TabButton3State tabAddUrl = UiTest.Field<TabButton3State>(oForm, "tabAddUrl");
                    TabButton3State tabDownloadList = UiTest.Field<TabButton3State>(oForm, "tabDownloadList");
                    List<eButtonState> lstStates = new List<eButtonState>();
                    // Every state the tab reports is kept, but only the last one is asserted, so
                    // any states passed through during a click do not matter.
                    tabDownloadList.StateUpdated += (sender, state) => lstStates.Add(state);

                    Click(tabDownloadList);
                    Assert.Equal(eButtonState.Down, lstStates[lstStates.Count - 1]);
                    Assert.True(tabDownloadList.Checked);
                    // Pressing one tab clears the other, so the two tabs act as one group.
                    Assert.False(tabAddUrl.Checked);

                    Click(tabAddUrl);
                    // Once tabAddUrl is clicked, tabDownloadList's last reported state goes back
                    // to Normal.
                    Assert.Equal(eButtonState.Normal, lstStates[lstStates.Count - 1]);
                    Assert.False(tabDownloadList.Checked);
                }
            });
        }

        [Fact]
        public void DownloadGridHeaderCheckBox_ChecksAndClearsEveryRow()
        {
            UiTest.InTestRegistry(sFolder =>
            {
                using (frmMain oForm = NewMainForm())
                {
                    DataGridView gvDownloadList = UiTest.Field<DataGridView>(oForm, "gvDownloadList");
                    for (int i = 0; i < 3; i++)
                    {
                        // Three rows are added, and only Id is set so the rows differ; column 0 is
                        // the check-box column that is read afterwards.
                        int nRow = gvDownloadList.Rows.Add();
                        gvDownloadList.Rows[nRow].Cells["Id"].Value = "row" + i;
                    }
                    // Row index -1 gives the header cell of column 0, in the grid's client
                    // coordinates. Its centre is where the header check box is clicked.
                    Rectangle oHeader = gvDownloadList.GetCellDisplayRectangle(0, -1, false);
                    Point oPoint = new Point(oHeader.X + oHeader.Width / 2, oHeader.Y + oHeader.Height / 2);

                    // A press followed by a release at the same point makes one click.
                    SendMouse(gvDownloadList, WM_LBUTTONDOWN, oPoint);
                    SendMouse(gvDownloadList, WM_LBUTTONUP, oPoint);
                    foreach (DataGridViewRow oRow in gvDownloadList.Rows)
                    {
                        // EditedFormattedValue reads what the cell shows, including an uncommitted
                        // edit, so a tick counts even if it has not yet reached Value.
                        Assert.True(Convert.ToBoolean(oRow.Cells[0].EditedFormattedValue));
                    }

                    // A second click on the header clears every row again.
                    SendMouse(gvDownloadList, WM_LBUTTONDOWN, oPoint);
                    SendMouse(gvDownloadList, WM_LBUTTONUP, oPoint);
                    foreach (DataGridViewRow oRow in gvDownloadList.Rows)
                    {
                        Assert.False(Convert.ToBoolean(oRow.Cells[0].EditedFormattedValue));
                    }
                }
            });
        }

        // The main window as the program builds it, not shown (its Load is not what is tested).
        private static frmMain NewMainForm()
        {
            // frmMain fills this static list in its constructor, once per process in the program.
            Program.oScheduleTypeDict.Clear();
            frmMain oForm = new frmMain();
            // Reading Handle creates the form's window without showing it, so messages can reach
            // it while it stays hidden. hHandle itself is not used.
            IntPtr hHandle = oForm.Handle;
            return oForm;
        }

        private static Bitmap Solid(Color oColor, Size oSize)
        {
            // The bitmap is the button's own size, so the image covers the button and its centre
            // pixel is this colour.
            Bitmap oBitmap = new Bitmap(oSize.Width, oSize.Height);
            using (Graphics g = Graphics.FromImage(oBitmap))
            {
                g.Clear(oColor);
            }
            return oBitmap;
        }

        // The colour the control paints in its middle.
        private static int Drawn(Control oControl)
        {
            using (Bitmap oBitmap = new Bitmap(oControl.Width, oControl.Height))
            {
                // DrawToBitmap runs the control's own painting off screen, so the result follows
                // the current state image without waiting for the screen to refresh.
                oControl.DrawToBitmap(oBitmap, new Rectangle(0, 0, oControl.Width, oControl.Height));
                // The centre is found by integer halving: a 21x21 control is sampled at (10, 10).
                return oBitmap.GetPixel(oControl.Width / 2, oControl.Height / 2).ToArgb();
            }
        }

        // The colour the screen shows in the control's middle, so a control that another one
        // covers does not pass.
        private static int OnScreen(Control oControl)
        {
            using (Bitmap oBitmap = new Bitmap(1, 1))
            {
                using (Graphics g = Graphics.FromImage(oBitmap))
                {
                    // The centre is turned into screen coordinates and one pixel is copied. If
                    // another window covers the control, its colour is what comes back.
                    g.CopyFromScreen(oControl.PointToScreen(new Point(oControl.Width / 2, oControl.Height / 2)), Point.Empty, new Size(1, 1));
                }
                return oBitmap.GetPixel(0, 0).ToArgb();
            }
        }

        private static void Click(Control oControl)
        {
            Point oPoint = new Point(oControl.Width / 2, oControl.Height / 2);
            SendMouse(oControl, WM_LBUTTONDOWN, oPoint);
            SendMouse(oControl, WM_LBUTTONUP, oPoint);
        }

        private static void SendMouse(Control oControl, int nMessage)
        {
            SendMouse(oControl, nMessage, new Point(oControl.Width / 2, oControl.Height / 2));
        }

        private static void SendMouse(Control oControl, int nMessage, Point oPoint)
        {
            // MK_LBUTTON is 1 and marks the button as held during the press. The release carries 0
            // because the button is no longer down.
            IntPtr wParam = (IntPtr)(nMessage == WM_LBUTTONDOWN ? 1 : 0); // MK_LBUTTON while held
            // lParam packs y into the high 16 bits and x into the low 16 bits. For example, the
            // point (40, 12) gives 12 << 16 | 40 = 786472.
            Message oMessage = Message.Create(oControl.Handle, nMessage, wParam, (IntPtr)((oPoint.Y << 16) | oPoint.X));
            Call(oControl, "WndProc", oMessage);
        }

        private static void Call(object oObject, string sName, params object[] oArgs)
        {
            MethodInfo oMethod = null;
            // The search walks from the runtime type up through BaseType, and DeclaredOnly makes
            // each step look only at that type's own members. It stops at the first type that
            // declares the name, so protected members such as WndProc are found.
            for (Type oType = oObject.GetType(); oType != null && oMethod == null; oType = oType.BaseType)
            {
                oMethod = oType.GetMethod(sName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
            }
            // If no type declares the name, oMethod stays null and the call fails with a
            // NullReferenceException.
            oMethod.Invoke(oObject, oArgs);
        }
    }
}
