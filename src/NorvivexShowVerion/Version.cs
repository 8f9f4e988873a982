/*
 * Builds a caption from a program name, a space, and this assembly's four-part version.
 */
namespace NorvivexShowVerion
{
    public class Version
    {
        //=========================================
        //  VersionCaption: "SynoTia 1.0.0.0"
        //=========================================
        public string VersionCaption(string programName)
        {
            return programName + " " + typeof(Version).Assembly.GetName().Version;
        }
    }
}
