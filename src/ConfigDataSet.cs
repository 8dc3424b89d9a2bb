/*
 * A typed DataSet that holds the program's settings in two tables: one for desktop count, grid
 * layout, name display and pager placement, and one that pairs each desktop number with a name.
 * The constructor builds both tables and registers them in Tables, and the two properties return
 * those same instances. Each table overrides GetRowType and NewRowFromBuilder, so NewRow yields
 * its typed row class. Each row property reads or writes its column by name, so a column renamed
 * in a table constructor must be renamed in the matching row property too.
 */
using System;
using System.Data;

namespace SharpDesktop
{
    public class ConfigDataSet : DataSet
    {
        #region Members

        /// <summary>
        /// These fields are the same objects added to Tables, so the properties and
        /// Tables["Configuration"] or Tables["DesktopNames"] all reach one table.
        /// </summary>
        private ConfigurationDataTable _configuration;
        private DesktopNamesDataTable _desktopNames;

        #endregion Members

        #region Constructors

        public ConfigDataSet()
        {
            // DataSetName becomes the root element name when the set is written or read as XML, so
            // changing it changes the stored format.
            this.DataSetName = "ConfigDataSet";
            _configuration = new ConfigurationDataTable();
            _desktopNames = new DesktopNamesDataTable();
            this.Tables.Add(_configuration);
            this.Tables.Add(_desktopNames);
        }

        #endregion Constructors

        #region Properties

        public ConfigurationDataTable Configuration
        {
            get
            {
                return _configuration;
            }
        }

        public DesktopNamesDataTable DesktopNames
        {
            get
            {
                return _desktopNames;
            }
        }

        #endregion Properties

        #region Tables

        public class ConfigurationDataTable : DataTable
        {
            public ConfigurationDataTable()
                : base("Configuration")
            {
                // These four columns have no DefaultValue, so a new row holds DBNull in them, and
                // reading one through ConfigurationRow casts DBNull to int or bool and throws
                // InvalidCastException. Set them before reading them.
                this.Columns.Add("DesktopAmount", typeof(int));
                this.Columns.Add("XLayout", typeof(int));
                this.Columns.Add("YLayout", typeof(int));
                this.Columns.Add("ShowNames", typeof(bool));
                // A new configuration leaves these unset: the pager is shown, with a plain size and place
                this.Columns.Add("ShowPager", typeof(bool)).DefaultValue = true;
                this.Columns.Add("PagerWidth", typeof(int)).DefaultValue = 100;
                this.Columns.Add("PagerHeight", typeof(int)).DefaultValue = 200;
                this.Columns.Add("PagerX", typeof(int)).DefaultValue = 0;
                this.Columns.Add("PagerY", typeof(int)).DefaultValue = 0;
            }

            /// <summary>
            /// The index is a position in Rows, and rows marked deleted stay in Rows until changes
            /// are accepted, so they still count here. An index outside Rows throws
            /// IndexOutOfRangeException.
            /// </summary>
            public ConfigurationRow this[int index]
            {
                get
                {
                    return (ConfigurationRow)this.Rows[index];
                }
            }

            /// <summary>
            /// NewRow builds the row through NewRowFromBuilder below and fills in the column
            /// defaults. The row stays detached until AddConfigurationRow puts it into Rows.
            /// </summary>
            public ConfigurationRow NewConfigurationRow()
            {
                return (ConfigurationRow)this.NewRow();
            }

            public void AddConfigurationRow(ConfigurationRow row)
            {
                this.Rows.Add(row);
            }

            /// <summary>
            /// GetRowType and NewRowFromBuilder must name the same row class, or the cast in
            /// NewConfigurationRow fails.
            /// </summary>
            protected override Type GetRowType()
            {
                return typeof(ConfigurationRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new ConfigurationRow(builder);
            }
        }

        public class DesktopNamesDataTable : DataTable
        {
            public DesktopNamesDataTable()
                : base("DesktopNames")
            {
                this.Columns.Add("DesktopNo", typeof(int));
                this.Columns.Add("DesktopName", typeof(string));
            }

            /// <summary>
            /// Rows.Count also counts rows marked deleted but not yet accepted. Select() gives only
            /// the current rows.
            /// </summary>
            public int Count
            {
                get
                {
                    return this.Rows.Count;
                }
            }

            public DesktopNamesRow this[int index]
            {
                get
                {
                    return (DesktopNamesRow)this.Rows[index];
                }
            }

            public DesktopNamesRow NewDesktopNamesRow()
            {
                return (DesktopNamesRow)this.NewRow();
            }

            public void AddDesktopNamesRow(DesktopNamesRow row)
            {
                this.Rows.Add(row);
            }

            protected override Type GetRowType()
            {
                return typeof(DesktopNamesRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new DesktopNamesRow(builder);
            }
        }

        #endregion Tables

        #region Rows

        public class ConfigurationRow : DataRow
        {
            /// <summary>
            /// Because this constructor is internal, rows come only from the table's NewRow path
            /// and always belong to it.
            /// </summary>
            internal ConfigurationRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            /// <summary>
            /// Each getter reads the current version of the field. On a row marked deleted this
            /// throws DeletedRowInaccessibleException, and on a DBNull field the cast throws
            /// InvalidCastException.
            /// </summary>
            public int DesktopAmount
            {
                get
                {
                    return (int)this["DesktopAmount"];
                }
                set
                {
                    this["DesktopAmount"] = value;
                }
            }

            public int XLayout
            {
                get
                {
                    return (int)this["XLayout"];
                }
                set
                {
                    this["XLayout"] = value;
                }
            }

            public int YLayout
            {
                get
                {
                    return (int)this["YLayout"];
                }
                set
                {
                    this["YLayout"] = value;
                }
            }

            public bool ShowNames
            {
                get
                {
                    return (bool)this["ShowNames"];
                }
                set
                {
                    this["ShowNames"] = value;
                }
            }

            public bool ShowPager
            {
                get
                {
                    return (bool)this["ShowPager"];
                }
                set
                {
                    this["ShowPager"] = value;
                }
            }

            public int PagerWidth
            {
                get
                {
                    return (int)this["PagerWidth"];
                }
                set
                {
                    this["PagerWidth"] = value;
                }
            }

            public int PagerHeight
            {
                get
                {
                    return (int)this["PagerHeight"];
                }
                set
                {
                    this["PagerHeight"] = value;
                }
            }

            public int PagerX
            {
                get
                {
                    return (int)this["PagerX"];
                }
                set
                {
                    this["PagerX"] = value;
                }
            }

            public int PagerY
            {
                get
                {
                    return (int)this["PagerY"];
                }
                set
                {
                    this["PagerY"] = value;
                }
            }
        }

        public class DesktopNamesRow : DataRow
        {
            internal DesktopNamesRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            /// <summary>
            /// DesktopNo is stored in the row and is not the row's position, so the row at index 1
            /// need not hold number 2.
            /// </summary>
            public int DesktopNo
            {
                get
                {
                    return (int)this["DesktopNo"];
                }
                set
                {
                    this["DesktopNo"] = value;
                }
            }

            public string DesktopName
            {
                get
                {
                    // The cast returns null for no value only when the field is null, not DBNull.
                    // A DBNull field throws, so an unnamed desktop has to hold an empty string.
                    return (string)this["DesktopName"];
                }
                set
                {
                    this["DesktopName"] = value;
                }
            }
        }

        #endregion Rows
    }
}
