/*
 * Keeps WinForms windows on a visible monitor. MakeFormVisible restores a minimized form, brings
 * it forward, then calls VerifyScreenBounds, which picks a screen with GetFormScreen and falls
 * back to the primary screen when none matches. FitFormToScreen then moves or shrinks the form
 * into that screen's working area. MoveToDebugScreen instead centers a form on SecondaryScreen.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace SYTAREX.Services
{
    public static class sytarexScreen
    {

        #region Screen Bounds Management

        public static void MakeFormVisible(Form form)
        {
            // Restoring first matters, because FitFormToScreen skips any form that is not in the
            // Normal state.
            if (form.WindowState == FormWindowState.Minimized)
                form.WindowState = FormWindowState.Normal;
            form.BringToFront();
            VerifyScreenBounds(form);
            form.Activate();
        }

        public static void VerifyScreenBounds(Form form)
        {
            Screen screen = GetFormScreen(form);
            if (screen == null)
                screen = Screen.PrimaryScreen;
            FitFormToScreen(screen, form);
        }

        public static Screen GetFormScreen(Form form)
        {
            //Determine if the top left is on the screen
            foreach (Screen s in Screen.AllScreens)
            {
                // Tests full screen bounds, not the working area: the top-left corner first, then
                // the center, then the bottom-right corner, returning the first screen that
                // contains one of them.
                if (s.Bounds.Contains(form.Location))
                    return s;
            }
            //Determine if the center is on the screen
            Point Center = new Point(form.Left + form.Width / 2, form.Top + form.Height / 2);
            foreach (Screen s in Screen.AllScreens)
            {
                if (s.Bounds.Contains(Center))
                    return s;
            }
            //Determine if the bottom right is on the screen
            Point BottomRight = new Point(form.Right, form.Bottom);
            foreach (Screen s in Screen.AllScreens)
            {
                if (s.Bounds.Contains(BottomRight))
                    return s;
            }
            return null;
        }

        public static void FitFormToScreen(Screen screen, Form form)
        {
            //Restrict Form Position Check
            if (form.WindowState != FormWindowState.Normal)
                return;
            Rectangle WorkArea = screen.WorkingArea;
            // A form already wholly inside the working area (taskbar excluded) is left where it
            // is.
            if (WorkArea.Contains(form.Bounds))
                return;

            //Check Top
            if (form.Top < screen.WorkingArea.Top)
                form.Top = screen.WorkingArea.Top;
            //Check Left
            if (form.Left < screen.WorkingArea.Left)
                form.Left = screen.WorkingArea.Left;

            //Check Right
            if (form.Right > screen.WorkingArea.Right)
            {
                // Example with a working area from 0 to 1920: Width 2000 at Left 100 shrinks to
                // 1820, while Width 800 with Right 2000 shifts Left from 1200 to 1120. Left was
                // already clamped above.
                if (form.Width > screen.WorkingArea.Width)
                    form.Width = screen.WorkingArea.Right - form.Left ;
                else
                    form.Left -= form.Right - screen.WorkingArea.Right ;
            }
            if (form.Bottom > screen.WorkingArea.Bottom)
            {
                if (form.Height > screen.WorkingArea.Height)
                    form.Height = screen.WorkingArea.Bottom - form.Top;
                else
                    form.Top -= form.Bottom - screen.WorkingArea.Bottom;
            }
        }

        public static void MoveToDebugScreen(Form form)
        {
            CenterFormOnScreen(form, SecondaryScreen);
        }

        public static void CenterFormOnScreen(Form form, Screen screen)
        {
            form.Location = new Point(screen.WorkingArea.Left + (screen.WorkingArea.Width / 2) - (form.Width / 2), screen.WorkingArea.Top + (screen.WorkingArea.Height / 2) - (form.Height / 2));
        }

        public static Screen SecondaryScreen
        {
            get
            {
                foreach (Screen s in Screen.AllScreens)
                {
                    // Returns the first screen that is not the primary one.
                    if (s != Screen.PrimaryScreen)
                        return s;
                }
                // With a single monitor, the primary screen doubles as the secondary.
                return Screen.PrimaryScreen;
            }
        }

        #endregion
    }
}
