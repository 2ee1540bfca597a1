using NorreNix;
using SQLite;
using System;

namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// Base row of the project database. Insert gives an empty Guid a new one.
    /// </summary>
    public class DatabaseType : IDatabaseType
    {
        [PrimaryKey, AutoIncrement]
        public Guid Guid { get; set; }
        public int Version { get; set; }
        public string Name { get; set; }

        public DatabaseType() { }

        public DatabaseType(string title, int version)
        {
            Name = title;
            Version = version;
        }
    }
}
