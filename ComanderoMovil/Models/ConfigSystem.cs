namespace ComanderoMovil.Models
{
    /// <summary>
    /// One back-office setting of a terminal.
    /// </summary>
    public class ConfigSystem
    {
        public int Id_Terminal { get; set; }
        public int Id_Configuracion { get; set; }
        public string Valor { get; set; }
    }
}
