namespace RASP
{
    using System;
    using System.Globalization;
    using System.IO;

    public static class ModuleVAR
    {
        // A fixed culture whose decimal separator is '.', set on the form's thread at Load.
        public static CultureInfo ci = new CultureInfo("en-US", false);
        public static string root_path;
        public static int taxon_num;

        // The program's own folder, ending with a separator so that "app\temp..." can follow it.
        public static void format_path()
        {
            root_path = AppDomain.CurrentDomain.BaseDirectory;
            if (!root_path.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root_path = root_path + Path.DirectorySeparatorChar;
            }
        }

        public static void DeleteDir(string path)
        {
            Directory.Delete(path, true);
        }
    }
}
