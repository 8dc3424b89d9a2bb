/*
 * Keeps one file per managed window in a WindowBackups folder under the user app-data path. Each
 * file is named after the window handle and holds that handle as decimal text. RestoreWindows
 * reads the files back and shows every listed window. The controller deletes a window's file when
 * the window is destroyed and clears them all in RestoreDesktop. Most methods report failure by
 * returning false instead of throwing.
 */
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
        /// <summary>
        /// Creates the folder on every read if it is missing, even for HasBackups. The trailing
        /// separator lets callers append a file name directly.
        /// </summary>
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

        /// <summary>
        /// An existing file is first renamed to .tmp, the new one is written, and then the .tmp is
        /// removed. If writing fails, the method returns false and the .tmp stays. Name and content
        /// are both decimal: handle 0x1A2B gives file "6699" containing "6699".
        /// </summary>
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
                FileStream stream = new FileStream(BackupPath + w.Handle.ToString(), FileMode.Create);
                StreamWriter writer = new StreamWriter(stream);

                writer.Write(w.Handle.ToInt64().ToString(CultureInfo.InvariantCulture));
                writer.Close();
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

        /// <summary>
        /// Deletes every file and then the folder; the first failure stops the work and returns
        /// false.
        /// </summary>
        public static bool ClearAllBackups()
        {
            try
            {
                string[] files = Directory.GetFiles(BackupPath);
                foreach (string path in files)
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

        /// <summary>
        /// A missing file counts as success.
        /// </summary>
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
        /// <summary>
        /// Files whose text does not parse as an integer are skipped. No file is deleted here.
        /// </summary>
        public static List<SharpWindow> RecoverWindows()
        {
            List<SharpWindow> windows = new List<SharpWindow>();

            if (HasBackups())
            {
                string[] files = Directory.GetFiles(BackupPath);
                FileStream stream;

                foreach (var path in files)
                {
                    stream = new FileStream(path, FileMode.Open);
                    StreamReader reader = new StreamReader(stream);
                    long handle;

                    if (long.TryParse(reader.ReadToEnd().Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out handle))
                    {
                        windows.Add(new SharpWindow(new IntPtr(handle)));
                    }
                    reader.Close();
                }
            }
            return windows;
        }
        /// <summary>
        /// ShowWindow's result is ignored, so windows that fail the responsiveness probe stay
        /// hidden without notice.
        /// </summary>
        public static void RestoreWindows()
        {
            List<SharpWindow> windows = RecoverWindows();
            foreach (SharpWindow w in windows)
            {
                w.ShowWindow();
            }
        }
    }
}
