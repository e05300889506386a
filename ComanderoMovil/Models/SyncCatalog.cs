using System;
using SQLite;

namespace ComanderoMovil.Models
{
    /// <summary>
    /// Sync stamp of one catalog: its last change and its row count.
    /// </summary>
    public class SyncCatalog
    {
        [PrimaryKey]
        public string Catalog { get; set; }
        public DateTime LastCatalog { get; set; }
        public int Rows { get; set; }
    }
}
