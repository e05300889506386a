namespace ComanderoMovil.Models
{
    /// <summary>
    /// Printer known to the back office; Status tells if it is active.
    /// </summary>
    public class PrinterModel
    {
        public string Name { get; set; }
        public bool Status { get; set; }
    }
}
