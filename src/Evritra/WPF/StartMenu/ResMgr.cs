using System.Resources;

namespace Evritra.WPF.StartMenu
{
    /// <summary>
    /// The program's string table (Strings.resx). A key that is not in it gives null.
    /// </summary>
    public class ResMgr
    {
        private static readonly ResMgr sInstance = new ResMgr();
        private readonly ResourceManager mResource = new ResourceManager("SyriVik.Strings", typeof(ResMgr).Assembly);

        public static ResMgr GetInstance()
        {
            return sInstance;
        }

        public string GetString(string key)
        {
            return mResource.GetString(key);
        }
    }
}
