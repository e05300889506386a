// Stands in for the Android head and its renderer: the bank terminal's card-payment app, which the head hands in as IPayment.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ComanderoMovil.Interface;
using Xamarin.Forms;

namespace ComanderoMovil.Host
{
    /// <summary>The card-payment app of the bank terminal: each launch is recorded and printed, and
    /// the app gets control back at once.</summary>
    public sealed class HeadlessPayment : IPayment
    {
        readonly object _gate = new object();
        readonly List<DateTime> _launches = new List<DateTime>();

        /// <summary>Creates one and hands it to the app through the DependencyService, as the head does.</summary>
        public static HeadlessPayment Register()
        {
            var payment = new HeadlessPayment();
            DependencyService.RegisterSingleton<IPayment>(payment);
            return payment;
        }

        /// <summary>How many times the app launched the card-payment app.</summary>
        public int Launches { get { lock (_gate) return _launches.Count; } }

        /// <summary>When each launch happened (UTC), oldest first.</summary>
        public IReadOnlyList<DateTime> LaunchTimes { get { lock (_gate) return _launches.ToArray(); } }

        public Task Launch()
        {
            int count;
            lock (_gate)
            {
                _launches.Add(DateTime.UtcNow);
                count = _launches.Count;
            }
            HeadlessPlatform.Instance.Log("payment: card-payment app launched (" + count + ")");
            return Task.CompletedTask;
        }
    }
}
