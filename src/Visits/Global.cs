/*
 * Reads the status colours of visits from appSettings, one foreground and one background colour
 * per status. Each property parses its setting anew on every read.
 */
using System.Configuration;
using System.Drawing;

/// <summary>
/// The program's settings.
/// </summary>
public static class Global
{
    /// <summary>
    /// The colours of the visits by status, from the settings file (a colour name or #rrggbb).
    /// </summary>
    public static class Config
    {
        private static Color Setting(string key)
        {
            // FromHtml takes a colour name or #rrggbb. For example, "Red" gives Color.Red and
            // "#00ff00" gives green.
            return ColorTranslator.FromHtml(ConfigurationManager.AppSettings[key]);
        }

        public static Color InvalidFColor { get { return Setting("InvalidFColor"); } }
        public static Color InvalidBGColor { get { return Setting("InvalidBGColor"); } }
        public static Color PlannedFColor { get { return Setting("PlannedFColor"); } }
        public static Color PlannedBGColor { get { return Setting("PlannedBGColor"); } }
        public static Color VisitedFColor { get { return Setting("VisitedFColor"); } }
        public static Color VisitedBGColor { get { return Setting("VisitedBGColor"); } }
        public static Color BillableFColor { get { return Setting("BillableFColor"); } }
        public static Color BillableBGColor { get { return Setting("BillableBGColor"); } }
        public static Color CanceledFColor { get { return Setting("CanceledFColor"); } }
        public static Color CanceledBGColor { get { return Setting("CanceledBGColor"); } }
    }
}
