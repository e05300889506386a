using System;

namespace ComanderoMovil.Models
{
    /// <summary>
    /// Answer of every back-office call: success flag, message, payload and operation date.
    /// </summary>
    public class Response
    {
        public bool IsSuccess { get; set; }
        public string Message { get; set; }
        public object Result { get; set; }
        public DateTime OperationDate { get; set; }
    }
}
