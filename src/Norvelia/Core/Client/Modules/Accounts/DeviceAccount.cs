/*
 * Account calls that authenticate by the device's unique identifier. Create, Login and Bind accept
 * a null argument and then build the authentication data from SystemInfo.deviceUniqueIdentifier,
 * the Device method, the current platform and the latitude and longitude held by Manager. Each
 * call sends one User_ web op through Manager.SendWebOp and reports an AuthenticationResponseModel
 * tagged Device. Create and Login set Manager.activeSession, and Bind, Unbind and Logout need its
 * Id and SessionToken. Bind and Unbind change its Bindings only after the server succeeds.
 */
using System;
using UnityEngine;
using Norvelia.Core.Shared.Models;
using Norvelia.Core.Shared.Models.Client;
using Manager = Norvelia.Core.Client.Modules.Manager;

namespace Norvelia.Core.Client.Modules.Accounts {
	public class DeviceAccount : IAccounts {
		#region IAccounts implementation
		AuthenticationMethods IAccounts.Type {
			get {
				return AuthenticationMethods.Device;
			}
		}
		
		public void Create (CreateUserModel info, Action<Norvelia.Accounts.AuthenticationResponseModel> responseHandler)
		{
			// A null info creates an anonymous user tied to this device. The device data goes
			// inside CreateUserModel.AuthenticationInfo, not at the top level of the model.
			if(info == null){
				//Create anonymous user
				info = new CreateUserModel{
					AuthenticationInfo = new AuthenticationModel{
						Id = SystemInfo.deviceUniqueIdentifier,
						Method = (int)AuthenticationMethods.Device,
						Platform = (int)Manager.GetPlatform(),
						Latitude  = Manager.User_Location_Latitude,
						Longitude = Manager.User_Location_Longitude
					}
				};
			}
			
			OpModel request = new OpModel {
				Action = "User_Create",
				ApplicationId = Manager.Settings.ApplicationId,
				OrganizationId = Manager.Settings.OrganizationId,
				Data = Manager.Serialize(info)
			};
			
			Manager.SendWebOp(request, (success, response) => {
				Norvelia.Accounts.AuthenticationResponseModel result = new Norvelia.Accounts.AuthenticationResponseModel {
					Method = AuthenticationMethods.Device
				};
				
				if (!success) {
					Debug.LogErrorFormat("Failed to create account. Error [{0}]", response);
					// The tests run in order, so a response containing both "500" and "417" maps
					// to FAILED_SERVER_ERROR. A "417" alone gives FAILED_USER_EXISTS, and anything
					// else gives FAILED_BAD_DATA.
					if (response.Contains("500")) {
						result.Status = Norvelia.Manager.ResponseTypes.FAILED_SERVER_ERROR;
                    } else if (response.Contains ("417")) {
						result.Status = Norvelia.Manager.ResponseTypes.FAILED_USER_EXISTS;
					} else {
						result.Status = Norvelia.Manager.ResponseTypes.FAILED_BAD_DATA;
					}
				} else {
					
					// A successful send still fails as bad data when the body does not deserialize
					// into a session.
					SessionModel session = Manager.Deserialize<SessionModel>(response);
					if (session == null) {
						Debug.LogErrorFormat("Unable to create account. Session was null");
						result.Status = Norvelia.Manager.ResponseTypes.FAILED_BAD_DATA;
					} else {
						// Storing the session here is what lets Bind, Unbind and Logout run
						// afterwards.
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
		
		public void Login (AuthenticationModel info, Action<Norvelia.Accounts.AuthenticationResponseModel> responseHandler)
		{
			// A null info logs in with the same device data that Create would register, so the
			// identifier matches the anonymous account.
			if(info == null){
				info = new AuthenticationModel{
						Id = SystemInfo.deviceUniqueIdentifier,
						Method = (int)AuthenticationMethods.Device,
						Platform = (int)Manager.GetPlatform(),
						Latitude  = Manager.User_Location_Latitude,
						Longitude = Manager.User_Location_Longitude
					};
			}
			OpModel request = new OpModel {
				Action = "User_Login",
				ApplicationId = Manager.Settings.ApplicationId,
				OrganizationId = Manager.Settings.OrganizationId,
				Data = Manager.Serialize(info)
			};
			
			Manager.SendWebOp(request, (success, response) => {
				Norvelia.Accounts.AuthenticationResponseModel result = new Norvelia.Accounts.AuthenticationResponseModel {
					Method = AuthenticationMethods.Device
				};
				
				if (!success) {
					// info cannot be null at this point, because a null argument was replaced
					// above before the request was built.
					Debug.LogErrorFormat("LoginResponse [Device]: Failed to login with device [{0}]. Error [{1}]", info.Id, response);
					// A "500" gives FAILED_SERVER_ERROR and every other failure gives
					// FAILED_BAD_DATA; Login has no user-exists case.
					if (response.Contains("500")) {
						result.Status = Norvelia.Manager.ResponseTypes.FAILED_SERVER_ERROR;
                    } else {
						result.Status = Norvelia.Manager.ResponseTypes.FAILED_BAD_DATA;
					}
				} else {
					
					SessionModel session = Manager.Deserialize<SessionModel>(response);
					if (session == null) {
						Debug.LogErrorFormat("LoginResponse [Device]: Unable to login with device [{0}]. Session was null", info.Id);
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
			// A null info binds this device to the signed-in account.
			if(info == null){
				info = new AuthenticationModel{
					Id = SystemInfo.deviceUniqueIdentifier,
					Method = (int)AuthenticationMethods.Device,
					Platform = (int)Manager.GetPlatform(),
					Latitude  = Manager.User_Location_Latitude,
					Longitude = Manager.User_Location_Longitude
				};
			}
			
			// Read before building the request; its Id and SessionToken authenticate the bind.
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
					Method = AuthenticationMethods.Device
				};
				
				if (!success) {
					Debug.LogErrorFormat("Failed to bind account. Error [{0}]", response);
					// A "417" gives FAILED_BINDING_EXISTS and any other failure
					// FAILED_SERVER_ERROR. The early return keeps the Device id out of the binding
					// list.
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
				// Recorded locally only after the server accepted the bind.
				Manager.activeSession.Bindings.Add((int)AuthenticationMethods.Device);
				if (responseHandler != null) {
					responseHandler(result);
				}
			});
		}
		
		/// <summary>
		/// The info argument is ignored; the request always names the Device method and current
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
					Method = (int)AuthenticationMethods.Device,
					Platform = (int)Manager.GetPlatform()
				})
			};
			
			Manager.SendWebOp(request, (success, response) => {
				Norvelia.Accounts.AuthenticationResponseModel result = new Norvelia.Accounts.AuthenticationResponseModel {
					Method = AuthenticationMethods.Device
				};
				
				if (!success) {
					Debug.LogErrorFormat("Failed to unbind account. Error [{0}]", response);
					if (responseHandler != null) {
						responseHandler(new Norvelia.Accounts.AuthenticationResponseModel {
							Method = AuthenticationMethods.Device,
							Status = Norvelia.Manager.ResponseTypes.FAILED_BAD_DATA
						});
					}
					return;
				}
				// Removes the Device binding locally only after the server confirms.
				Manager.activeSession.Bindings.Remove((int)AuthenticationMethods.Device);
				if (responseHandler != null) {
					responseHandler(new Norvelia.Accounts.AuthenticationResponseModel {
						Method = AuthenticationMethods.Device,
						Status = Norvelia.Manager.ResponseTypes.SUCCESS
					});
				}
			});
		}
		
		/// <summary>
		/// Uses the active session's Id and token to identify what to end.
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
			
			// Changed only on a failed send. Success both keeps this value and clears the active
			// session.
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
