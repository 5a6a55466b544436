/*
 * Custom-id account calls against the backend. Each method builds an OpModel naming a User_ action
 * with the configured application and organization ids, sends it through Manager.SendWebOp and
 * turns the (success, response) callback into a status. Create and Login store the deserialized
 * session in the shared Manager.activeSession. Bind, Unbind and Logout read that session's Id and
 * SessionToken, so Create or Login must have succeeded first. Bind and Unbind keep the session's
 * Bindings list in step with the server, and Logout clears the session.
 */
using System;
using UnityEngine;
using Norvelia.Core.Shared.Models.Client;
using Norvelia.Core.Shared.Models;

namespace Norvelia.Core.Client.Modules.Accounts {
	/// <summary>
	/// Account operations for custom-id authentication. Each call sends one backend op and reports
	/// through the callback; results are tagged Custom.
	/// </summary>
	public class CustomAccount : IAccounts {
		#region IAccounts implementation
		AuthenticationMethods IAccounts.Type {
			get {
				return AuthenticationMethods.Custom;
			}
		}

		/// <summary>
		/// Failures are classified by a substring test on the response text: any "500" gives
		/// FAILED_SERVER_ERROR, anything else FAILED_BAD_DATA. On success the response must
		/// deserialize to a SessionModel, which becomes the active session; a null result counts as
		/// bad data.
		/// </summary>
		public void Create (CreateUserModel info, Action<Norvelia.Accounts.AuthenticationResponseModel> responseHandler)
		{
			OpModel request = new OpModel {
				Action = "User_Create",
				ApplicationId = Manager.Settings.ApplicationId,
				OrganizationId = Manager.Settings.OrganizationId,
				Data = Manager.Serialize(info)
			};
			
			// Every branch below ends in exactly one call to responseHandler, which may be null.
			Manager.SendWebOp(request, (success, response) => {
				Norvelia.Accounts.AuthenticationResponseModel result = new Norvelia.Accounts.AuthenticationResponseModel {
					Method = AuthenticationMethods.Custom
				};
				
				if (!success) {
					Debug.LogErrorFormat("Failed to create account. Error [{0}]", response);
					if (response.Contains("500")) {
						result.Status = Norvelia.Manager.ResponseTypes.FAILED_SERVER_ERROR;
                    } else {
						result.Status = Norvelia.Manager.ResponseTypes.FAILED_BAD_DATA;
					}
				} else {
					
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
		/// Same status mapping as Create, with the custom id added to the log lines.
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
					Method = AuthenticationMethods.Custom
				};
				
				if (!success) {
					Debug.LogErrorFormat("LoginResponse [Custom]: Failed to login with custom identifier [{0}]. Error [{1}]", info.Id, response);
					if (response.Contains("500")) {
						result.Status = Norvelia.Manager.ResponseTypes.FAILED_SERVER_ERROR;
                    } else {
						result.Status = Norvelia.Manager.ResponseTypes.FAILED_BAD_DATA;
					}
				} else {
					// Only the length of the raw response is logged, not its contents.
					Debug.LogFormat("LoginResponse [Custom]: Raw Session received [{0} chars]", response == null ? 0 : response.Length);
					
					SessionModel session = Manager.Deserialize<SessionModel>(response);
					if (session == null) {
						Debug.LogErrorFormat("LoginResponse [Custom]: Unable to login with custom identifier [{0}]. Session was null", info.Id);
						result.Status = Norvelia.Manager.ResponseTypes.FAILED_BAD_DATA;
					} else {
						Debug.LogFormat("LoginResponse [Custom]: Session.User [{0}]", session != null);
						if(session != null) {
							// Logs whether a token exists, not the token itself.
							Debug.LogFormat("LoginResponse [Custom]: Session.User.SessionToken [{0}]", String.IsNullOrEmpty(session.SessionToken) ? "none" : "set");
							Debug.LogFormat("LoginResponse [Custom]: Session.User.Id [{0}]", session.Id);
						}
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
		/// The request is authenticated with the active session's Id and SessionToken, and info
		/// carries the identity to attach.
		/// </summary>
		public void Bind (AuthenticationModel info, Action<Norvelia.Accounts.AuthenticationResponseModel> responseHandler)
		{
			SessionModel session = Manager.activeSession;
			OpModel request = new OpModel {
				Action = "User_Bind",
				ApplicationId = Manager.Settings.ApplicationId,
				OrganizationId = Manager.Settings.OrganizationId,
				UserId = session.Id,
				Token = session.SessionToken,
				Data = Manager.Serialize(info)
			};
			
			Manager.SendWebOp(request, (success, response) => {
				Norvelia.Accounts.AuthenticationResponseModel result = new Norvelia.Accounts.AuthenticationResponseModel {
					Method = AuthenticationMethods.Custom
				};
				
				if (!success) {
					Debug.LogErrorFormat("Failed to bind account. Error [{0}]", response);
					// A "417" anywhere in the response gives FAILED_BINDING_EXISTS. Every other
					// failure gives FAILED_SERVER_ERROR, whereas Create defaults to bad data. The
					// handler runs and the method returns before the binding list changes.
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
				// The Custom method id enters the local binding list only after the server
				// accepted the bind.
				Manager.activeSession.Bindings.Add((int)AuthenticationMethods.Custom);
				if (responseHandler != null) {
					responseHandler(result);
				}
			});
		}
		
		/// <summary>
		/// The info argument is ignored; the request always names the Custom method and current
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
					Method = (int)AuthenticationMethods.Custom,
					Platform = (int)Manager.GetPlatform()
				})
			};
			
			Manager.SendWebOp(request, (success, response) => {
				Norvelia.Accounts.AuthenticationResponseModel result = new Norvelia.Accounts.AuthenticationResponseModel {
					Method = AuthenticationMethods.Custom
				};
				
				if (!success) {
					Debug.LogErrorFormat("Failed to unbind account. Error [{0}]", response);
					if (responseHandler != null) {
						responseHandler(new Norvelia.Accounts.AuthenticationResponseModel {
							Method = AuthenticationMethods.Custom,
							Status = Norvelia.Manager.ResponseTypes.FAILED_BAD_DATA
						});
					}
					return;
				}
				// The server confirmed, so the Custom id leaves the local binding list.
				Manager.activeSession.Bindings.Remove((int)AuthenticationMethods.Custom);
				if (responseHandler != null) {
					responseHandler(new Norvelia.Accounts.AuthenticationResponseModel {
						Method = AuthenticationMethods.Custom,
						Status = Norvelia.Manager.ResponseTypes.SUCCESS
					});
				}
			});
		}
		
		/// <summary>
		/// Sends only the session's Id and token, with no Data payload.
		/// </summary>
		public void Logout (Action<Norvelia.Manager.ResponseTypes> responseHandler)
		{
			OpModel request = new OpModel {
				Action = "User_Logout",
				ApplicationId = Manager.Settings.ApplicationId,
				OrganizationId = Manager.Settings.OrganizationId,
				UserId = Manager.activeSession.Id,
				Token = Manager.activeSession.SessionToken
			};
			
			// Stays SUCCESS unless the send fails. The session is cleared only on success, so
			// after a failed logout the old session remains active.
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
