using System;
using UnityEngine;
using Modules = Norvelia.Core.Client.Modules;
using Shared = Norvelia.Core.Shared;
using Client = Norvelia.Core.Shared.Models.Client;

using System.Collections.Generic;

namespace Norvelia
{
    /*
     * Interface between Norvelia SDK and your game code.
     * Allows you to initialize the SDK, access other modules, and send/receive ops.
     */
    public static class Manager
    {
        /// <summary>
        /// Numeric values are fixed explicitly; keep them stable if they are compared or sent as
        /// integers.
        /// </summary>
        public enum ResponseTypes
        {
            SUCCESS = 0,
            FAILED_SERVER_ERROR = 1,
            FAILED_BAD_DATA = 2,
            FAILED_INVALID_EMAIL = 3,
            FAILED_INVALID_PASSWORD = 4,
            FAILED_INVALID_USERNAME = 5,
            FAILED_INVALID_USERID = 6,
            FAILED_INVALID_TOKEN = 7,
            FAILED_EXPIRED_TOKEN = 8,
            FAILED_SESSION_EXISTS = 9,
            FAILED_NO_SESSION_EXISTS = 10,
            FAILED_USER_CANCELLED = 11,
            FAILED_CANNOT_REMOVE_LAST_BINDING = 12,
            FAILED_FACEBOOK_LOGIN = 13,
            FAILED_BINDING_EXISTS = 14,
            FAILED_USER_EXISTS = 15,
            FAILED_REQUIRES_ONLINE = 16,
            FAILED_REQUIRES_OFFLINE = 17,
            FAILED_REQUIRES_INITIALIZATION = 18,
            FAILED_NO_SOCKET_ACTIVE = 19,
            FAILED_SOCKET_ACTIVE = 20
        }
        
        public enum ValidationOptions
        {
            Required = 0,
            Optional = 1,
            Unwanted = 2
        }
        
        public enum ServerHosts
        {
            Local = 0,
            Test = 1,
            QA = 2,
            Live = 3
        }

        /*
         * Call this method first to initialize the SDK.
         */
        public static void Init(Action readyHandler = null, Action requiresUpdateHandler = null)
        {
            // A second Init during initialization is dropped without calling either handler.
            if (Modules.Manager.initializing) {
                Debug.Log("Init failed. Attempting to initialize Norvelia SDK while already initializing.");
                return;
            }
            
            // Already initialized: call the ready handler immediately instead of starting again.
            if (Manager.Initialized) {
                if (readyHandler != null)
                    readyHandler();

                return;
            }

            Modules.Manager.Init(readyHandler, requiresUpdateHandler);
        }
        
        /*
         * Establish a direct connection with Norvelia servers.
         * This is not neccessary for basic functionality (such as Login), but allows you to listen for Operations.
         */
        public static void Connect()
        {
            // Before Init creates the instance, Connect and Disconnect do nothing.
            if (Modules.Manager.instance == null) {
                return;
            }
            
            Modules.Manager.instance.Connect();
        }
        
        /*
         * Disconnects from the server if connected.
         */
        public static void Disconnect()
        {
            if (Modules.Manager.instance == null) {
                return;
            }
            
            Modules.Manager.instance.Disconnect();
        }
        
        
        /*
         * Clean up allocated memory, Disconnect, and leave a game or application in a reset state.
         */
        public static void Shutdown(Action completionHandler = null)
        {
            // The completion handler still runs when nothing was created, so callers can always
            // wait on it.
            if (Modules.Manager.instance == null) {
                if (completionHandler != null)
                    completionHandler();

                return;
            }
            
            Modules.Manager.instance.Shutdown(completionHandler);
        }
        
        
        
        
        
        /*
         * Validates whether an operation can be completed based on the current status and results.
         * Can result in a FAILED_REQUIRES_INITIALIZATION error if you attempt to use Norvelia practically before initializing.
         * 
         * For example, you cannot call most methods until you initialize the SDK. You must also be Authenticated before you can complete registered-action requests such as Logout.
         * -----
         * This method is meant for internal SDK use, but may be helpful if you are encountering errors when sending Ops to the server.
         *
         * @param onlineStatus: Set if the operation requires an authenticated connection with the server.
         * |- Required: Player must be online, otherwise the operation will fail.
         * |- Unwanted: The operation will fail if the player is currently Online.
         * |- Optional (Default): The operation will complete regardless of online status.
         *
         * @param authenticationStatus: Set if the operation requires the player to be logged in.
         * |- Required: Player must have an active session, otherwise the operation will fail.
         * |- Unwanted: The operation will fail if a session is active, and requires a Logout before trying again.
         * |- Optional (Default): The operation will complete regardless of authentication status.
         *
         * @param connectionStatus: Set if the operation requires a direct socket connection.
         * |- Required: Player must be connected (successful call to Norvelia.Manager.Connect), otherwise the operation will fail.
         * |- Unwanted: The operation will fail if a socket connection is active, and requires a Disconnect before trying again.
         * |- Optional (Default): The operation will complete regardless of connection status.
         */
        public static Manager.ResponseTypes Validate(ValidationOptions onlineStatus = ValidationOptions.Optional, ValidationOptions authenticationStatus = ValidationOptions.Optional, ValidationOptions connectionStatus = ValidationOptions.Optional)
        {
            // Initialization is checked first, so the other options are never evaluated before
            // Init.
            if (!Manager.Initialized) {
                Debug.LogError("You must first call Norvelia.Manager.Init() before making any other calls");
                return Manager.ResponseTypes.FAILED_REQUIRES_INITIALIZATION;
            }
            
            // Checks run online, then authentication, then connection, and only the first failure
            // is returned.
            switch (onlineStatus) 
            {
                case ValidationOptions.Required: if (!Manager.Online) { Debug.LogError("All online requests will fail while offline."); return Manager.ResponseTypes.FAILED_REQUIRES_ONLINE; }
                    break;
                    
                case ValidationOptions.Unwanted: if (Manager.Online) { Debug.LogError("All offline-only requests will fail while online."); return Manager.ResponseTypes.FAILED_REQUIRES_OFFLINE; }
                    break;
            }
                
                
            switch (authenticationStatus) 
            {
                case ValidationOptions.Required: if (!Manager.Authenticated) { Debug.LogError("This action requires account authentication. Please login first."); return Manager.ResponseTypes.FAILED_NO_SESSION_EXISTS; }
                    break;
                    
                case ValidationOptions.Unwanted: if (Manager.Authenticated) { Debug.LogError("This action requires no session to be active. Please logout first."); return Manager.ResponseTypes.FAILED_SESSION_EXISTS; }
                    break;
            }    
                
                
            switch (connectionStatus)
            {
                case ValidationOptions.Required: if (!Manager.Connected) { Debug.LogError("This action requires a direct connection to the socket server. Please connect first."); return Manager.ResponseTypes.FAILED_NO_SOCKET_ACTIVE; }
                    break;

                case ValidationOptions.Unwanted: if (Manager.Connected) { Debug.LogError("This action requires that no socket connection be active. Please disconnect first."); return Manager.ResponseTypes.FAILED_SOCKET_ACTIVE; }
                    break;
            }        

            
            return Manager.ResponseTypes.SUCCESS;
        }
        
        
        /*
         * Returns whether Norvelia SDK was successfully initialized.
         * It does not mean that you are online, simply that Norvelia was able to properly initialize its resources.
         * If you disable your network connection, this value will still be true!
         *
         * @return (bool): If Norvelia.Manager.Init() had successful completion/result.
         */
        public static bool Initialized { get { return Modules.Manager.initialized; } }
        
        /*
         * Returns whether the user is Online and able to communicate to the Norvelia servers.
         */
        public static bool Online { get { return Modules.Manager.online; } }
        
        /*
         * Returns whether or not the session is currently Authenticated
         */
        public static bool Authenticated { 
            get 
            { 
                // Needs both initialization and online; a session kept while offline counts as not
                // authenticated.
                if (!Manager.Initialized) { return false; }
                if (!Manager.Online) { return false; }
                return (Modules.Manager.activeSession != null);
            }
        }
        
        /*
         * Returns whether or not the client has a direct connection to the server via Socket.
         */
        public static bool Connected  {
            get {
                if (Modules.Manager.instance == null) { return false; }
                if (Modules.Manager.instance.client == null) { return false; }

                // Both the socket client and the module flag must agree before this reports
                // connected.
                return (Modules.Manager.instance.client.isConnected && Modules.Manager.connected); 
            }
        }
        
        /*
         * Gets the active Session.
         */
        public static Client.SessionModel GetSession()
        {
            // Returns null when offline even if a session object exists, matching Authenticated.
            if (!Manager.Initialized) {
                Debug.LogFormat("GetSession failed because Manager is not yet initialized.");
                return null;
            }
            
            if (!Manager.Online) {
                Debug.LogFormat("GetSession failed because Manager is not online.");
                return null;
            }
            
            return Modules.Manager.activeSession;
        }
        
        public static Core.Shared.Models.Platforms GetPlatform() { return Modules.Manager.GetPlatform(); }
        public static float User_Location_Latitude { get { return Modules.Manager.User_Location_Latitude; } }
        public static float User_Location_Longitude { get { return Modules.Manager.User_Location_Longitude; } }

        public static event Action OnClientConnected;
        public static event Action OnClientDisconnected;
        public static event Action OnClientUpdated;
        public static event Action OnStatusUpdated;

        /*
         * Returns the modules of the specified type.
         * You can cast them into the appropriate type to access their functionality
         * 
         * @param type: The type of module to fetch
         * @return (List<IModule>): Returns a list of modules 
         */
        public static List<Modules.IModule> GetModules(Modules.Modules type) 
        {
            var ret = Modules.Manager.GetModules (type);
            // A null result is logged and passed on, so callers must check for null.
            if (ret == null) {
                Debug.LogErrorFormat ("Failed to load Norvelia.[{0}] Module", type);
                return null;
            }
            return ret;
        }

        /// <summary>
        /// Lets SDK code raise the public events, which C# only allows inside the declaring class.
        /// </summary>
        public static class Internal
        {
            public static void ClientConnected()
            {
                if (OnClientConnected != null) OnClientConnected();
            }

            public static void ClientDisconnected()
            {
                if (OnClientDisconnected != null) OnClientDisconnected();
            }

            public static void ClientUpdated()
            {
                if (OnClientUpdated != null) OnClientUpdated();
            }

            public static void StatusUpdated()
            {
                if (OnStatusUpdated != null) OnStatusUpdated();
            }
        }
    }
}
