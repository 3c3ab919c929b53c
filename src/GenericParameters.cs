namespace BoardServerInterface
{
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using System.Threading;
    
    using BoardBaseClasses;
    using BoardSharedStructures;

    /// <summary>
    /// Container class for Generic List
    /// </summary>
    public class GenerciListWrapper<T> : IServerActionResponse
    {
        /// <summary>
        /// Gets or sets List
        /// </summary>
        public List<T> List
        {
            get
            {
                return (this.m_List);
            }

            set
            {
                this.m_List = value;
            }
        }
        /// <summary>
        /// The list starts empty, but the constructor assigns its argument directly, so passing
        /// null leaves List null.
        /// </summary>
        private List<T> m_List = new List<T>();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="list"></param>
        public GenerciListWrapper(List<T> list)
        {
            this.m_List = list;
        }
    }

    /// <summary>
    /// Container class for bool Generic
    /// </summary>
    public class BoolWrapper: IServerActionResponse
    {
        private bool m_Value = false;
        
        /// <summary>
        /// Gets or sets Value
        /// </summary>
        public bool Value
        {
            get
            {
                return (this.m_Value);
            }

            set
            {
                this.m_Value = value;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="value"></param>
        public BoolWrapper(bool value)
        {
            this.m_Value = value;
        }
    }

    /// <summary>
    /// Container class for int Generic
    /// </summary>
    public class IntWrapper : IServerActionResponse
    {
        private int m_Value = 0;

        /// <summary>
        /// Gets or sets Value
        /// </summary>
        public int Value
        {
            get
            {
                return (this.m_Value);
            }

            set
            {
                this.m_Value = value;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="value"></param>
        public IntWrapper(int value)
        {
            this.m_Value = value;
        }
    }

    /// <summary>
    /// Container class for string Generic
    /// </summary>
    public class StringWrapper: IServerActionResponse
    {
        /// <summary>
        /// Gets or sets String
        /// </summary>
        public string String
        {
            get;
            set;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public StringWrapper()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="value"></param>
        public StringWrapper(string value)
        {
            this.String = value;
        }

        /// <summary>
        /// Convert to string
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return (String);
        }
    }

    /// <summary>
    /// Container class for Generic Array
    /// </summary>
    public class GenericArrayWrapper<T> : IServerActionResponse
    {
        private T[] m_Array = null;

        /// <summary>
        /// Gets or sets Array
        /// </summary>
        public T[] Array
        {
            get
            {
                // A null array is never returned. An empty array is returned in its place.
                if (this.m_Array == null)
                    return (new T[0]);
                return (this.m_Array);
            }

            set
            {
                this.m_Array = value;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="list"></param>
        public GenericArrayWrapper(T[] list)
        {
            this.m_Array = list;
        }
    }

    /// <summary>
    /// Container class for DataTable
    /// </summary>
    public class DataTableWrapper: IServerActionResponse
    {
        /// <summary>
        /// Gets or sets the DataTable;
        /// </summary>
        public DataTable DataTable
        {
            get;
            set;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public DataTableWrapper(DataTable data, bool localize, bool useServerLocale)
        {
            if (localize && data != null)
            {
                var dataTable = new DataTable();
                foreach (DataColumn c in data.Columns)
                    dataTable.Columns.Add(new DataColumn(c.ColumnName));

                // The caller's culture is saved so the finally block can restore it even if the
                // conversion throws.
                var oldCi = CultureInfo.CurrentCulture; //Cache current culture
                try
                {
                    // If useServerLocale is true set the CurrentCulture to ServerCulture.
                    var newCulture = CultureInfo.CurrentCulture; // Default newCulture
                    if (useServerLocale)
                    {
                        try
                        {
                            // An unknown or invalid server culture name is ignored, and the
                            // thread's current culture is used instead.
                            newCulture = CultureInfo.GetCultureInfo(BoardContext.Current.ServerCultureInfo);
                        }
                        catch
                        {
                            // ignored
                        }
                    }

                    // The culture is set on the current thread because ToShortDateString and
                    // ToString below format with CurrentCulture.
                    Thread.CurrentThread.CurrentCulture = newCulture;

                    for (var c = 0; c < data.Rows.Count; c++)
                    {
                        var sourceRow = data.Rows[c];
                        var newRow = dataTable.NewRow();
                        for (var i = 0; i < sourceRow.ItemArray.Length; ++i)
                            newRow[i] = data.Rows[c][i] is System.DateTime
                                ? ((System.DateTime)data.Rows[c][i]).ToShortDateString()
                                : data.Rows[c][i].ToString();
                        dataTable.Rows.Add(newRow);
                    }

                    this.DataTable = dataTable;
                }
                finally
                {
                    Thread.CurrentThread.CurrentCulture = oldCi; //Restore current culture
                }
            }
            else
                this.DataTable = data;
        }
    }
}
