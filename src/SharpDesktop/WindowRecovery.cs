using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using SharpDesktop.NativeCalls;

namespace SharpDesktop
{
    public static class WindowRecovery
    {
        private static string BackupPath
        {
            get
            {
                if (!Directory.Exists(Path.Combine(Application.UserAppDataPath, "WindowBackups" + Path.DirectorySeparatorChar)))
                {
                    Directory.CreateDirectory(Path.Combine(Application.UserAppDataPath, "WindowBackups" + Path.DirectorySeparatorChar));
                }
                return Path.Combine(Application.UserAppDataPath, "WindowBackups" + Path.DirectorySeparatorChar);
            }
        }

        public static bool BackupWindow(SharpWindow w)
        {
            string path = BackupPath + w.Handle.ToString();

            if (File.Exists(path))
            {
                try
                {
                    File.Move(path, path + ".tmp");
                }
                catch (Exception) { }
            }
            try
            {
                FileStream s = new FileStream(BackupPath + w.Handle.ToString(), FileMode.Create);
                StreamWriter b = new StreamWriter(s);

                b.Write(w.Handle.ToInt64().ToString(CultureInfo.InvariantCulture));
                b.Close();
            }
            catch (Exception)
            {
                return false;
            }
            if (File.Exists(path + ".tmp"))
            {
                try
                {
                    File.Delete(path + ".tmp");
                }
                catch (Exception) { }
            }
            return true;
        }

        public static bool ClearAllBackups()
        {
            try
            {
                string[] f = Directory.GetFiles(BackupPath);
                foreach (string path in f)
                {
                    File.Delete(path);
                }
                Directory.Delete(BackupPath);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public static bool DeleteBackup(SharpWindow w)
        {
            string path = BackupPath + w.Handle.ToString();

            if (File.Exists(path))
            {
                try
                {
                    File.Delete(path);
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return true;
        }

        public static bool HasBackups()
        {
            return Directory.Exists(BackupPath) && Directory.GetFiles(BackupPath).Length != 0;
        }
        public static List<SharpWindow> RecoverWindows()
        {
            List<SharpWindow> l = new List<SharpWindow>();

            if (HasBackups())
            {
                string[] d = Directory.GetFiles(BackupPath);
                FileStream s;

                foreach (var i in d)
                {
                    s = new FileStream(i, FileMode.Open);
                    StreamReader b = new StreamReader(s);
                    long handle;

                    if (long.TryParse(b.ReadToEnd().Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out handle))
                    {
                        l.Add(new SharpWindow(new IntPtr(handle)));
                    }
                    b.Close();
                }
            }
            return l;
        }
        public static void RestoreWindows()
        {
            List<SharpWindow> l = RecoverWindows();
            foreach (SharpWindow w in l)
            {
                w.ShowWindow();
            }
        }
    }
}
