/*
 * Reads and writes per-user settings as strings in the application's user registry key, with int
 * and bool overloads that parse the stored text. It also saves and restores a form's bounds and
 * window state under keys built from the form's Name.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LiteLib
{
    /// <summary>
    /// Per-user settings kept in the registry under Application.UserAppDataRegistry.
    /// </summary>
    public static class Settings
    {
        public static string GetValue(string strName, string strDefault)
        {
            object value = Application.UserAppDataRegistry.GetValue(strName);
            return (value == null) ? strDefault : value.ToString();
        }

        /// <summary>
        /// Stored text that is not a number makes int.Parse throw; only a missing value gives the
        /// default.
        /// </summary>
        public static int GetValue(string strName, int nDefault)
        {
            return int.Parse(GetValue(strName, nDefault.ToString()));
        }

        public static bool GetValue(string strName, bool bDefault)
        {
            return bool.Parse(GetValue(strName, bDefault.ToString()));
        }

        public static void SetValue(string strName, object value)
        {
            Application.UserAppDataRegistry.SetValue(strName, value.ToString());
        }

        /// <summary>
        /// Restores the window placement that SetValue(Form) stored.
        /// </summary>
        public static void GetValue(Form form)
        {
            string strBounds = GetValue(form.Name + " bounds", "");
            if (strBounds.Length == 0)
                return;
            // Manual placement keeps the saved location. The state is set to Normal before Bounds
            // so the bounds apply to the restored window, and then the saved state is put back.
            form.StartPosition = FormStartPosition.Manual;
            form.WindowState = FormWindowState.Normal;
            form.Bounds = (Rectangle)new RectangleConverter().ConvertFromInvariantString(strBounds);
            form.WindowState = (FormWindowState)Enum.Parse(typeof(FormWindowState), GetValue(form.Name + " state", "Normal"));
        }

        public static void SetValue(Form form)
        {
            // RestoreBounds holds the normal-state bounds, so a minimized or maximized form still
            // saves its restored size.
            Rectangle bounds = (form.WindowState == FormWindowState.Normal) ? form.Bounds : form.RestoreBounds;
            SetValue(form.Name + " bounds", new RectangleConverter().ConvertToInvariantString(bounds));
            SetValue(form.Name + " state", form.WindowState);
        }
    }
}
