/*
 * Saves and restores a form's position, size and window state in the registry under
 * FormSettings\<form Name>. It does the same for the text of TextBoxes and the checked state of
 * CheckBoxes and RadioButtons in the form's control tree. Load reads back integers through
 * SafeDataCaster.ToInt and uses the form's current values as defaults, so Save and Load must see
 * the same form and control Names. After loading, a form lying outside every screen is moved back
 * onto the primary screen.
 */
#region



using System.Drawing;
using System.Windows.Forms;


#endregion



namespace SYTAREX.Services
{
    public class sytarexRegistryFormSettings
    {
        #region Public functions

        public void
            InitMainForm(
            Form theForm,
            bool Version)
        {
            string
                title =
                Application.ProductName;

            if (Version)
            {
                title =
                    title +
                    " - " +
                    Application.ProductVersion;
            }

            theForm.Text =
                title;
        }

        public void
            Save(
            Form theForm)
        {
            string
                subkey =
                "FormSettings\\" +
                theForm.Name;

            // Bounds are saved only in the Normal state, so a maximized or minimized form keeps
            // its last restored geometry in the registry.
            if (theForm.WindowState ==
                FormWindowState.Normal)
            {
                sytarexRegistry.SaveSetting(
                    "Left",
                    theForm.Left.ToString(),
                    subkey);
                sytarexRegistry.SaveSetting(
                    "Top",
                    theForm.Top.ToString(),
                    subkey);
                sytarexRegistry.SaveSetting(
                    "Width",
                    theForm.Width.ToString(),
                    subkey);
                sytarexRegistry.SaveSetting(
                    "Height",
                    theForm.Height.ToString(),
                    subkey);
            }

            // Stored as the enum's integer value: 0 for Normal, 1 for Minimized, 2 for Maximized.
            sytarexRegistry.SaveSetting(
                "WindowState",
                ((int)theForm.WindowState).ToString(),
                subkey);
        }

        public void
            Load(
            Form theForm)
        {
            string subkey =
                "FormSettings\\" +
                theForm.Name;

            // Load the settings
            theForm.Left =
                SafeDataCaster.ToInt(
                    sytarexRegistry.LoadSetting(
                        "Left",
                        theForm.Left.ToString(),
                        subkey));
            theForm.Top =
                SafeDataCaster.ToInt(sytarexRegistry.LoadSetting(
                    "Top",
                    theForm.Top.ToString(),
                    subkey));

            // Size is restored only for forms the user can resize, so fixed-size forms keep their
            // designed size.
            if (theForm.IsMdiContainer ||
                theForm.FormBorderStyle ==
                FormBorderStyle.Sizable ||
                theForm.FormBorderStyle ==
                FormBorderStyle.SizableToolWindow)
            {
                theForm.Width =
                    SafeDataCaster.ToInt(sytarexRegistry.LoadSetting(
                        "Width",
                        theForm.Width.ToString(),
                        subkey));
                theForm.Height =
                    SafeDataCaster.ToInt(sytarexRegistry.LoadSetting(
                        "Height",
                        theForm.Height.ToString(),
                        subkey));
            }
            FormWindowState
                State =
                (FormWindowState)
                SafeDataCaster.ToInt(sytarexRegistry.LoadSetting("WindowState",
                    ((int)FormWindowState.Normal)
                        .ToString(),
                    subkey));

            // A saved Minimized state is ignored so the form never reopens minimized; Normal and
            // Maximized are applied.
            if (State !=
                FormWindowState.Minimized)
            {
                theForm.WindowState =
                    State;
            }

            // Runs after the position is set, so a position saved on a screen that is no longer
            // present is corrected.
            MakeFormVisible(
                theForm);
        }

        #endregion Public functions

        #region Private functions

        private
            void
            MakeFormVisible(
            Form theForm)
        {
            bool
                InReach =
                false;

            foreach (
                Screen scr in
                    Screen.AllScreens)
            {
                Rectangle
                    r =
                    scr.Bounds;

                // A form counts as visible if it overlaps any screen, even by one pixel.
                if (r.IntersectsWith(
                        theForm.Bounds)
                    )
                {
                    InReach =
                        true;
                }
            }

            if (!InReach
                )
            {
                // Moves only the top-left corner to the primary screen's origin; the size is kept.
                theForm.SetDesktopLocation(
                    Screen.PrimaryScreen
                        .Bounds.Left,
                    Screen.PrimaryScreen
                        .Bounds.Top);
            }
        }

        public static Screen GetFormScreen(Form theForm)
        {
            foreach (Screen scr in Screen.AllScreens)
            {
                // Returns the first screen in Screen.AllScreens order that overlaps the form, or
                // null if none does.
                if (scr.Bounds.IntersectsWith(theForm.Bounds))
                {
                    return scr;
                }
            }

            return null;
        }

        #endregion Private functions


        #region Public control value functions

        public void SaveConstituentValues(Form theForm)
        {
            // Uses the same FormSettings\<form Name> key as Save; the ".Text" and ".Checked"
            // suffixes keep control values apart from Left, Top and the other geometry values.
            SaveControlsConstituentValues(theForm, "FormSettings");
        }

        private void SaveControlsConstituentValues(Control theControl, string SubKey)
        {
            // Each level adds the container's Name to the path: TextBox "txt" in panel "p" on form
            // "F" is stored as "txt.Text" under FormSettings\F\p.
            string
                subkey =
                SubKey + "\\" +
                theControl.Name;

            foreach (Control control in theControl.Controls)
            {
                try
                {
                    // Children are handled before the control's own value, and an exception in a
                    // nested branch is swallowed so sibling controls are still saved.
                    SaveControlsConstituentValues(
                        control,
                        subkey);
                }
                catch
                {
                }

                if (control is TextBox)
                {
                    sytarexRegistry.SaveSetting(
                        control.Name +
                        ".Text",
                        ((TextBox)control).Text,
                        subkey);
                }

                if (control is CheckBox)
                {
                    sytarexRegistry.SaveSettingBool(
                        control.Name +
                        ".Checked",
                        ((CheckBox)control).Checked,
                        subkey);
                }

                // RadioButton does not derive from CheckBox, so each control matches at most one
                // of these checks.
                if (control is RadioButton)
                {
                    sytarexRegistry.SaveSettingBool(
                        control.Name +
                        ".Checked",
                        ((RadioButton)control).Checked,
                        subkey);
                }
            }
        }

        public void LoadConstituentValues(Form theForm)
        {
            // Walks the same key paths as SaveConstituentValues, so the form and container Names
            // must match those used when saving.
            LoadControlsConstituentValues(theForm, "FormSettings");
        }

        private void LoadControlsConstituentValues(Control theControl, string SubKey)
        {
            string
                subkey =
                SubKey + "\\" +
                theControl.Name;

            foreach (Control control in theControl.Controls)
            {
                try
                {
                    LoadControlsConstituentValues(
                        control,
                        subkey);
                }
                catch
                {
                }

                // The control's current value is the default, so controls with no saved entry keep
                // their designer values.
                if (control is TextBox)
                {
                    ((TextBox)control).Text = sytarexRegistry.LoadSetting(
                        control.Name + ".Text",
                        ((TextBox)control).Text, subkey);
                }

                // LoadSettingBool treats only "1" as checked; any other stored text unchecks the
                // box.
                if (control is CheckBox)
                {
                    ((CheckBox)control).Checked = sytarexRegistry.LoadSettingBool(
                        control.Name + ".Checked",
                        ((CheckBox)control).Checked, subkey);
                }

                if (control is RadioButton)
                {
                    ((RadioButton)control).Checked = sytarexRegistry.LoadSettingBool(
                        control.Name + ".Checked",
                        ((RadioButton)control).Checked, subkey);
                }
            }
        }

        #endregion         
    }
}
