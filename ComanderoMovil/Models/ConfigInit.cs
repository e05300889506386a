using System.Collections.Generic;

namespace ComanderoMovil.Models
{
    /// <summary>
    /// Terminal data returned by the back office for a device name.
    /// </summary>
    public class ConfigInit
    {
        public int Terminal { get; set; }
        public List<ConfigSystem> ListConfigSystem { get; set; }
        public string Tiempos { get; set; }
        public string Version { get; set; }
    }
}
