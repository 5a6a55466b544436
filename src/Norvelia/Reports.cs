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
     * Handles submitting user reports.
     */    
    public static class Reports
    {
        /*
         * Submits a report on the server for review by Norvelia staff
         * @param type: The type of report being submitted (see ReportType)
         * @param content: The user content for the report
         * @param contactEmail !Optional: The email address you wish to be contacted at
         * @param responseHandler: The asynchronous handler function
         */
        public static void Submit(ReportType type, string content, string contactEmail = "", Action<bool>responseHandler = null)
        {
            // Reports need an online, logged-in session; socket connection is optional.
            var validation = Manager.Validate(Manager.ValidationOptions.Required, Manager.ValidationOptions.Required, Manager.ValidationOptions.Optional);
            if (validation != Manager.ResponseTypes.SUCCESS) {
                Debug.LogErrorFormat("Unable to submit report. Result [{0}]", validation.ToString());
                
                if (responseHandler != null) responseHandler(false);
                return;
            }

            var activeSession = Manager.GetSession();
            if (activeSession == null) {
                Debug.LogErrorFormat("Unable to submit report. Session is invalid.");
                
                if (responseHandler != null) responseHandler(false);
                return;
            }
            
            // The platform is read when the report is sent, so reports carry the running build's
            // platform.
            var op = new OpModel {
                Action = "Report_Submit",
                UserId = activeSession.Id,
                Token = activeSession.SessionToken,
                ApplicationId = Norvelia.Core.Client.Modules.Manager.Settings.ApplicationId,
                OrganizationId = Norvelia.Core.Client.Modules.Manager.Settings.OrganizationId,
                Data = Norvelia.Core.Client.Modules.Manager.Serialize(new ReportModel {
                    Type = (int) type,
                    UserContent = content,
                    UserEmail = contactEmail,
                    UserPlatform = (int) Core.Client.Modules.Manager.GetPlatform()
                })
            };
            // The response body is ignored; only the transport success flag reaches the handler.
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
