// Stand-in for the app store's billing service (not on this machine). It holds the products the game registers
// with their prices and answers every purchase unpaid; only a test's own call that sets TestAnswerPaid makes it
// answer paid. Every purchase asked for is recorded; paid ones are the receipts.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Billing
{
    public class Purchase
    {
        public string ProductId;
        public bool Paid;
        public string TransactionId;
        public DateTime Date;
    }

    public static class Store
    {
        /// <summary>Set only by tests: purchases asked while it is true answer paid.</summary>
        public static bool TestAnswerPaid;
        public static string Currency = "USD";
        public static readonly List<Purchase> Purchases = new List<Purchase>();

        private static readonly Dictionary<string, float> _prices = new Dictionary<string, float>();

        public static void Initialize(IDictionary<string, float> products, Action<bool> done)
        {
            foreach (var p in products)
                _prices[p.Key] = p.Value;
            done(true);
        }

        public static float GetPrice(string productId)
        {
            float price;
            return _prices.TryGetValue(productId, out price) ? price : 0f;
        }

        public static string GetPriceString(string productId)
        {
            return GetPrice(productId).ToString("0.00", CultureInfo.InvariantCulture) + " " + Currency;
        }

        public static void Buy(string productId, Action<Purchase> done)
        {
            bool paid = TestAnswerPaid && _prices.ContainsKey(productId);
            var purchase = new Purchase
            {
                ProductId = productId,
                Paid = paid,
                TransactionId = paid ? "T" + (Purchases.Count + 1) : null,
                Date = DateTime.UtcNow
            };
            Purchases.Add(purchase);
            done(purchase);
        }

        public static List<Purchase> Receipts()
        {
            return Purchases.FindAll(p => p.Paid);
        }

        public static void Restore(Action done)
        {
            done();
        }
    }
}
