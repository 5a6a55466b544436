#region Using Directives

using System.Collections.Generic;

using Norvelia.Core.Client.Modules;
using Norvelia.Core.Client.Modules.Data;
using Norvelia.Core.Shared.Models.Client;
using Norvelia.Core.Shared.Utilities;

using Object = Norvelia.Core.Client.Object;

#endregion

namespace Norvelia
{
    /// <summary>
    /// System that manages all data within in the game. Each type of data can be stored in multiple locations,
    /// including the Cloud and Locally. These data container types, and this manager class, are abstracted
    /// to allow development to focus on the subject of data and not the medium.
    /// </summary>
    public static class Data
    {
        /// <summary>
        /// Data types support by the data SDK. Some types, such as Cloud can be combined with others, like Local, due to the
        /// abstracted design used to support each type.
        /// </summary>
        [System.Flags]
        public enum DataTypes
        {
            /// <summary>
            /// Each medium is a distinct bit so that a DataTypes value can name several media at
            /// once, e.g. Local | Cloud is 3, and filtering can test one module's bit with Has.
            /// </summary>
            Local = (1 << 0),
            Cloud = (1 << 1),
        }

        #region Public Helper Methods

        /// <summary>
        /// Queries the data that meets the specified data type, container name that resides within the container name and queries meta data.
        /// </summary>
        /// <typeparam name="T">Object that represents the container that contains the meta data.</typeparam>
        /// <param name="type">Medium type to query data within. Common data types are local and cloud. </param>
        /// <param name="container">Container key name that represents the container name in named in which container within contains the data or set of data being queried.</param>
        /// <param name="responseHandler">Response callback to when data is returned.</param>
        public static void Load<T>(DataTypes type, string container, System.Action<string, T> responseHandler) where T : global::Norvelia.Core.Client.Object
        {
            // A failed validation calls the handler with a null result, so callers get one answer
            // either way and need no separate error path.
            Manager.ResponseTypes result = Manager.Validate();

            if (result != Manager.ResponseTypes.SUCCESS)
            {
                if (responseHandler != null)
                    responseHandler(container, null);

                return;
            }

            // Every Data module whose Type bit is set in the requested mask gets the request. With
            // Local | Cloud, the handler is called once per matching module, so it may run twice
            // and in either order.
            List<IData> modules = Utils.GetModules();
            var enumerator = modules.GetEnumerator();

            while (enumerator.MoveNext())
            {
                var internalModule = enumerator.Current;
                // The test is done against the caller's mask, so a mask with no bit matching any
                // module calls nothing, and the handler is never invoked.
                if (!type.Has(internalModule.Type))
                    continue;

                internalModule.LoadContainer<T>(container, responseHandler);
            }
        }

        /// <summary>
        /// Saves the specified data using the specified type, container name and meta data.
        /// </summary>
        /// <typeparam name="T">Object that represents the container that contains the meta data.</typeparam>
        /// <param name="type">Medium type to query data within. Common data types are local and cloud. </param>
        /// <param name="container">Container key name that represents the container name in named in which container within contains the data or set of data being queried.</param>
        /// <param name="data">Meta data for the container that represents a set of data.</param>
        /// <param name="responseHandler">Response callback to when the data has been saved.</param>
		public static void Save<T>(DataTypes type, string container, T data, System.Action<string, bool> responseHandler) where T : class
        {
            // On a failed validation the handler gets false and no module is asked to save.
            Manager.ResponseTypes result = Manager.Validate();

            if (result != Manager.ResponseTypes.SUCCESS)
            {
                if (responseHandler != null)
                    responseHandler(container, false);

                return;
            }

            // Each matching module saves on its own and reports through the same handler, so a
            // combined mask can yield one true and one false for the same container.
            List<IData> modules = Utils.GetModules();
            var enumerator = modules.GetEnumerator();

            while (enumerator.MoveNext())
            {
                var internalModule = enumerator.Current;
                if (!type.Has(internalModule.Type))
                    continue;

                internalModule.SaveContainer<T>(container, data, responseHandler);
            }
        }

        /// <summary>
        /// Deletes the data based on the specified type and container name.
        /// </summary>
        /// <param name="type">Medium type to query data within. Common data types are local and cloud.</param>
        /// <param name="container">Container key name that represents the container name in named in which container within contains the data or set of data being queried.</param>
        /// <param name="responseHandler">Response callback to when the data has been deleted.</param>
		public static void Delete(DataTypes type, string container, System.Action<string, bool> responseHandler)
        {
            // On a failed validation the handler gets false and no module is asked to delete.
            Manager.ResponseTypes result = Manager.Validate();

            if (result != Manager.ResponseTypes.SUCCESS)
            {
                if (responseHandler != null)
                    responseHandler(container, false);

                return;
            }

            // Each matching module deletes on its own, so with Local | Cloud the handler may be
            // called once per medium with differing results.
            List<IData> modules = Utils.GetModules();
            var enumerator = modules.GetEnumerator();

            while (enumerator.MoveNext())
            {
                var internalModule = enumerator.Current;
                if (!type.Has(internalModule.Type))
                    continue;

                internalModule.DeleteContainer(container, responseHandler);
            }
        }

        /// <summary>
        /// Update's the local meta data container with the current data from the cloud. This provides an 
        /// effective mean to keep data up to date and only download when updated data is identified.
        /// </summary>
        /// <typeparam name="T">Type of object that represents the local container.</typeparam>
        /// <param name="container">Container name that is being updated.</param>
        /// <param name="responseHandler">Response callback to when the data container has been updated.</param>
        public static void Update<T>(string container, System.Action<string, T> responseHandler) where T : global::Norvelia.Core.Client.Object
        {
            // Every outcome of this method is reported only through the handler, so without one
            // there is nothing to do and no request is sent.
            if (responseHandler == null)
                return;

            // The cloud version is read first so the local copy can be compared against it. A
            // version below zero stands for "no cloud version", which GetCloudVersion also returns
            // when validation fails.
            Utils.GetCloudVersion(container, (cloudContainerVersionName, cloudContainerVersion) => {

                Utils.LoadLocal<T>(container, (localContainer, localData) => {

                    // There is no local copy. Download from the cloud only if the cloud reported a
                    // version.
                    if (localData == null)
                    {
                        // A negative cloud version with no local copy leaves nothing to load from
                        // either side, so null is the answer.
                        if (cloudContainerVersion < 0)
                        {
                            responseHandler(container, null);
                            return;
                        }

                        // The downloaded copy takes the version reported by the cloud before it is
                        // cached. The next Update can then compare it and skip the download while
                        // it stays current.
                        Load<T>(Data.DataTypes.Cloud, container, (cloudContainer, cloudData) => {

                            if (cloudData != null)
                            {
                                cloudData.Version = cloudContainerVersion;
                                // The handler runs after the local save completes and whatever its
                                // success, so the caller always receives the cloud data even if
                                // caching it failed.
                                Utils.SaveLocal(container, cloudData, (cloudContainerSave, success) => {
                                    responseHandler(container, cloudData);
                                });
                            }
                            else
                                responseHandler(container, null);
                        });
                    }

                    else if (localData.Version >= cloudContainerVersion)
                        responseHandler(container, localData);

                    else
                    {
                        // The local copy is older than the cloud. Try to refresh it, but keep the
                        // local copy as a fallback if the download comes back empty.
                        Load<T>(Data.DataTypes.Cloud, container, (cloudContainer, cloudData) => {

                            if (cloudData != null)
                            {
                                cloudData.Version = cloudContainerVersion;
                                Utils.SaveLocal(container, cloudData, (cloudContainerSave, success) => {
                                    responseHandler(container, cloudData);
                                });
                            }
                            else
                            {
                                // The download failed, so the older local copy is returned rather
                                // than null and a warning is logged.
                                UnityEngine.Debug.LogWarningFormat("Local Data returned for container [{0}] but it may be outdated.", container);
                                responseHandler(container, localData);
                            }
                        });
                    }
                });

            });
        }

        #endregion

        #region Public Helper Static Methods

        /// <summary>
        /// Static class that provides helper methods to load local, custom and meta data versions that represent the local cache 
        /// of data in the game, a playable version and the most up to date copy of the data.
        /// </summary>
		public static class Utils
        {
            #region Public Properties

            /// <summary>
            /// Represents the current application ID of the local application, which is the same deviceId for the 
            /// current silo.
            /// </summary>
            public static string LocalUserId
            {
                // This is a plain static value, shared by every caller, with no check on set.
                get { return _localUserId; }

                set { _localUserId = value; }
            }

            #endregion

            #region Private Fields

            /// <summary>
            /// Starts empty until something assigns it.
            /// </summary>
            private static string _localUserId = string.Empty;

            #endregion


            #region Public Methods

            /// <summary>
            /// Loads the local data from the current within the current target local cache.
            /// </summary>
            /// <typeparam name="T">Type of Model that represents the container contents.</typeparam>
            /// <param name="container">Container key name that represents the container name in named in which container within contains the data or set of data being queried.</param>
            /// <param name="responseHandler">Response callback that handles loaded the local data.</param>
            public static void LoadLocal<T>(string container, System.Action<string, T> responseHandler) where T : class
            {
                // Same pattern as Load, but limited to modules whose Type is exactly Local rather
                // than to a caller-supplied mask.
                Manager.ResponseTypes result = Manager.Validate();

                if (result != Manager.ResponseTypes.SUCCESS)
                {
                    if (responseHandler != null)
                        responseHandler(container, null);

                    return;
                }

                List<IData> modules = GetModules();
                var enumerator = modules.GetEnumerator();

                while (enumerator.MoveNext())
                {
                    var internalModule = enumerator.Current;
                    if (internalModule.Type != DataTypes.Local)
                        continue;

                    internalModule.LoadContainer<T>(container, responseHandler);
                }
            }

            /// <summary>
            /// Saves the data to the local cache.
            /// </summary>
            /// <typeparam name="T">Type of Model that represents the container contents.</typeparam>
            /// <param name="container">Container key name that represents the container name in named in which container within contains the data or set of data being queried.</param>
            /// <param name="data">The data to save in the cache as an respresentible object.</param>
            /// <param name="responseHandler">Response callback that handles when the data has been handled..</param>
            public static void SaveLocal<T>(string container, T data, System.Action<string, bool> responseHandler) where T : class
            {
                // Only modules whose Type is exactly Local receive the save, and a failed
                // validation reports false.
                Manager.ResponseTypes result = Manager.Validate();

                if (result != Manager.ResponseTypes.SUCCESS)
                {
                    if (responseHandler != null)
                        responseHandler(container, false);

                    return;
                }

                List<IData> modules = GetModules();
                var enumerator = modules.GetEnumerator();

                while (enumerator.MoveNext())
                {
                    var internalModule = enumerator.Current;
                    if (internalModule.Type != DataTypes.Local)
                        continue;

                    internalModule.SaveContainer<T>(container, data, responseHandler);
                }
            }

            /// <summary>
            /// Deletes the data within the local cache based on the container name.
            /// </summary>
            /// <param name="container">Container key name that represents the container name in named in which container within contains the data or set of data being queried.</param>
            /// <param name="responseHandler">Response callback that handles when the data has been handled..</param>
            public static void DeleteLocal(string container, System.Action<string, bool> responseHandler)
            {
                // Only modules whose Type is exactly Local receive the delete, and a failed
                // validation reports false.
                Manager.ResponseTypes result = Manager.Validate();

                if (result != Manager.ResponseTypes.SUCCESS)
                {
                    if (responseHandler != null)
                        responseHandler(container, false);

                    return;
                }

                List<IData> modules = GetModules();
                var enumerator = modules.GetEnumerator();

                while (enumerator.MoveNext())
                {
                    var internalModule = enumerator.Current;
                    if (internalModule.Type != DataTypes.Local)
                        continue;

                    internalModule.DeleteContainer(container, responseHandler);
                }
            }

            /// <summary>
            /// Helper method to query custom data for a user, within a specific application. This type of query is commonly used to
            /// query data for specific users, such as leader boards or to build a social layer into the game. Of course, access to the data
            /// is based on the type of access sets in the content permisions and related settings defined for the data.
            /// </summary>
            /// <typeparam name="T">Type of Model that represents the container contents.</typeparam>
            /// <param name="type">Medium type to query data within. Common data types are local and cloud.</param>
            /// <param name="userId">ID of the user to query the custom data in.</param>
            /// <param name="applicationId">ID of the application to query the data within.</param>
            /// <param name="container">Container key name that represents the container name in named in which container within contains the data or set of data being queried.</param>
            /// <param name="responseHandler">Response callback that handles when the custom play data has been handled.</param>
			public static void LoadCustom<T>(DataTypes type, string userId, string applicationId, string container, System.Action<string, T> responseHandler) where T : class
            {
				// Uses the overload of LoadContainer that takes a user and application id, so
				// another user's data can be read, while the mask still selects the media.
				Manager.ResponseTypes result = Manager.Validate();

                if (result != Manager.ResponseTypes.SUCCESS)
                {
					if (responseHandler != null)
						responseHandler(container, null);

                    return;
                }

				List<IData> modules = GetModules();
                var enumerator = modules.GetEnumerator();

				while (enumerator.MoveNext())
    			{
					var internalModule = enumerator.Current;
					if (!type.Has(internalModule.Type))
						continue;

					internalModule.LoadContainer<T>(userId, applicationId, container, responseHandler);
				}
            }

            /// <summary>
            /// Helper method to query data for the container meta data. Most SDKs will cache this data locally after 
            /// games start to allow verification of amount data prior to downloading additional cloud data.
            /// </summary>
            /// <typeparam name="T">Object that represents the container that contains the meta data.</typeparam>
            /// <param name="type">Medium type to query data within. Common data types are local and cloud.</param>
            /// <param name="container">Container key name that represents the container name in named in which container within contains the data or set of data being queried.</param>
            /// <param name="responseHandler">Response callback that handles when the meta data has been loaded.</param>
            public static void LoadMetadata<T>(DataTypes type, string container, System.Action<string, T> responseHandler) where T : class
            {
				// A failed validation reports null. Otherwise the meta container is read from each
				// module whose bit is in the mask.
				Manager.ResponseTypes result = Manager.Validate();

                if (result != Manager.ResponseTypes.SUCCESS)
                {
					if (responseHandler != null)
						responseHandler(container, null);

                    return;
                }

				List<IData> modules = GetModules();
                var enumerator = modules.GetEnumerator();

				while (enumerator.MoveNext())
    			{
					var internalModule = enumerator.Current;
					if (!type.Has(internalModule.Type))
						continue;

					internalModule.LoadMetaContainer<T>(container, responseHandler);
				}
            }

            /// <summary>
            /// Saves a copy of meta data to the local cache, where LoadMetadata(Local) reads it.
            /// </summary>
            public static void SaveLocalMetadata<T>(string container, T data, System.Action<string, bool> responseHandler) where T : class
            {
                Manager.ResponseTypes result = Manager.Validate();

                if (result != Manager.ResponseTypes.SUCCESS)
                {
                    if (responseHandler != null)
                        responseHandler(container, false);

                    return;
                }

                List<IData> modules = GetModules();
                var enumerator = modules.GetEnumerator();

                while (enumerator.MoveNext())
                {
                    var internalModule = enumerator.Current;
                    if (internalModule.Type != DataTypes.Local)
                        continue;

                    internalModule.SaveMetaContainer<T>(container, data, responseHandler);
                }
            }

            /// <summary>
            /// Update's the local meta data container with the current meta data from the cloud. This provides an 
            /// effective mean to keep meta data up to date and only download when updated data is identified.
            /// </summary>
            /// <typeparam name="T">Type of object that represents the container meta data.</typeparam>
            /// <param name="container">The container name for the meta data.</param>
            /// <param name="responseHandler">Response callback to when the meta data has been updated.</param>
            public static void UpdateMetadata<T>(string container, System.Action<string, T> responseHandler) where T : global::Norvelia.Core.Client.Object
            {
                // Mirrors Update, but for metadata: compare the cloud metadata version with the
                // local copy and download only when the local copy is missing or older.
                if (responseHandler == null)
                    return;

                // GetCloudMetadataVersion validates its second option as Optional, where
                // GetCloudVersion uses Required, so this check can pass in states where the data
                // version check would fail.
                GetCloudMetadataVersion(container, (cloudContainerVersionName, cloudContainerVersion) => {

                    LoadMetadata<T>(Data.DataTypes.Local, container, (localContainer, localData) => {

                        // There is no local metadata. Fetch it from the cloud only if the cloud
                        // reported a version of zero or more.
                        if (localData == null)
                        {
                            if (cloudContainerVersion < 0)
                            {
                                responseHandler(localContainer, null);
                                return;
                            }

                            Data.Utils.LoadMetadata<T>(Data.DataTypes.Cloud, localContainer, (cloudContainer, cloudData) => {

                                if (cloudData != null)
                                {
                                    // The metadata is stamped with the cloud version before it is
                                    // cached locally through SaveLocalMetadata, which is the store
                                    // LoadMetadata(Local) reads from.
                                    cloudData.Version = cloudContainerVersion;
                                    SaveLocalMetadata(cloudContainer, cloudData, (cloudContainerSave, success) => {
                                        responseHandler(cloudContainer, cloudData);
                                    });
                                }
                                else
                                    responseHandler(cloudContainer, null);
                            });
                        }

                        else if (localData.Version >= cloudContainerVersion)
                            responseHandler(localContainer, localData);

                        else
                        {
                            // The local metadata is older than the cloud. Refresh it, falling back
                            // to the stale copy with a warning if the cloud returns nothing.
                            Data.Utils.LoadMetadata<T>(Data.DataTypes.Cloud, localContainer, (cloudContainer, cloudData) => {

                                if (cloudData != null)
                                {
                                    cloudData.Version = cloudContainerVersion;
                                    SaveLocalMetadata(cloudContainer, cloudData, (cloudContainerSave, success) => {
                                        responseHandler(cloudContainer, cloudData);
                                    });
                                }
                                else
                                {
                                    UnityEngine.Debug.LogWarningFormat("Local Metadata returned for container [{0}] but it may be outdated.", cloudContainer);
                                    responseHandler(cloudContainer, localData);
                                }
                            });
                        }
                    });

                });
            }

            /// <summary>
            /// Reports -1 for the container when validation fails; callers such as Update treat a
            /// negative value as "nothing in the cloud".
            /// </summary>
            public static void GetCloudVersion(string container, System.Action<string, int> responseHandler)
            {
                Manager.ResponseTypes result = Manager.Validate(Manager.ValidationOptions.Required,
                    Manager.ValidationOptions.Required);

                if (result != Manager.ResponseTypes.SUCCESS)
                {
                    if (responseHandler != null)
                        responseHandler(container, -1);

                    return;
                }

                // Only modules whose Type is exactly Cloud are asked for the version, and each one
                // answers through the handler.
                List<IData> modules = GetModules();
                var enumerator = modules.GetEnumerator();

                while (enumerator.MoveNext())
                {
                    var internalModule = enumerator.Current;
                    if (internalModule.Type != DataTypes.Cloud)
                        continue;

                    internalModule.GetVersion(container, responseHandler);
                }
                return;
            }

            /// <summary>
            /// Placeholder models, each with Version -1, are built before validation so that a
            /// failed validation still returns one entry per requested container.
            /// </summary>
            public static void GetCloudVersions(List<string> containers, System.Action<List<ContainerModel>> responseHandler)
            {
                // A null list would throw here before validation runs. An empty list yields an
                // empty result.
                List<ContainerModel> models = new List<ContainerModel>();
                foreach(var container in containers)
                    models.Add(new ContainerModel() { Name = container, UserId = string.Empty, Version = -1 });

                Manager.ResponseTypes result = Manager.Validate(Manager.ValidationOptions.Required,
                    Manager.ValidationOptions.Required);

                if (result != Manager.ResponseTypes.SUCCESS)
                {
                    if (responseHandler != null)
                        responseHandler(models);

                    return;
                }

                List<IData> modules = GetModules();
                var enumerator = modules.GetEnumerator();

                while (enumerator.MoveNext())
                {
                    var internalModule = enumerator.Current;
                    if (internalModule.Type != DataTypes.Cloud)
                        continue;

                    // On success the cloud module builds its own list, and the placeholder models
                    // are not passed on.
                    internalModule.GetVersions(containers, responseHandler);
                }
                return;
            }

            /// <summary>
            /// Helper method that queries cloud meta data versions to validate if older local versions are stored.
            /// This method is used in the GetMetaVersion() helper method.
            /// </summary>
            /// <param name="container">Container key name that represents the container name in named in which container within contains the data or set of data being queried.</param>
            /// <param name="responseHandler">The respone callback for the cloud meta data versions.</param>
            public static void GetCloudMetadataVersion(string container, System.Action<string, int> responseHandler)
            {
                // Same as GetCloudVersion except that the second validation option is Optional.
                Manager.ResponseTypes result = Manager.Validate(Manager.ValidationOptions.Required, 
                    Manager.ValidationOptions.Optional);

                if (result != Manager.ResponseTypes.SUCCESS)
                {
					if (responseHandler != null)
						responseHandler(container, -1);

                    return;
                }

				List<IData> modules = GetModules();
                var enumerator = modules.GetEnumerator();

				while (enumerator.MoveNext())
    			{
					var internalModule = enumerator.Current;
					if (internalModule.Type != DataTypes.Cloud)
						continue;

                    internalModule.GetMetadataVersion(container, responseHandler);
				}
                return;
            }

			public static void GetCloudMetadataVersions(List<string> containers, System.Action<List<ContainerModel>> responseHandler)
			{
				// Placeholders as in GetCloudVersions, with Version -1 for each container, but
				// here UserId is "0" where GetCloudVersions uses an empty string.
				List<ContainerModel> models = new List<ContainerModel>();
				foreach(var container in containers)
					models.Add(new ContainerModel() { Name = container, UserId = "0", Version = -1 });

				Manager.ResponseTypes result = Manager.Validate(Manager.ValidationOptions.Required,
					Manager.ValidationOptions.Optional);

				if (result != Manager.ResponseTypes.SUCCESS)
				{
					if (responseHandler != null)
						responseHandler(models);

					return;
				}

				List<IData> modules = GetModules();
				var enumerator = modules.GetEnumerator();

				while (enumerator.MoveNext())
				{
					var internalModule = enumerator.Current;
					if (internalModule.Type != DataTypes.Cloud)
						continue;

					internalModule.GetMetadataVersions(containers, responseHandler);
				}
				return;
			}

            #endregion

            #region Module Methods

            /// <summary>
            /// Every module registered under the Data category is cast to IData. A registered
            /// module that does not implement IData would throw InvalidCastException here.
            /// </summary>
            public static List<IData> GetModules()
            {
                List<IData> typedModules = new List<IData>();
                List<IModule> modules = global::Norvelia.Core.Client.Modules.Manager.GetModules(global::Norvelia.Core.Client.Modules.Modules.Data);
                // With no registered modules this returns an empty list, so callers loop zero
                // times and their handlers are never called.
                if (modules == null)
                    return typedModules;

                foreach (var module in modules)
                    typedModules.Add((IData)module);

                return typedModules;
            }

            /// <summary>
            /// One module is created for each value defined in DataTypes. A new enum value without
            /// a case here gets no module.
            /// </summary>
            public static List<IModule> LoadModules()
            {
                List<IModule> modules = new List<IModule>();

                // Load IOC Utilities
                foreach (var value in System.Enum.GetValues(typeof(DataTypes)))
                {
                    switch ((DataTypes)value)
                    {
                        case DataTypes.Local:
                            modules.Add(new LocalData());
                            break;
                        case DataTypes.Cloud:
                            modules.Add(new CloudData());
                            break;
                    }
                }

                return modules;
            }

            #endregion
        }

        #endregion
    }
}
