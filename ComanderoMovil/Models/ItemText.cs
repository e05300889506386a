namespace ComanderoMovil.Models
{
    /// <summary>
    /// Screen text looked up by Name.
    /// </summary>
    public class ItemText
    {
        public string Name { get; set; }
        public string Text { get; set; }
    }
}
