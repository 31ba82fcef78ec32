namespace NorviMex.Properties
{
    using System.Drawing;

    /// <summary>The library's resources. The logo is a blank placeholder image.</summary>
    internal static class Resources
    {
        internal static Bitmap NorviMexTiger_80x80
        {
            get { return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("NorviMex.Properties.NorviMexTiger_80x80.png")); }
        }
    }
}
