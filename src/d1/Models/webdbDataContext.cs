/*
 * Maps the "Website" database for LINQ to SQL. The context exposes the dbo.web table as webs and
 * the dbo.portfolio table as portfolio, with attributes tying each property to a column. Setters
 * on both entity classes raise PropertyChanging before a write and PropertyChanged after it, and
 * only when the value actually differs. The DataContext can use these events to track which loaded
 * objects were modified before SubmitChanges. HomeController and adminController create this
 * context to read users and portfolio rows and to insert new ones.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace d1.Models
{
    [global::System.Data.Linq.Mapping.DatabaseAttribute(Name = "Website")]
    public class webdbDataContext : System.Data.Linq.DataContext
    {
        /// <summary>
        /// Static, so every context instance reuses one attribute-based mapping instead of reading
        /// the attributes again each time.
        /// </summary>
        private static System.Data.Linq.Mapping.MappingSource mappingSource = new System.Data.Linq.Mapping.AttributeMappingSource();

        /// <summary>
        /// Reads "WebsiteConnectionString" from configuration. If that entry is missing, the
        /// indexer returns null and reading ConnectionString throws.
        /// </summary>
        public webdbDataContext() :
            base(global::System.Configuration.ConfigurationManager.ConnectionStrings["WebsiteConnectionString"].ConnectionString, mappingSource)
        {
        }

        public webdbDataContext(string connection) :
            base(connection, mappingSource)
        {
        }

        public webdbDataContext(global::System.Data.IDbConnection connection) :
            base(connection, mappingSource)
        {
        }

        public webdbDataContext(string connection, global::System.Data.Linq.Mapping.MappingSource mappingSource) :
            base(connection, mappingSource)
        {
        }

        public webdbDataContext(global::System.Data.IDbConnection connection, global::System.Data.Linq.Mapping.MappingSource mappingSource) :
            base(connection, mappingSource)
        {
        }

        /// <summary>
        /// GetTable returns the table for this context, and queries on it become SQL against
        /// dbo.web.
        /// </summary>
        public System.Data.Linq.Table<d1.Models.webs> webs
        {
            get { return this.GetTable<d1.Models.webs>(); }
        }

        public System.Data.Linq.Table<d1.Models.portfolio> portfolios
        {
            get { return this.GetTable<d1.Models.portfolio>(); }
        }
    }

    /// <summary>
    /// Maps to dbo.web. The class name webs differs from the table name.
    /// </summary>
    [global::System.Data.Linq.Mapping.TableAttribute(Name = "dbo.web")]
    public class webs : global::System.ComponentModel.INotifyPropertyChanging, global::System.ComponentModel.INotifyPropertyChanged
    {
        private int _Id;
        private string _username;
        private string _password;
        private string _type;

        /// <summary>
        /// One shared instance with an empty property name, used for every PropertyChanging notice.
        /// </summary>
        private static global::System.ComponentModel.PropertyChangingEventArgs emptyChangingEventArgs = new global::System.ComponentModel.PropertyChangingEventArgs(String.Empty);

        public webs()
        {
        }

        /// <summary>
        /// Identity primary key: the database assigns it, and AutoSync.OnInsert copies it back into
        /// _Id after SubmitChanges.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_Id", AutoSync = global::System.Data.Linq.Mapping.AutoSync.OnInsert, DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id
        {
            get
            {
                return this._Id;
            }
            set
            {
                // Skipping equal values means no events fire, so setting a property to its current
                // value does not mark the row as changed.
                if ((this._Id != value))
                {
                    this.SendPropertyChanging();
                    this._Id = value;
                    this.SendPropertyChanged("Id");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_username", DbType = "NVarChar(50) NOT NULL", CanBeNull = false)]
        public string username
        {
            get
            {
                return this._username;
            }
            set
            {
                if ((this._username != value))
                {
                    this.SendPropertyChanging();
                    this._username = value;
                    this.SendPropertyChanged("username");
                }
            }
        }

        /// <summary>
        /// Limited to 50 characters, so whatever Account.Hash returns must fit or the insert fails
        /// at the database.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_password", DbType = "NVarChar(50) NOT NULL", CanBeNull = false)]
        public string password
        {
            get
            {
                return this._password;
            }
            set
            {
                if ((this._password != value))
                {
                    this.SendPropertyChanging();
                    this._password = value;
                    this.SendPropertyChanged("password");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_type", DbType = "NVarChar(50) NOT NULL", CanBeNull = false)]
        public string type
        {
            get
            {
                return this._type;
            }
            set
            {
                if ((this._type != value))
                {
                    this.SendPropertyChanging();
                    this._type = value;
                    this.SendPropertyChanged("type");
                }
            }
        }

        /// <summary>
        /// The DataContext can subscribe to PropertyChanging to learn that a tracked object is
        /// about to change.
        /// </summary>
        public event global::System.ComponentModel.PropertyChangingEventHandler PropertyChanging;

        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected virtual void SendPropertyChanging()
        {
            // The handler is copied to a local first, so a listener removed after the null check
            // cannot cause a null call.
            global::System.ComponentModel.PropertyChangingEventHandler h = this.PropertyChanging;
            if ((h != null))
            {
                // Listeners learn only that some property is about to change, not which one.
                h(this, emptyChangingEventArgs);
            }
        }

        protected virtual void SendPropertyChanged(string propertyName)
        {
            global::System.ComponentModel.PropertyChangedEventHandler h = this.PropertyChanged;
            if ((h != null))
            {
                h(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [global::System.Data.Linq.Mapping.TableAttribute(Name = "dbo.portfolio")]
    public class portfolio : global::System.ComponentModel.INotifyPropertyChanging, global::System.ComponentModel.INotifyPropertyChanged
    {
        private int _portfolioId;
        private string _desc;
        private string _pic;

        private static global::System.ComponentModel.PropertyChangingEventArgs emptyChangingEventArgs = new global::System.ComponentModel.PropertyChangingEventArgs(String.Empty);

        public portfolio()
        {
        }

        /// <summary>
        /// The database assigns this identity key, and it is read back on insert just as Id is in
        /// webs.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_portfolioId", AutoSync = global::System.Data.Linq.Mapping.AutoSync.OnInsert, DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
        public int portfolioId
        {
            get
            {
                return this._portfolioId;
            }
            set
            {
                if ((this._portfolioId != value))
                {
                    this.SendPropertyChanging();
                    this._portfolioId = value;
                    this.SendPropertyChanged("portfolioId");
                }
            }
        }

        /// <summary>
        /// The column name is bracketed because DESC is a SQL keyword.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Name = "[desc]", Storage = "_desc", DbType = "NVarChar(MAX) NOT NULL", CanBeNull = false)]
        public string desc
        {
            get
            {
                return this._desc;
            }
            set
            {
                if ((this._desc != value))
                {
                    this.SendPropertyChanging();
                    this._desc = value;
                    this.SendPropertyChanged("desc");
                }
            }
        }

        /// <summary>
        /// Holds a virtual path such as "~/images/a.jpg", which HomeController.check sets from the
        /// saved file name.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_pic", DbType = "NVarChar(MAX) NOT NULL", CanBeNull = false)]
        public string pic
        {
            get
            {
                return this._pic;
            }
            set
            {
                if ((this._pic != value))
                {
                    this.SendPropertyChanging();
                    this._pic = value;
                    this.SendPropertyChanged("pic");
                }
            }
        }

        public event global::System.ComponentModel.PropertyChangingEventHandler PropertyChanging;

        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected virtual void SendPropertyChanging()
        {
            global::System.ComponentModel.PropertyChangingEventHandler h = this.PropertyChanging;
            if ((h != null))
            {
                h(this, emptyChangingEventArgs);
            }
        }

        protected virtual void SendPropertyChanged(string propertyName)
        {
            global::System.ComponentModel.PropertyChangedEventHandler h = this.PropertyChanged;
            if ((h != null))
            {
                h(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
