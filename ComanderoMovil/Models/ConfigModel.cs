using SQLite;

namespace ComanderoMovil.Models
{
    /// <summary>
    /// Local setting stored by key.
    /// </summary>
    public class ConfigModel
    {
        [PrimaryKey]
        public string key { get; set; }
        public string Value { get; set; }
    }
}
