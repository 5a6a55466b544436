/*
 * Implements Facebook-based account operations for the client: creating a user, logging in,
 * binding Facebook to the signed-in user, unbinding it and logging out. Create, Login and Bind
 * share a staged pattern. Each first initializes the Facebook SDK and, if needed, runs the
 * Facebook login, calling itself again from the SDK callback so the same method resumes with the
 * next precondition met. Once an access token exists, the method builds an AuthenticationModel
 * from it, wraps it in an OpModel, sends it through Manager.SendWebOp and maps the reply to a
 * ResponseTypes status for the caller's handler. Successful create and login store the returned
 * session in Manager.activeSession, which Bind, Unbind and Logout later read for the user id and
 * session token.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Norvelia;
using static Norvelia.Accounts;
using Norvelia.Core.Shared.Models;
using Norvelia.Core.Shared.Models.Client;
using Norvelia.Core.Client.Modules.Accounts;
using Facebook.Unity;

namespace Norvelia.Core.Client.Modules.Accounts
{
    /// <summary>
    /// Identifies itself as the Facebook provider through the explicit IAccounts.Type, and also
    /// takes part in the module lifecycle through IModule.
    /// </summary>
    public class FacebookAccount : IAccounts, IModule
    {
        AuthenticationMethods IAccounts.Type { get { return AuthenticationMethods.Facebook; } }

        /// <summary>
        /// Signs up a new user from the current Facebook session. The info argument is never read,
        /// because it is replaced with data from the access token before anything is sent.
        /// </summary>
        public void Create(CreateUserModel info, Action<AuthenticationResponseModel> responseHandler)
        {
            if (!FB.IsInitialized) {
                Debug.LogFormat("Initializing Facebook...");
                
                // FB.Init completes through a callback, so the method returns at once and Create
                // is entered again from that callback; the code below the SDK checks therefore
                // only runs with an initialized SDK.
                FB.Init(new InitDelegate(() => {
                    Debug.LogFormat("Facebook Initialized!");
                    Create(info, responseHandler);
                }));

                return;
            }

            if (!FB.IsLoggedIn) {
                Debug.LogFormat("Logging in to Facebook...");
                
                // Requests the email read permission, whereas Login and Bind request none. On
                // success the callback calls Create again, which now passes both checks and goes
                // on to the server request.
                FB.LogInWithReadPermissions(new List<string>() { "email" }, result => {
                    Debug.LogFormat("FB Login Result [{0}]", result.RawResult);
                    
                    // A cancelled login reports FAILED_USER_CANCELLED and a non-empty SDK error
                    // reports FAILED_SERVER_ERROR. Neither early response sets Method, so it keeps
                    // its default value.
                    if (result.Cancelled) {
                        Debug.LogFormat("Facebook Login Failed [User Cancelled]");

                        if (responseHandler != null) responseHandler(new AuthenticationResponseModel() {
                            Status = Norvelia.Manager.ResponseTypes.FAILED_USER_CANCELLED
                        });

                        return;
                    } else if (result.Error != null && result.Error.Length > 0) {
                        Debug.LogFormat("Facebook Login Failed (Error) [{0}]", result.Error);

                        if (responseHandler != null) responseHandler(new AuthenticationResponseModel() {
                            Status = Norvelia.Manager.ResponseTypes.FAILED_SERVER_ERROR
                        });
                        
                        return;
                    }

                    Create(info, responseHandler);
                });

                return;
            }

            Debug.LogFormat("Creating new account with Facebook Id [{0}] Expiration [{1}]"
                , AccessToken.CurrentAccessToken.UserId
                , AccessToken.CurrentAccessToken.ExpirationTime.ToString()
            );
            
            // Builds a new model whose Id and Token come from AccessToken.CurrentAccessToken,
            // tagged with the Facebook method, the current platform and the last known user
            // latitude and longitude.
            info = new CreateUserModel() {
                AuthenticationInfo = new AuthenticationModel() {
                    Id = AccessToken.CurrentAccessToken.UserId,
                    Token = AccessToken.CurrentAccessToken.TokenString,
                    Method = (int)AuthenticationMethods.Facebook,
                    Platform = (int)Manager.GetPlatform(),
                    Latitude = Manager.User_Location_Latitude,
                    Longitude = Manager.User_Location_Longitude
                }
            };

            // Unlike Bind, Unbind and Logout, the User_Create op carries no UserId or Token; the
            // serialized CreateUserModel travels in Data.
            OpModel op = new OpModel() {
                Action = "User_Create",
                ApplicationId = Manager.Settings.ApplicationId,
                OrganizationId = Manager.Settings.OrganizationId,
                Data = Manager.Serialize(info)
            };

            // Created before the send so the callback can fill in Status, and Session on success,
            // on this same object before passing it to the handler.
            AuthenticationResponseModel response = new AuthenticationResponseModel();
            response.Method = AuthenticationMethods.Facebook;
            
            Manager.SendWebOp(op, (success, data) => {
                if (!success) {
                    Debug.LogErrorFormat("Failed to create account. Error [{0}]", data);
                    // The error text is searched for status codes as substrings, in order. "500"
                    // is checked before "417", so text containing both maps to
                    // FAILED_SERVER_ERROR, and text containing neither maps to FAILED_BAD_DATA.
                    if (data.Contains("500")) response.Status = Norvelia.Manager.ResponseTypes.FAILED_SERVER_ERROR;
                    else if (data.Contains("417")) response.Status = Norvelia.Manager.ResponseTypes.FAILED_USER_EXISTS;
                    else response.Status = Norvelia.Manager.ResponseTypes.FAILED_BAD_DATA;
                } else {
                    // A successful reply whose deserialization yields null is still reported as
                    // FAILED_BAD_DATA.
                    var session = Manager.Deserialize<SessionModel>(data);
                    
                    if (session == null) {
                        Debug.LogErrorFormat("Unable to create account. Session was null");
                        response.Status = Norvelia.Manager.ResponseTypes.FAILED_BAD_DATA;
                    } else {
                        // Storing the session in Manager.activeSession lets Bind, Unbind and
                        // Logout authenticate their requests with its Id and SessionToken.
                        Manager.activeSession = session;
                        response.Session = session;
                        response.Status = Norvelia.Manager.ResponseTypes.SUCCESS;
                    }
                }
                
                if (responseHandler != null) responseHandler(response);
            });
        }

        /// <summary>
        /// Follows the same staged flow as Create, but with no extra read permissions and the
        /// User_Login action. The incoming info is likewise replaced by a model built from token
        /// data.
        /// </summary>
        public void Login(AuthenticationModel info, Action<AuthenticationResponseModel> responseHandler)
        {
            if (!FB.IsInitialized)
            {
                Debug.LogFormat("Initializing Facebook...");
                
                FB.Init(new InitDelegate(() =>
                {
                    Debug.LogFormat("Facebook Initialized!");
                    Login(info, responseHandler);
                }));
                
                return;
            }

            if (!FB.IsLoggedIn)
            {
                Debug.LogFormat("Logging in to Facebook...");
                
                FB.LogInWithReadPermissions(new List<string> { }, result =>
                {
                    Debug.LogFormat("FB Login Result [{0}]", result.RawResult);

                    if (result.Cancelled)
                    {
                        Debug.LogFormat("Facebook Login Failed [User Cancelled]");
                        
                        if (responseHandler != null) responseHandler(new AuthenticationResponseModel()
                        {
                            Status = Norvelia.Manager.ResponseTypes.FAILED_USER_CANCELLED
                        });
                        
                        return;
                    }
                    else if (result.Error != null && result.Error.Length > 0)
                    {
                        Debug.LogFormat("Facebook Login Failed (Error) [{0}]", result.Error);
                        
                        if (responseHandler != null) responseHandler(new AuthenticationResponseModel()
                        {
                            Status = Norvelia.Manager.ResponseTypes.FAILED_SERVER_ERROR
                        });
                        
                        return;
                    }
                    
                    Login(info, responseHandler);
                });
                
                return;
            }

            Debug.LogFormat("Logging in with Facebook Id [{0}] Expiration [{1}]"
                , AccessToken.CurrentAccessToken.UserId
                , AccessToken.CurrentAccessToken.ExpirationTime.ToString()
            );
            
            info = new AuthenticationModel() {
                Id = AccessToken.CurrentAccessToken.UserId,
                Token = AccessToken.CurrentAccessToken.TokenString,
                Method = (int)AuthenticationMethods.Facebook,
                Platform = (int)Manager.GetPlatform(),
                Latitude = Manager.User_Location_Latitude,
                Longitude = Manager.User_Location_Longitude
            };
            
            OpModel op = new OpModel() {
                Action = "User_Login",
                ApplicationId = Manager.Settings.ApplicationId,
                OrganizationId = Manager.Settings.OrganizationId,
                Data = Manager.Serialize(info)
            };

            AuthenticationResponseModel response = new AuthenticationResponseModel();
            response.Method = AuthenticationMethods.Facebook;
            
            Manager.SendWebOp(op, (success, data) => {
                if (!success) {
                    // The lambda captures the reassigned info parameter, so the logged Id is the
                    // Facebook user id taken from the access token.
                    Debug.LogErrorFormat("Failed to login with Facebook Id [{0}]. Error [{1}]", info.Id, data);
                    // Unlike Create, a 417 is not singled out here: any failure text without "500"
                    // becomes FAILED_BAD_DATA.
                    if (data.Contains("500")) response.Status = Norvelia.Manager.ResponseTypes.FAILED_SERVER_ERROR;
                    else response.Status = Norvelia.Manager.ResponseTypes.FAILED_BAD_DATA;
                } else {
                    var session = Manager.Deserialize<SessionModel>(data);
                    
                    if (session == null) {
                        Debug.LogErrorFormat("Unable to login with Facebook Id [{0}]. Session was null", info.Id);
                        response.Status = Norvelia.Manager.ResponseTypes.FAILED_BAD_DATA;
                    } else {
                        Manager.activeSession = session;
                        response.Session = session;
                        response.Status = Norvelia.Manager.ResponseTypes.SUCCESS;
                    }
                }
                
                if (responseHandler != null) responseHandler(response);
            });
        }

        /// <summary>
        /// Attaches the current Facebook identity to the user in Manager.activeSession. A prior
        /// Create or Login must have set that session, because a null session throws when its Id is
        /// read for the log line below.
        /// </summary>
        public void Bind(AuthenticationModel info, Action<AuthenticationResponseModel> responseHandler)
        {
            if (!FB.IsInitialized)
            {
                Debug.LogFormat("Initializing Facebook...");
                
                FB.Init(new InitDelegate(() =>
                {
                    Debug.LogFormat("Facebook Initialized!");
                    Bind(info, responseHandler);
                }));
                
                return;
            }

            if (!FB.IsLoggedIn)
            {
                Debug.LogFormat("Logging in to Facebook...");

                FB.LogInWithReadPermissions(new List<string>() { }, result =>
                {
                    Debug.LogFormat("FB Login Result [{0}]", result.RawResult);

                    if (result.Cancelled)
                    {
                        Debug.LogFormat("Facebook Login Failed [User Cancelled]");

                        if (responseHandler != null) responseHandler(new AuthenticationResponseModel()
                        {
                            Status = Norvelia.Manager.ResponseTypes.FAILED_USER_CANCELLED
                        });

                        return;
                    }
                    else if (result.Error != null && result.Error.Length > 0)
                    {
                        Debug.LogFormat("Facebook Login Failed (Error) [{0}]", result.Error);

                        // An SDK login error here reports FAILED_FACEBOOK_LOGIN, instead of the
                        // FAILED_SERVER_ERROR that Create and Login use.
                        if (responseHandler != null) responseHandler(new AuthenticationResponseModel()
                        {
                            Status = Norvelia.Manager.ResponseTypes.FAILED_FACEBOOK_LOGIN
                        });

                        return;
                    }

                    Bind(info, responseHandler);
                });
                
                return;
            }

            var session = Manager.activeSession;

            Debug.LogFormat("Binding Facebook Id [{0}] Expiration [{1}] with User [{2}]"
                , AccessToken.CurrentAccessToken.UserId
                , AccessToken.CurrentAccessToken.ExpirationTime.ToString()
                , session.Id
            );

            // The incoming info is not used; a separate model is built from the access token and
            // sent.
            var info2 = new AuthenticationModel() {
                Method = (int)AuthenticationMethods.Facebook,
                Id = AccessToken.CurrentAccessToken.UserId,
                Token = AccessToken.CurrentAccessToken.TokenString,
                Platform = (int)Manager.GetPlatform(),
                Latitude = Manager.User_Location_Latitude,
                Longitude = Manager.User_Location_Longitude
            };

            // The request is authenticated with the existing session's Id and SessionToken, while
            // Data carries the Facebook credentials to attach.
            OpModel op = new OpModel() {
                Action = "User_Bind",
                UserId = session.Id,
                Token = session.SessionToken,
                ApplicationId = Manager.Settings.ApplicationId,
                OrganizationId = Manager.Settings.OrganizationId,
                Data = Manager.Serialize(info2)
            };
            
            AuthenticationResponseModel response = new AuthenticationResponseModel();
            response.Method = AuthenticationMethods.Facebook;
            
            Manager.SendWebOp(op, (success, data) => {
                if (!success) {
                    Debug.LogErrorFormat("Failed to bind account. Error [{0}]", data);
                    // A reply mentioning "417" becomes FAILED_BINDING_EXISTS, and every other
                    // failure becomes FAILED_SERVER_ERROR.
                    if (data.Contains("417")) response.Status = Norvelia.Manager.ResponseTypes.FAILED_BINDING_EXISTS;
                    else response.Status = Norvelia.Manager.ResponseTypes.FAILED_SERVER_ERROR;

                    if (responseHandler != null) responseHandler(response);
                } else {
                    response.Status = Norvelia.Manager.ResponseTypes.SUCCESS;
                    // Adds the Facebook method id to the local session's Bindings so the
                    // client-side session reflects the new binding.
                    Manager.activeSession.Bindings.Add((int)AuthenticationMethods.Facebook);
                    if (responseHandler != null) responseHandler(response);
                }
            });
        }
        
        /// <summary>
        /// Needs no Facebook SDK state and does not read info. It sends only the method and
        /// platform, authenticated by the active session, which must be non-null.
        /// </summary>
        public void Unbind(AuthenticationModel info, Action<AuthenticationResponseModel> responseHandler)
        {
            var session = Manager.activeSession;
            
            OpModel op = new OpModel() {
                Action = "User_Unbind",
                ApplicationId = Manager.Settings.ApplicationId,
                OrganizationId = Manager.Settings.OrganizationId,
                UserId = session.Id,
                Token = session.SessionToken,
                Data = Manager.Serialize(new AuthenticationModel() {
                    Method = (int)AuthenticationMethods.Facebook,
                    Platform = (int)Manager.GetPlatform()
                })
            };
            
            Manager.SendWebOp(op, (success, data) => {
                if (!success) {
                    Debug.LogErrorFormat("Failed to unbind account. Error [{0}]", data);
                    if (responseHandler != null) responseHandler(new AuthenticationResponseModel() { Method = AuthenticationMethods.Facebook, Status = Norvelia.Manager.ResponseTypes.FAILED_BAD_DATA });
                } else {
                    // On success the Facebook entry is dropped from the local Bindings. Every
                    // failure reports FAILED_BAD_DATA, and both outcomes set Method to Facebook.
                    Manager.activeSession.Bindings.Remove((int)AuthenticationMethods.Facebook);
                    if (responseHandler != null) responseHandler(new AuthenticationResponseModel() { Method = AuthenticationMethods.Facebook, Status = Norvelia.Manager.ResponseTypes.SUCCESS });
                }
            });
        }
        
        /// <summary>
        /// Ends the server session held in Manager.activeSession, which must be non-null when this
        /// is called.
        /// </summary>
        public void Logout(Action<Norvelia.Manager.ResponseTypes> responseHandler)
        {
            OpModel op = new OpModel() {
                Action = "User_Logout",
                ApplicationId = Manager.Settings.ApplicationId,
                OrganizationId = Manager.Settings.OrganizationId,
                UserId = Manager.activeSession.Id,
                Token = Manager.activeSession.SessionToken
            };
            
            // Starts as SUCCESS and is overwritten only in the failure branch inside the callback,
            // so the handler receives SUCCESS unless the op fails.
            Norvelia.Manager.ResponseTypes status = Norvelia.Manager.ResponseTypes.SUCCESS;
            
            Manager.SendWebOp(op, (success, data) => {
                if (!success) {
                    Debug.LogErrorFormat("Failed to logout. Error [{0}]", data);
                    status = Norvelia.Manager.ResponseTypes.FAILED_BAD_DATA;
                } else {
                    // The session is cleared only on success, so after a failed logout the client
                    // still holds its session.
                    Manager.activeSession = null;
                }
                
                if (responseHandler != null) responseHandler(status);
            });
        }

        /// <summary>
        /// Lifecycle hooks required by IModule; this provider does nothing on load or unload.
        /// </summary>
        public void OnLoad() { }
        public void OnUnload() { }
    }
}
