/*
 * Keeps the program's settings in a typed DataSet. At start it loads them from an XML file in the
 * user's application data folder, or fills in defaults and writes them there when no file exists.
 * The public properties read and write the single row of the Configuration table, and setting
 * DesktopAmount grows or shrinks the DesktopNames table to match. Edits stay pending in the
 * DataSet's change tracking until SaveChanges writes the file, accepts them and raises
 * ConfigurationChanged, or RejectChanges rolls them back to the last accepted state.
 */
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;

namespace SharpDesktop
{
    public class Configuration
    {
        #region Members

        private ConfigDataSet _configDS;
        private const string FILE_NAME = "SharpDesktop.config";

        public event EventHandler ConfigurationChanged;

        #endregion Members

        #region Constructors

        public Configuration()
        {
            _configDS = new ConfigDataSet();

            if (File.Exists(ConfigFilePath))
            {
                _configDS.ReadXml(ConfigFilePath);
            }
            else
            {
                InitializeNewConfiguration();
            }

            // Without this, the loaded or default rows would count as pending additions, and
            // RejectChanges would remove them.
            _configDS.AcceptChanges();
        }

        #endregion Constructors

        #region Properties

        private static string ConfigFilePath
        {
            get
            {
                // Application.UserAppDataPath is per user and is built from the assembly's
                // company, product and version, so each version reads its own file.
                return Path.Combine(Application.UserAppDataPath, FILE_NAME);
            }
        }

        public int DesktopAmount
        {
            get
            {
                // Every property here indexes row 0, so each one requires the Configuration table
                // to hold at least one row.
                return _configDS.Configuration[0].DesktopAmount;
            }
            set
            {
                _configDS.Configuration[0].DesktopAmount = value;
                AdjustDesktopNamesTable();
            }
        }

        public int XLayout
        {
            get
            {
                return _configDS.Configuration[0].XLayout;
            }
            set
            {
                _configDS.Configuration[0].XLayout = value;
            }
        }

        public int YLayout
        {
            get
            {
                return _configDS.Configuration[0].YLayout;
            }
            set
            {
                _configDS.Configuration[0].YLayout = value;
            }
        }

        public bool ShowNames
        {
            get
            {
                return _configDS.Configuration[0].ShowNames;
            }
            set
            {
                _configDS.Configuration[0].ShowNames = value;
            }
        }

        public bool ShowPager
        {
            get
            {
                return _configDS.Configuration[0].ShowPager;
            }
            set
            {
                _configDS.Configuration[0].ShowPager = value;
            }
        }

        public System.Drawing.Size PagerSize
        {
            get
            {
                return new System.Drawing.Size(_configDS.Configuration[0].PagerWidth, _configDS.Configuration[0].PagerHeight);
            }
            set
            {
                _configDS.Configuration[0].PagerHeight = value.Height;
                _configDS.Configuration[0].PagerWidth = value.Width;
            }
        }

        public System.Drawing.Point PagerLocation
        {
            get
            {
                return new System.Drawing.Point(_configDS.Configuration[0].PagerX, _configDS.Configuration[0].PagerY);
            }
            set
            {
                _configDS.Configuration[0].PagerX = value.X;
                _configDS.Configuration[0].PagerY = value.Y;
            }
        }

        public ConfigDataSet.DesktopNamesDataTable DesktopNames
        {
            get
            {
                return _configDS.DesktopNames;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Takes the current desktop-name rows sorted by DesktopNo, then appends or deletes rows at
        /// the end until the row count equals DesktopAmount; the new numbering assumes the existing
        /// rows are numbered 1 to n.
        /// </summary>
        private void AdjustDesktopNamesTable()
        {
            // Rows deleted since the last save stay in the table until then
            DataRow[] currentRows = _configDS.DesktopNames.Select("", "DesktopNo");
            int currentAmount = currentRows.Length;
            int newAmount = this.DesktopAmount;

            if (currentAmount < newAmount)
            {
                ConfigDataSet.DesktopNamesRow tempRow;

                // Example: with 4 rows and DesktopAmount 6, rows numbered 5 and 6 are added with
                // empty names.
                for (int i = currentAmount; i < newAmount; i++)
                {
                    tempRow = _configDS.DesktopNames.NewDesktopNamesRow();
                    tempRow.DesktopNo = i + 1;
                    tempRow.DesktopName = "";

                    _configDS.DesktopNames.AddDesktopNamesRow(tempRow);
                }
            }
            else if (currentAmount > newAmount)
            {
                // Example: with 6 rows and DesktopAmount 3, indices 5, 4 and 3 are deleted, which
                // are the desktops numbered 6 down to 4; an amount of zero deletes every row.
                for (int i = currentAmount; i > newAmount; i--)
                {
                    currentRows[i - 1].Delete();
                }
            }
        }

        private void InitializeNewConfiguration()
        {
            ConfigDataSet.ConfigurationRow confRow = _configDS.Configuration.NewConfigurationRow();
            confRow.DesktopAmount = 4;
            confRow.XLayout = 1;
            confRow.YLayout = 4;
            confRow.ShowNames = false;

            // The row must be added before AdjustDesktopNamesTable runs, because that method reads
            // DesktopAmount from row 0.
            _configDS.Configuration.AddConfigurationRow(confRow);

            AdjustDesktopNamesTable();

            // Written so that the next start finds the file; the constructor accepts these rows
            // afterwards.
            _configDS.WriteXml(ConfigFilePath);
        }

        private void OnConfigurationChanged()
        {
            if (ConfigurationChanged != null)
            {
                ConfigurationChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Reverts every edit since the last accept, including added or deleted DesktopNames rows,
        /// without raising ConfigurationChanged.
        /// </summary>
        public void RejectChanges()
        {
            _configDS.RejectChanges();
        }

        public void SaveChanges()
        {
            // The file is written from the current row values before AcceptChanges runs, so
            // deleted rows are left out, and a failed write leaves the edits pending.
            _configDS.WriteXml(ConfigFilePath);
            _configDS.AcceptChanges();

            this.OnConfigurationChanged();
        }

        #endregion Methods
    }
}
