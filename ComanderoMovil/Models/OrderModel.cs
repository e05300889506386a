/*
 * Carries one order between the menu screen and the back office. CmmMenuViewModel appends lines to
 * Dishes and adds each line's Total to Total. It also releases the order's editing terminal by
 * OrderNumber.
 */
using System;
using System.Collections.Generic;

namespace ComanderoMovil.Models
{
    /// <summary>
    /// Order as the back office sends and takes it: header, dishes and the payment and closing data.
    /// </summary>
    public class OrderModel
    {
        /// <summary>
        /// Sent in the URL that releases the order's editing terminal after a send.
        /// </summary>
        public int OrderNumber { get; set; }
        public DateTime OperationDate { get; set; }
        public string TableNumber { get; set; }
        public int Persons { get; set; }
        public int OrderTypeId { get; set; }
        public string CustomerName { get; set; }
        /// <summary>
        /// Each line added or cloned on the menu screen raises this by that line's Total.
        /// </summary>
        public decimal Total { get; set; }
        public decimal Subtotal { get; set; }
        public decimal IVA { get; set; }
        public decimal IEPS { get; set; }
        public DateTime OpenedDate { get; set; }
        public int WaiterId { get; set; }
        public int TerminalId { get; set; }
        public bool Printed { get; set; }
        public int Status { get; set; }
        public string Tower { get; set; }
        /// <summary>
        /// Starts empty, so a new order shows a badge of 0 and its first line gets Id 1.
        /// </summary>
        public List<DishOrderModel> Dishes { get; set; } = new List<DishOrderModel>();
        public bool IsExtraCustomTip { get; set; }
        public decimal ExtraCustomTip { get; set; }
        public string DeviceNameFromRequest { get; set; }
        public int LoggedUserId { get; set; }
        public DetailTicketShareOptionModel DetailTicketShareOption { get; set; }
    }
}
