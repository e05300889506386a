using SQLite;

namespace ComanderoMovil.Models
{
    /// <summary>
    /// Entry of the local error log; View is the code of the screen that logged it.
    /// </summary>
    public class ExceptionModel
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string Fecha { get; set; }
        public int View { get; set; }
        public string Mensaje { get; set; }
    }
}
