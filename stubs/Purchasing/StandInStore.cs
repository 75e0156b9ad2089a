// Stand-in for the app store behind the in-app purchase library (UnityEngine.Purchasing): nothing is sold unless a test pays.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// The store the stand-in library talks to. Prices are empty; a purchase answers on the next
    /// frame and fails as not paid, unless a test marked it paid first; a restore finds nothing.
    /// </summary>
    public class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        private static readonly HashSet<string> paidIds = new HashSet<string>();
        private static readonly List<Action> pending = new List<Action>();

        private readonly IStoreListener listener;

        public ProductCollection products { get; }

        static StandInStore()
        {
            EngineHost.FrameTick += _ => RunPending();
            EngineHost.Cleared += () =>
            {
                paidIds.Clear();
                pending.Clear();
            };
        }

        internal StandInStore(IStoreListener listener, List<ProductDefinition> definitions)
        {
            this.listener = listener;
            products = new ProductCollection(definitions.ConvertAll(d => new Product(d, new ProductMetadata(string.Empty), true)).ToArray());
        }

        /// <summary>Test hook: the next purchase of this product is paid (once).</summary>
        public static void MarkNextPurchasePaid(string productId)
        {
            paidIds.Add(productId);
        }

        public void InitiatePurchase(Product product)
        {
            pending.Add(() =>
            {
                if (paidIds.Remove(product.definition.id))
                {
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
                else
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                }
            });
        }

        public T GetExtension<T>()
        {
            return this is T ext ? ext : default(T);
        }

        public void RestoreTransactions(Action<bool> callback)
        {
            pending.Add(() => callback(true));
        }

        private static void RunPending()
        {
            var now = pending.ToArray();
            pending.Clear();
            foreach (var action in now)
            {
                action();
            }
        }
    }
}
