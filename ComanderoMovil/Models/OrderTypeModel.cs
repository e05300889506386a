namespace ComanderoMovil.Models
{
    public class OrderTypeModel
    {
        /// <summary>
        /// Order type ids as OrderModel.OrderTypeId holds them.
        /// </summary>
        public static class TypeEnum
        {
            public const int Table = 0;
        }
    }
}
