/*
 * The contract a data module implements for reading, writing and deleting named containers and for
 * reading their version numbers. Every call answers through a callback instead of a return value.
 * Overloads that take a userId and an applicationId name both explicitly, while the others take
 * neither. The generic loads and saves constrain T to reference types.
 */
using System;
using System.Collections.Generic;
using Norvelia.Core.Shared.Models.Client;

namespace Norvelia.Core.Client.Modules.Data
{
    /// <summary>
    /// A data module: stores named containers in one medium (Type) for Norvelia.Data.
    /// </summary>
    public interface IData : IModule
    {
        global::Norvelia.Data.DataTypes Type { get; }

        void GetVersion(string container, Action<string, int> responseHandler);

        void GetVersion(string userId, string applicationId, string container, Action<string, int> responseHandler);

        /// <summary>
        /// The batch form of GetVersion takes several containers in one call and answers once with
        /// a list of ContainerModel, not once per container.
        /// </summary>
        void GetVersions(List<string> containers, Action<List<ContainerModel>> responseHandler);

        void GetVersions(string userId, string applicationId, List<string> containers, Action<List<ContainerModel>> responseHandler);

        void GetMetadataVersion(string container, Action<string, int> responseHandler);

        void GetMetadataVersions(List<string> containers, Action<List<ContainerModel>> responseHandler);

        void LoadContainer<T>(string userId, string applicationId, string container, Action<string, T> responseHandler) where T : class;

        void LoadContainer<T>(string container, Action<string, T> responseHandler) where T : class;

        void LoadMetaContainer<T>(string container, Action<string, T> responseHandler) where T : class;

        void SaveContainer<T>(string container, T data, Action<string, bool> responseHandler) where T : class;

        void SaveMetaContainer<T>(string container, T data, Action<string, bool> responseHandler) where T : class;

        void DeleteContainer(string container, Action<string, bool> responseHandler);
    }
}
