/*
 * Each operation returns nothing and answers through its callback, so an implementation may
 * complete the work later. Create takes a CreateUserModel, while Login, Bind and Unbind take an
 * AuthenticationModel; all four answer with an authentication response. Logout answers with a
 * manager response type.
 */
using System;
using Norvelia.Core.Shared.Models;
using Norvelia.Core.Shared.Models.Client;

namespace Norvelia.Core.Client.Modules.Accounts
{
    /// <summary>
    /// An account module: serves one sign-in method (Type) for Norvelia.Accounts.
    /// </summary>
    public interface IAccounts : IModule
    {
        AuthenticationMethods Type { get; }

        void Create(CreateUserModel info, Action<global::Norvelia.Accounts.AuthenticationResponseModel> responseHandler);

        void Login(AuthenticationModel info, Action<global::Norvelia.Accounts.AuthenticationResponseModel> responseHandler);

        void Bind(AuthenticationModel info, Action<global::Norvelia.Accounts.AuthenticationResponseModel> responseHandler);

        void Unbind(AuthenticationModel info, Action<global::Norvelia.Accounts.AuthenticationResponseModel> responseHandler);

        void Logout(Action<global::Norvelia.Manager.ResponseTypes> responseHandler);
    }
}
