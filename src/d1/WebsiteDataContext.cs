/*
 * A second LINQ to SQL context for the same "Website" database and connection string, exposing
 * just the dbo.web table through the class web. That class carries the same four columns and the
 * same change-notifying setters as webs in the Models namespace. The two contexts are independent:
 * objects loaded through one are not tracked by the other. The controllers shown use
 * webdbDataContext rather than this one.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace d1
{
    [global::System.Data.Linq.Mapping.DatabaseAttribute(Name = "Website")]
    public class WebsiteDataContext : System.Data.Linq.DataContext
    {
        /// <summary>
        /// Static, so all instances share one mapping built from the attributes on web.
        /// </summary>
        private static System.Data.Linq.Mapping.MappingSource mappingSource = new System.Data.Linq.Mapping.AttributeMappingSource();

        /// <summary>
        /// Needs "WebsiteConnectionString" in configuration, and throws when that entry is absent.
        /// </summary>
        public WebsiteDataContext() :
            base(global::System.Configuration.ConfigurationManager.ConnectionStrings["WebsiteConnectionString"].ConnectionString, mappingSource)
        {
        }

        public WebsiteDataContext(string connection) :
            base(connection, mappingSource)
        {
        }

        public WebsiteDataContext(global::System.Data.IDbConnection connection) :
            base(connection, mappingSource)
        {
        }

        public WebsiteDataContext(string connection, global::System.Data.Linq.Mapping.MappingSource mappingSource) :
            base(connection, mappingSource)
        {
        }

        public WebsiteDataContext(global::System.Data.IDbConnection connection, global::System.Data.Linq.Mapping.MappingSource mappingSource) :
            base(connection, mappingSource)
        {
        }

        /// <summary>
        /// The only table this context exposes, so portfolio rows cannot be queried through it.
        /// </summary>
        public System.Data.Linq.Table<web> webs
        {
            get { return this.GetTable<web>(); }
        }
    }

    /// <summary>
    /// Maps the same dbo.web table as webs does, so rows inserted through either context appear in
    /// both.
    /// </summary>
    [global::System.Data.Linq.Mapping.TableAttribute(Name = "dbo.web")]
    public class web : global::System.ComponentModel.INotifyPropertyChanging, global::System.ComponentModel.INotifyPropertyChanged
    {
        private int _Id;
        private string _username;
        private string _password;
        private string _type;

        private static global::System.ComponentModel.PropertyChangingEventArgs emptyChangingEventArgs = new global::System.ComponentModel.PropertyChangingEventArgs(String.Empty);

        public web()
        {
        }

        /// <summary>
        /// Database-generated key, copied back into _Id once SubmitChanges inserts the row.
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
                // Raises no events when the new value equals the old, so an unchanged assignment
                // leaves the object unmodified.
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
        /// Limited to 50 characters like the matching column in webs, so stored hashes must fit
        /// that length.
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

        public event global::System.ComponentModel.PropertyChangingEventHandler PropertyChanging;

        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Sends the shared empty-name args, so listeners learn only that some property of this row
        /// is about to change.
        /// </summary>
        protected virtual void SendPropertyChanging()
        {
            global::System.ComponentModel.PropertyChangingEventHandler h = this.PropertyChanging;
            if ((h != null))
            {
                h(this, emptyChangingEventArgs);
            }
        }

        /// <summary>
        /// Raised after the field is written, with the property's name so listeners know which
        /// value changed.
        /// </summary>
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
