namespace ComanderoMovil.Models
{
    /// <summary>
    /// How the receipt of a closed order is shared: printed, e-mailed or skipped.
    /// </summary>
    public class DetailTicketShareOptionModel
    {
        public TipoImpresionComandero CompanderoPrintTypeSelected { get; set; }
        public string PrinterSelected { get; set; }
        public string EmailsToShare { get; set; }
    }

    public enum TipoImpresionComandero
    {
        Impresa = 1, Mail = 2, Omitir = 3
    }
}
