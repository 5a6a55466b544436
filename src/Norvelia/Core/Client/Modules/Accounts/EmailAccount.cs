/*
 * Account calls for an e-mail address and password. Each method wraps its arguments in an OpModel
 * with a User_ action and the configured application and organization ids, sends it through
 * Manager.SendWebOp and reports the outcome to the callback. Failed responses are mapped to
 * statuses by searching the response text for "500", "417" or "401". Create and Login set
 * Manager.activeSession on success, and Bind, Unbind and Logout depend on it for the user id and
 * token.
 */
using System;
using UnityEngine;
using Norvelia.Core.Shared.Models;
using Norvelia.Core.Shared.Models.Client;
using Manager = Norvelia.Core.Client.Modules.Manager;

namespace Norvelia.Core.Client.Modules.Accounts {
	/// <summary>
	/// Account operations for e-mail and password. Results are tagged Email.
	/// </summary>
	public class EmailAccount : IAccounts {
		#region IAccounts implementation
		AuthenticationMethods IAccounts.Type {
			get {
				return AuthenticationMethods.Email;
			}
		}

		/// <summary>
		/// info is sent as given, with no default for null.
		/// </summary>
		public void Create (CreateUserModel info, Action<Norvelia.Accounts.AuthenticationResponseModel> responseHandler)
		{
			OpModel request = new OpModel {
				Action = "User_Create",
				ApplicationId = Manager.Settings.ApplicationId,
				OrganizationId = Manager.Settings.OrganizationId,
				Data = Manager.Serialize(info)
			};
			
			Manager.SendWebOp(request, (success, response) => {
				Norvelia.Accounts.AuthenticationResponseModel result = new Norvelia.Accounts.AuthenticationResponseModel {
					Method = AuthenticationMethods.Email
				};
				
				if (!success) {
					Debug.LogErrorFormat("Failed to create account. Error [{0}]", response);
					// The tests run in order: "500" gives server error, "417" invalid e-mail,
					// "401" invalid password, anything else bad data. For example, "401
					// Unauthorized" gives FAILED_INVALID_PASSWORD. A text holding both "500" and
					// "401" gives server error.
					if (response.Contains("500")) {
						result.Status = Norvelia.Manager.ResponseTypes.FAILED_SERVER_ERROR;
                    } else if (response.Contains ("417")) {
						result.Status = Norvelia.Manager.ResponseTypes.FAILED_INVALID_EMAIL;
					} else if(response.Contains("401")) {
						result.Status = Norvelia.Manager.ResponseTypes.FAILED_INVALID_PASSWORD;
					} else {
						result.Status = Norvelia.Manager.ResponseTypes.FAILED_BAD_DATA;
					}
				} else {
					
					// A successful send still fails as bad data when no session can be
					// deserialized.
					SessionModel session = Manager.Deserialize<SessionModel>(response);
					if (session == null) {
						Debug.LogErrorFormat("Unable to create account. Session was null");
						result.Status = Norvelia.Manager.ResponseTypes.FAILED_BAD_DATA;
					} else {
						Manager.activeSession = session;
						result.Session = session;
						result.Status = Norvelia.Manager.ResponseTypes.SUCCESS;
					}
				}
				if (responseHandler != null) {
					responseHandler(result);
				}
			});
		}
		
		/// <summary>
		/// Uses the same failure mapping as Create, and info.Id supplies the address in the log
		/// lines.
		/// </summary>
		public void Login (AuthenticationModel info, Action<Norvelia.Accounts.AuthenticationResponseModel> responseHandler)
		{
			OpModel request = new OpModel {
				Action = "User_Login",
				ApplicationId = Manager.Settings.ApplicationId,
				OrganizationId = Manager.Settings.OrganizationId,
				Data = Manager.Serialize(info)
			};
			
			Manager.SendWebOp(request, (success, response) => {
				Norvelia.Accounts.AuthenticationResponseModel result = new Norvelia.Accounts.AuthenticationResponseModel {
					Method = AuthenticationMethods.Email
				};
				
				if (!success) {
					Debug.LogErrorFormat("Failed to login with email [{0}]. Error [{1}]", info.Id, response);
					if (response.Contains("500")) {
						result.Status = Norvelia.Manager.ResponseTypes.FAILED_SERVER_ERROR;
                    } else if (response.Contains ("417")) {
						result.Status = Norvelia.Manager.ResponseTypes.FAILED_INVALID_EMAIL;
					} else if (response.Contains("401")) {
						result.Status = Norvelia.Manager.ResponseTypes.FAILED_INVALID_PASSWORD;
					} else {
						result.Status = Norvelia.Manager.ResponseTypes.FAILED_BAD_DATA;
					}
				} else {
					
					// Logs only the response length, keeping the session body out of the log.
					Debug.LogFormat("Raw Session received [{0} chars]", response == null ? 0 : response.Length);
					SessionModel session = Manager.Deserialize<SessionModel>(response);
					if (session == null) {
						Debug.LogErrorFormat("Unable to login with email [{0}]. Session was null", info.Id);
						result.Status = Norvelia.Manager.ResponseTypes.FAILED_BAD_DATA;
					} else {
						Manager.activeSession = session;
						result.Session = session;
						result.Status = Norvelia.Manager.ResponseTypes.SUCCESS;
					}
				}
				if (responseHandler != null) {
					responseHandler(result);
				}
			});
		}
		
		public void Bind (AuthenticationModel info, Action<Norvelia.Accounts.AuthenticationResponseModel> responseHandler)
		{
			// The active session's Id and SessionToken authenticate the bind, and info supplies
			// the e-mail credentials to attach.
			SessionModel session = Manager.activeSession;
			OpModel request = new OpModel {
				Action = "User_Bind",
				ApplicationId = Manager.Settings.ApplicationId,
				OrganizationId = Manager.Settings.OrganizationId,
				Data = Manager.Serialize(info),
				UserId = session.Id,
				Token = session.SessionToken
			};
			
			Manager.SendWebOp(request, (success, response) => {
				Norvelia.Accounts.AuthenticationResponseModel result = new Norvelia.Accounts.AuthenticationResponseModel {
					Method = AuthenticationMethods.Email
				};
				
				if (!success) {
					Debug.LogErrorFormat("Failed to bind account. Error [{0}]", response);
					// A "417" gives FAILED_BINDING_EXISTS and any other failure
					// FAILED_SERVER_ERROR. The handler runs and the method returns before the
					// binding list is touched.
					if (response.Contains("417")) {
						result.Status = Norvelia.Manager.ResponseTypes.FAILED_BINDING_EXISTS;
					} else {
						result.Status = Norvelia.Manager.ResponseTypes.FAILED_SERVER_ERROR;
					}
					if (responseHandler != null) {
						responseHandler(result);
					}
					return;
				}
				result.Status = Norvelia.Manager.ResponseTypes.SUCCESS;
				// Adds the Email binding locally after server success.
				Manager.activeSession.Bindings.Add((int)AuthenticationMethods.Email);
				if (responseHandler != null) {
					responseHandler(result);
				}
			});
		}
		
		/// <summary>
		/// The info argument is ignored; the request always names the Email method and current
		/// platform.
		/// </summary>
		public void Unbind (AuthenticationModel info, Action<Norvelia.Accounts.AuthenticationResponseModel> responseHandler)
		{
			SessionModel session = Manager.activeSession;
			OpModel request = new OpModel {
				Action = "User_Unbind",
				ApplicationId = Manager.Settings.ApplicationId,
				OrganizationId = Manager.Settings.OrganizationId,
				UserId = session.Id,
				Token = session.SessionToken,
				Data = Manager.Serialize(new AuthenticationModel { 
					Method = (int)AuthenticationMethods.Email,
					Platform = (int)Manager.GetPlatform()
				})
			};
			
			Manager.SendWebOp(request, (success, response) => {
				Norvelia.Accounts.AuthenticationResponseModel result = new Norvelia.Accounts.AuthenticationResponseModel {
					Method = AuthenticationMethods.Email
				};
				
				if (!success) {
					Debug.LogErrorFormat("Failed to unbind account. Error [{0}]", response);
					if (responseHandler != null) {
						responseHandler(new Norvelia.Accounts.AuthenticationResponseModel {
							Method = AuthenticationMethods.Email,
							Status = Norvelia.Manager.ResponseTypes.FAILED_BAD_DATA
						});
					}
					return;
				}
				// Runs only after server success, so a failed unbind leaves the local Email entry
				// in place.
				Manager.activeSession.Bindings.Remove((int)AuthenticationMethods.Email);
				if (responseHandler != null) {
					responseHandler(new Norvelia.Accounts.AuthenticationResponseModel {
						Method = AuthenticationMethods.Email,
						Status = Norvelia.Manager.ResponseTypes.SUCCESS
					});
				}
			});
		}
		
		public void Logout (Action<Norvelia.Manager.ResponseTypes> responseHandler)
		{
			// Carries no Data payload; the session id and token identify the session to end.
			OpModel request = new OpModel {
				Action = "User_Logout",
				ApplicationId = Manager.Settings.ApplicationId,
				OrganizationId = Manager.Settings.OrganizationId,
				UserId = Manager.activeSession.Id,
				Token = Manager.activeSession.SessionToken
			};
			
			// Changed only on a failed send. On success it stays SUCCESS and the active session is
			// cleared.
			Norvelia.Manager.ResponseTypes status = Norvelia.Manager.ResponseTypes.SUCCESS;
			
			Manager.SendWebOp(request, (success, response) => {
				if (!success) {
					Debug.LogErrorFormat("Failed to logout. Error [{0}]", response);
					status = Norvelia.Manager.ResponseTypes.FAILED_BAD_DATA;
				} else {
					Manager.activeSession = null;
				}
				if (responseHandler != null) {
					responseHandler(status);
				}
			});
		}
		#endregion
		
		#region IModule implementation
		/// <summary>
		/// The module hooks do nothing, because the class keeps no state of its own.
		/// </summary>
		public void OnLoad ()
		{ }
		
		public void OnUnload ()
		{ }
		#endregion
	}
}
