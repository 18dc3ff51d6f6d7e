/*
 * Exposes purchase checks, purchases and restores to scripts, keeping purchased product ids in an
 * array that is cached to the file localData in BillingConfigurator.CacheFolder. The constructor
 * loads that cache first and creates the platform billing only when the static IsPremium flag is
 * off. With the flag on, the calls return at once without touching the platform, and
 * IsProductPurchased is always true. Purchase and restore start platform tasks and return a
 * ScriptCommandState whose IsExecuting goes false once the task's continuation has updated the
 * array and saved it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Branonia.Framework.Engine.Serialization;
using Branonia.Framework.Script;
using Branonia.Framework.Utilities;
using Framework.Utilities.Billing;
using Framework.Utilities.Billing.Android;

namespace Branonia.Framework.Objects.Models.ScriptFunctions
{
    public class Billing : ScriptExecutor
    {
        /// <summary>
        /// Static, so every Billing instance shares one platform object, and each non-premium
        /// construction replaces it.
        /// </summary>
        public static IBilling PlatformBilling;
        public static bool IsPremium = false;
        private bool _initialized;
        private readonly ScriptCommandState _restoreState = new ScriptCommandState();
        private readonly ScriptCommandState _purchaseState = new ScriptCommandState();

        /// <summary>
        /// Starts empty so lookups work when no cache file exists yet.
        /// </summary>
        private string[] _products = new string[0];

        public Billing(ScriptFacade scriptFacade) : base(scriptFacade)
        {
            Load();
            if (!IsPremium)
            {
                PlatformBilling = BillingFactory.CreateBilling();
            }
        }

        [Browsable(true)]
        public bool IsProductPurchased(string id)
        {
            if (IsPremium)
            {
                return true;
            }

            return _products.FirstOrDefault(p => p == id) != null;
        }

        [Browsable(true)]
        public ScriptCommandState PurchaseProduct(string id)
        {
            if (IsPremium)
            {
                return new ScriptCommandState() { IsExecuting = true};
            }

            // The same state object is returned for every purchase, so overlapping purchases share
            // one IsExecuting flag, which the first one to finish clears.
            _purchaseState.IsExecuting = true;

            var result = PlatformBilling.PurchaseAsync(id);
            result.ContinueWith(task =>
                                    {
                                        // Only Purchased and Restored add the id, appended to a
                                        // new array, so a repeat purchase stores it twice; any
                                        // other status still saves and ends the command.
                                        if (task.Result == PurchasingStatus.Purchased || task.Result == PurchasingStatus.Restored)
                                        {
                                            _products = new List<string>(_products) {id}.ToArray();
                                        }
                                        Save();
                                        _purchaseState.IsExecuting = false;
                                    });

            return _purchaseState;
        }

        /// <summary>
        /// Write failures are logged and not thrown.
        /// </summary>
        public void Save()
        {
            try
            {
                using (var filestream = File.Create(Path.Combine(BillingConfigurator.CacheFolder, "localData")))
                {
                    BranoniaSerializer.Instance.Serialize(_products, filestream);
                }
            }
            catch (Exception e)
            {
                Log.Instance.Exception(e);
            }
        }

        public void Load()
        {
            if (!File.Exists(Path.Combine(BillingConfigurator.CacheFolder, "localData")))
            {
                return;
            }

            using (var filestream = File.OpenRead(Path.Combine(BillingConfigurator.CacheFolder, "localData")))
            {
                // The as cast gives null when the stored object is not a string array.
                _products = BranoniaSerializer.Instance.Deserialize(filestream, false) as String[];
            }
        }

        [Browsable(true)]
        public ScriptCommandState RestorePurchases(ArrayList ids)
        {
            if (IsPremium)
            {
                return new ScriptCommandState() { IsExecuting = true };
            }

            _restoreState.IsExecuting = true;
            PlatformBilling.RestorePurchases().ContinueWith(b =>
            {
                // Runs after the restore completes: the script's ids are turned into strings, and
                // the cached list is replaced by exactly the products the platform reports as
                // purchased.
                var products = PlatformBilling.GetProductsInfoAsync(ids.ToArray().Select(id => id.ToString()).ToArray());
                products.ContinueWith(task =>
                {
                    _products = task.Result.Where(p => p.IsPurchased).Select(p => p.Id).ToArray();
                    Save();
                    _restoreState.IsExecuting = false;
                });
            });

            return _restoreState;
        }
    }
}
