/*
 * Routes account requests (create, log in, bind, unbind and log out) from game code to the account
 * modules that the Manager holds under its Accounts category. Each public call first runs
 * Manager.Validate. On any result other than SUCCESS, the caller gets back only that status.
 * Otherwise the call walks the module list and forwards the request to every module whose Type
 * matches the requested method. Overloads that take an email, password or custom identifier build
 * the AuthenticationModel themselves, while the method-only overloads pass null and leave the
 * module to supply its own credentials. Utils reads the module list back from Manager and creates
 * the fixed set of account module instances.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Norvelia.Core.Client;
using Norvelia.Core.Client.Modules;
using Norvelia.Core.Client.Modules.Accounts;
using Norvelia.Core.Client.Utilities;
using Norvelia.Core.Shared.Models;
using Norvelia.Core.Shared.Models.Client;

namespace Norvelia
{
    public static class Accounts
    {
        #region Nested Classes
        /// <summary>
        /// Result handed to the handlers in this class. When validation fails, only Status is
        /// filled: Method keeps its default enum value and Session stays null.
        /// </summary>
        public class AuthenticationResponseModel
        {
            public Manager.ResponseTypes Status { get; set; }
            public AuthenticationMethods Method { get; set; }
            public SessionModel Session { get; set; }
        }
        #endregion

        /// <summary>
        /// Forwards a create request with a null model, so the matching module must obtain
        /// credentials itself. If no registered module has this Type, the handler is never called.
        /// If several match, each receives the same handler, which may then run more than once.
        /// </summary>
        public static void Create(AuthenticationMethods type, Action<AuthenticationResponseModel> responseHandler)
        {
            Debug.LogFormat("Creating [{0}] Account", type.ToString());

            // The same three-option check recurs in every method with different options per
            // action: Create and Login pass Required, Unwanted, Optional; Bind and Unbind pass
            // Required, Required, Optional; Logout passes Required, Optional, Optional.
            Manager.ResponseTypes validation = Manager.Validate(Manager.ValidationOptions.Required, Manager.ValidationOptions.Unwanted, Manager.ValidationOptions.Optional);
            if (validation != Manager.ResponseTypes.SUCCESS)
            {
                // The null check lets callers omit the handler. The early return keeps a request
                // that failed validation from reaching any module.
                if (responseHandler != null) { responseHandler(new AuthenticationResponseModel() { Status = validation }); }
                return;
            }

            // GetModules returns an empty list when the Manager has no account modules. In that
            // case the loop does nothing and the handler is never called.
            foreach (IAccounts module in Accounts.Utils.GetModules())
            {
                if (module.Type != type) { continue; }

                module.Create(null, responseHandler);
            }
        }
        /// <summary>
        /// Only modules typed Email receive this request. The email and password are sent inside a
        /// CreateUserModel, not passed to the module separately.
        /// </summary>
        public static void Create(string email, string password, Action<AuthenticationResponseModel> responseHandler)
        {
            Manager.ResponseTypes validation = Manager.Validate(Manager.ValidationOptions.Required, Manager.ValidationOptions.Unwanted, Manager.ValidationOptions.Optional);
            if (validation != Manager.ResponseTypes.SUCCESS)
            {
                if (responseHandler != null) { responseHandler(new AuthenticationResponseModel() { Status = validation }); }
                return;
            }

            foreach (IAccounts module in Accounts.Utils.GetModules())
            {
                if (module.Type != AuthenticationMethods.Email) { continue; }

                // The email becomes Id and the password becomes Token. Method and Platform are
                // stored as ints, and latitude and longitude are read from Manager at the moment
                // of the call.
                module.Create(new CreateUserModel()
                {
                    AuthenticationInfo = new AuthenticationModel()
                    {
                        Id = email,
                        Token = password,
                        Method = (int)AuthenticationMethods.Email,
                        Platform = (int)Manager.GetPlatform(),

                        Latitude = Manager.User_Location_Latitude,
                        Longitude = Manager.User_Location_Longitude
                    }
                }, responseHandler);
            }
        }
        /// <summary>
        /// A custom identifier is sent under the Custom method, so only a module typed Custom
        /// receives it.
        /// </summary>
        public static void Create(string customIdentifier, Action<AuthenticationResponseModel> responseHandler)
        {
            Debug.LogFormat("Creating Custom Account");

            Manager.ResponseTypes validation = Manager.Validate(Manager.ValidationOptions.Required, Manager.ValidationOptions.Unwanted, Manager.ValidationOptions.Optional);
            if (validation != Manager.ResponseTypes.SUCCESS)
            {
                if (responseHandler != null) { responseHandler(new AuthenticationResponseModel() { Status = validation }); }
                return;
            }

            foreach (IAccounts module in Accounts.Utils.GetModules())
            {
                if (module.Type != AuthenticationMethods.Custom) { continue; }

                // Unlike the email form, Token is left unset, so only the identifier, method,
                // platform and location reach the module.
                module.Create(new CreateUserModel()
                {
                    AuthenticationInfo = new AuthenticationModel()
                    {
                        Id = customIdentifier,
                        Method = (int)AuthenticationMethods.Custom,
                        Platform = (int)Manager.GetPlatform(),

                        Latitude = Manager.User_Location_Latitude,
                        Longitude = Manager.User_Location_Longitude
                    }
                }, responseHandler);
            }
        }

        /// <summary>
        /// Same dispatch as Create(type), but it calls module.Login with a null model, so the
        /// module supplies its own credentials.
        /// </summary>
        public static void Login(AuthenticationMethods type, Action<AuthenticationResponseModel> responseHandler)
        {
            Manager.ResponseTypes validation = Manager.Validate(Manager.ValidationOptions.Required, Manager.ValidationOptions.Unwanted, Manager.ValidationOptions.Optional);
            if (validation != Manager.ResponseTypes.SUCCESS)
            {
                if (responseHandler != null) { responseHandler(new AuthenticationResponseModel() { Status = validation }); }
                return;
            }

            foreach (IAccounts module in Accounts.Utils.GetModules())
            {
                if (module.Type != type) { continue; }

                module.Login(null, responseHandler);
            }
        }
        public static void Login(string email, string password, Action<AuthenticationResponseModel> responseHandler)
        {
            Manager.ResponseTypes validation = Manager.Validate(Manager.ValidationOptions.Required, Manager.ValidationOptions.Unwanted, Manager.ValidationOptions.Optional);
            if (validation != Manager.ResponseTypes.SUCCESS)
            {
                if (responseHandler != null) { responseHandler(new AuthenticationResponseModel() { Status = validation }); }
                return;
            }

            foreach (IAccounts module in Accounts.Utils.GetModules())
            {
                if (module.Type != AuthenticationMethods.Email) { continue; }

                // Login passes the AuthenticationModel directly instead of wrapping it in a
                // CreateUserModel as Create does. Its fields match the email Create.
                module.Login(new AuthenticationModel()
                {
                    Id = email,
                    Token = password,
                    Method = (int)AuthenticationMethods.Email,
                    Platform = (int)Manager.GetPlatform(),

                    Latitude = Manager.User_Location_Latitude,
                    Longitude = Manager.User_Location_Longitude
                }, responseHandler);
            }
        }
        /// <summary>
        /// Custom login carries no Token. Only modules typed Custom receive it.
        /// </summary>
        public static void Login(string customIdentifier, Action<AuthenticationResponseModel> responseHandler)
        {
            Manager.ResponseTypes validation = Manager.Validate(Manager.ValidationOptions.Required, Manager.ValidationOptions.Unwanted, Manager.ValidationOptions.Optional);
            if (validation != Manager.ResponseTypes.SUCCESS)
            {
                if (responseHandler != null) { responseHandler(new AuthenticationResponseModel() { Status = validation }); }
                return;
            }

            foreach (IAccounts module in Accounts.Utils.GetModules())
            {
                if (module.Type != AuthenticationMethods.Custom) { continue; }

                module.Login(new AuthenticationModel()
                {
                    Id = customIdentifier,
                    Method = (int)AuthenticationMethods.Custom,
                    Platform = (int)Manager.GetPlatform(),

                    Latitude = Manager.User_Location_Latitude,
                    Longitude = Manager.User_Location_Longitude
                }, responseHandler);
            }
        }

        /// <summary>
        /// Same dispatch as Login(type), but it calls module.Bind and validates with Required where
        /// Create and Login use Unwanted.
        /// </summary>
        public static void Bind(AuthenticationMethods type, Action<AuthenticationResponseModel> responseHandler)
        {
            Manager.ResponseTypes validation = Manager.Validate(Manager.ValidationOptions.Required, Manager.ValidationOptions.Required, Manager.ValidationOptions.Optional);
            if (validation != Manager.ResponseTypes.SUCCESS)
            {
                if (responseHandler != null) { responseHandler(new AuthenticationResponseModel() { Status = validation }); }
                return;
            }

            foreach (IAccounts module in Accounts.Utils.GetModules())
            {
                if (module.Type != type) { continue; }

                module.Bind(null, responseHandler);
            }
        }
        public static void Bind(string email, string password, Action<AuthenticationResponseModel> responseHandler)
        {
            Manager.ResponseTypes validation = Manager.Validate(Manager.ValidationOptions.Required, Manager.ValidationOptions.Required, Manager.ValidationOptions.Optional);
            if (validation != Manager.ResponseTypes.SUCCESS)
            {
                if (responseHandler != null) { responseHandler(new AuthenticationResponseModel() { Status = validation }); }
                return;
            }

            foreach (IAccounts module in Accounts.Utils.GetModules())
            {
                if (module.Type != AuthenticationMethods.Email) { continue; }

                // Bind models omit Latitude and Longitude, unlike the Create and Login models, so
                // those fields keep their defaults.
                module.Bind(new AuthenticationModel()
                {
                    Id = email,
                    Token = password,
                    Method = (int)AuthenticationMethods.Email,
                    Platform = (int)Manager.GetPlatform()
                }, responseHandler);
            }
        }
        public static void Bind(string customIdentifier, Action<AuthenticationResponseModel> responseHandler)
        {
            Manager.ResponseTypes validation = Manager.Validate(Manager.ValidationOptions.Required, Manager.ValidationOptions.Required, Manager.ValidationOptions.Optional);
            if (validation != Manager.ResponseTypes.SUCCESS)
            {
                if (responseHandler != null) { responseHandler(new AuthenticationResponseModel() { Status = validation }); }
                return;
            }

            foreach (IAccounts module in Accounts.Utils.GetModules())
            {
                if (module.Type != AuthenticationMethods.Custom) { continue; }

                // As with email binding, no location is attached, and like the other Custom models
                // no Token is set.
                module.Bind(new AuthenticationModel()
                {
                    Id = customIdentifier,
                    Method = (int)AuthenticationMethods.Custom,
                    Platform = (int)Manager.GetPlatform()
                }, responseHandler);
            }
        }

        /// <summary>
        /// Validates like Bind, then checks the session's bindings before dispatching to modules of
        /// the given type with a null model.
        /// </summary>
        public static void Unbind(AuthenticationMethods type, Action<AuthenticationResponseModel> responseHandler)
        {
            Manager.ResponseTypes validation = Manager.Validate(Manager.ValidationOptions.Required, Manager.ValidationOptions.Required, Manager.ValidationOptions.Optional);
            if (validation != Manager.ResponseTypes.SUCCESS)
            {
                if (responseHandler != null) { responseHandler(new AuthenticationResponseModel() { Status = validation }); }
                return;
            }

            // The session's bindings are held as ints, which is why Device is cast before the
            // Contains test.
            List<int> bindings = Manager.GetSession().Bindings;
            // Refuses when at most one binding remains and none of them is Device. Examples:
            // [Email] has count 1 and no Device, so the handler gets
            // FAILED_CANNOT_REMOVE_LAST_BINDING. [Device] has count 1 but contains Device, so the
            // request goes on. An empty list is refused. Any two bindings pass, whichever types
            // they are.
            if (bindings.Count <= 1 && !bindings.Contains((int)AuthenticationMethods.Device))
            {
                if (responseHandler != null) { responseHandler(new AuthenticationResponseModel() { Status = Manager.ResponseTypes.FAILED_CANNOT_REMOVE_LAST_BINDING }); }
                // The handler receives the failure status before the error is logged, and the
                // early return keeps any module from seeing the request.
                Debug.LogErrorFormat("Cannot remove the last non-Device binding from an account.");
                return;
            }

            foreach (IAccounts module in Accounts.Utils.GetModules())
            {
                if (module.Type != type) { continue; }

                module.Unbind(null, responseHandler);
            }
        }

        /// <summary>
        /// Reports a bare ResponseTypes rather than an AuthenticationResponseModel, and validates
        /// with Required, Optional, Optional.
        /// </summary>
        public static void Logout(Action<Manager.ResponseTypes> responseHandler)
        {
            Manager.ResponseTypes validation = Manager.Validate(Manager.ValidationOptions.Required, Manager.ValidationOptions.Optional, Manager.ValidationOptions.Optional);
            if (validation != Manager.ResponseTypes.SUCCESS)
            {
                if (responseHandler != null) { responseHandler(validation); }
                return;
            }

            // Even after validation succeeds, a null session is reported as
            // FAILED_NO_SESSION_EXISTS and nothing is dispatched.
            SessionModel session = Manager.GetSession();
            if (session == null)
            {
                if (responseHandler != null) { responseHandler(Manager.ResponseTypes.FAILED_NO_SESSION_EXISTS); }
                return;
            }

            foreach (IAccounts module in Accounts.Utils.GetModules())
            {
                // The session stores its method as an int, so each module's Type is cast before
                // comparing. Only modules of the method the session was authenticated with receive
                // the logout.
                if ((int)module.Type != session.AuthenticationMethod) { continue; }

                module.Logout(responseHandler);
            }
        }

        // Utility Class
        #region Utils
        public static class Utils
        {
            /// <summary>
            /// Fetches the Accounts category from Manager and returns a new list. If the Manager
            /// returns null, the result is an empty list rather than null.
            /// </summary>
            public static List<IAccounts> GetModules()
            {
                List<IAccounts> modules = new List<IAccounts>();

                List<IModule> clientModules = Manager.GetModules(Core.Client.Modules.Modules.Accounts);
                if (clientModules == null) { return modules; }

                foreach (IModule clientModule in clientModules)
                {
                    // The explicit cast throws InvalidCastException if any module in the Accounts
                    // category does not implement IAccounts.
                    modules.Add((IAccounts)clientModule);
                }

                return modules;
            }

            /// <summary>
            /// Creates one new instance of each of the four account modules, in the order Device,
            /// Custom, Email, Facebook, on every call.
            /// </summary>
            public static List<IModule> LoadModules()
            {
                List<IModule> modules = new List<IModule>();

                modules.Add(new DeviceAccount());
                modules.Add(new CustomAccount());
                modules.Add(new EmailAccount());
                modules.Add(new FacebookAccount());

                return modules;
            }
        }
        #endregion
    }
}
