using System;

using Norvelia.Core.Client.Modules;
using Norvelia.Core.Client.Utilities;
using Norvelia.Core.Client.Utilities.Web;
using Norvelia.Core.Shared.Models;
using Norvelia.Core.Shared.Models.Client;
using UnityEngine;

namespace Norvelia 
{
    /*
     * Handles the validation of unity purchases with the users Store.
     */
    public static class Transactions 
    {
        /*
         *  Validate a transaction to be sent to the client store for completion
         * @param transactionId: The identifier of the transaction
         * @param productId: The identifier of the product
         * @param purchasePrice: The cost of the product
         * @param responseHandler: The asynchronous handler function
         */
        public static void Validate(string transactionId, string productId, decimal purchasePrice, Action<bool>responseHandler
            )
        {
            var validation = Manager.Validate(Manager.ValidationOptions.Required, Manager.ValidationOptions.Required, Manager.ValidationOptions.Optional);
            if (validation != Manager.ResponseTypes.SUCCESS) {
                Debug.LogErrorFormat("Unable to validate transaction. Result [{0}]", validation.ToString());
                
                if (responseHandler != null) responseHandler(false);
                return;
            }

            var activeSession = Manager.GetSession();
            if (activeSession == null) {
                Debug.LogErrorFormat("Unable to validate transaction. Session is invalid.");
                
                if (responseHandler != null) responseHandler(false);
                return;
            }

            var storeId = "Unknown";
#if UNITY_IOS
            storeId = "Apple";
#elif UNITY_ANDROID
            storeId = "Google";
#elif UNITY_EDITOR
            storeId = "Test Purchase";
#endif
            
            var op = new OpModel {
                Action = "Transaction_Validate",
                UserId = activeSession.Id,
                Token = activeSession.SessionToken,
                ApplicationId = Norvelia.Core.Client.Modules.Manager.Settings.ApplicationId,
                OrganizationId = Norvelia.Core.Client.Modules.Manager.Settings.OrganizationId,
                Data = Norvelia.Core.Client.Modules.Manager.Serialize(new TransactionModel {
                    ProductId =  productId,
                    PurchasePrice = purchasePrice,
                    StoreId =  storeId,
                    TransactionId = transactionId
                })
            };
            Norvelia.Core.Client.Modules.Manager.SendWebOp(op, delegate(bool success, string response) {
                if (responseHandler != null)
                {
                    if (!success) {
                        responseHandler(false);
                        return;
                    }
                    responseHandler(true);
                }
            });
        }
    }
}
