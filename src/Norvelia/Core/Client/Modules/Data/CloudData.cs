/*
 * Talks to the remote container service. Each public method checks Manager.activeSession, builds
 * an OpModel carrying the session id, token, application id and organization id, and puts a
 * serialized ContainerModel (or a list of them) into its Data. It then sends the op through
 * Manager.SendWebOp and reports the result only through the caller's callback. A missing session
 * or a failed request is reported with fallback values: -1 for versions, default(T) for loads, and
 * false for saves and deletes. The static CachedVersions list is written only by
 * GetMetadataVersions and read by the single-container version lookups, so calling
 * GetMetadataVersions first lets later lookups answer without a request.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Norvelia.Core.Shared.Models.Client;

namespace Norvelia.Core.Client.Modules.Data
{
    public class CloudData : Data.IData, IModule
    {
        /// <summary>
        /// Static, so every CloudData instance shares it. Entries match on both Name and UserId.
        /// GetMetadataVersions replaces the whole list with the server reply, so older entries are
        /// dropped rather than merged, and a failed request leaves the list as it was.
        /// </summary>
        private static List<ContainerModel> CachedVersions = new List<ContainerModel>();

        Norvelia.Data.DataTypes Data.IData.Type { get { return Norvelia.Data.DataTypes.Cloud; } }

        /// <summary>
        /// Looks up the version of one of the signed-in user's own containers. A cache hit answers
        /// synchronously, before any request is built. Otherwise the reply text is parsed as an
        /// integer. With no session or a failed request the callback gets -1, so callers can treat
        /// a negative version as unknown.
        /// </summary>
        public void GetVersion(string container, Action<string, int> responseHandler)
        {
            var activeSession = Manager.activeSession;
            // The session check comes before the cache here, so an unauthenticated call never
            // reads the cache, unlike the other single lookups below.
            if (activeSession == null)
            {
                if (responseHandler != null)
                {
                    Debug.LogErrorFormat("Unable to retrieve container versions without being authenticated.");
                    responseHandler(container, -1);
                }

                return;
            }

            foreach(var c in CachedVersions)
            {
                // Matching uses the session id, so cached metadata entries with UserId "0" only
                // hit here if the user's id is also "0".
                if(c.Name == container && c.UserId == activeSession.Id)
                {
                    responseHandler(container, c.Version);
                    return;
                }
            }

            OpModel op = new OpModel();
            op.Action = "Container_Get_Version";
            op.UserId = activeSession.Id;
            op.Token = activeSession.SessionToken;
            op.ApplicationId = Manager.Settings.ApplicationId;
            op.OrganizationId = Manager.Settings.OrganizationId;
            var request = new ContainerModel()
            {
                UserId = activeSession.Id,
                Name = container
            };
            // The request names the container and its owner. The op fields authenticate the
            // caller, and the serialized model says which container to look up.
            op.Data = Manager.Serialize(request);

            // Server replies are not written back to CachedVersions, so every cache miss sends a
            // fresh request.
            Manager.SendWebOp(op, (success, response) =>
            {
                if (responseHandler != null)
                {
                    if(!success)
                    {
                        responseHandler(container, -1);
                        return;
                    }

                    responseHandler(container, Convert.ToInt32(response));
                }
            });
        }

        /// <summary>
        /// Same lookup, but for any user and application. ApplicationId comes from the argument
        /// rather than Manager.Settings, while OrganizationId still comes from settings. The cache
        /// is checked before the session, so a cached entry is returned even when nobody is signed
        /// in.
        /// </summary>
        public void GetVersion(string userId, string applicationId, string container, Action<string, int> responseHandler)
        {
            foreach(var c in CachedVersions)
            {
                if(c.Name == container && c.UserId == userId)
                {
                    responseHandler(container, c.Version);
                    return;
                }
            }

            var activeSession = Manager.activeSession;
            if (activeSession == null)
            {
                if (responseHandler != null)
                {
                    Debug.LogErrorFormat("Unable to retrieve container versions without being authenticated.");
                    responseHandler(container, -1);
                }

                return;
            }

            OpModel op = new OpModel();
            op.Action = "Container_Get_Version";
            // The op is authenticated as the signed-in user even though the container asked for
            // belongs to userId.
            op.UserId = activeSession.Id;
            op.Token = activeSession.SessionToken;
            op.ApplicationId = applicationId;
            op.OrganizationId = Manager.Settings.OrganizationId;
            var request = new ContainerModel()
            {
                UserId = userId,
                Name = container
            };
            op.Data = Manager.Serialize(request);

            Manager.SendWebOp(op, (success, response) =>
            {
                if (responseHandler != null)
                {
                    if(!success)
                    {
                        responseHandler(container, -1);
                        return;
                    }

                    responseHandler(container, Convert.ToInt32(response));
                }
            });
        }

        /// <summary>
        /// Batch version lookup for the signed-in user. One entry per name is built with Version
        /// -1, and those same objects are sent as the request. A missing session or a failed
        /// request therefore hands that list back unchanged, e.g. ["a","b"] yields two entries with
        /// Version -1. The cache is neither read nor written.
        /// </summary>
        public void GetVersions(List<string> containers, Action<List<ContainerModel>> responseHandler)
        {
            // Built before the session check, so the no-session path still returns one entry per
            // requested name.
            var defaults = new List<ContainerModel>();
            foreach(var container in containers)
            {
                defaults.Add(new ContainerModel()
                {
                    Name = container,
                    UserId = "0",
                    Version = -1
                });
            }

            var activeSession = Manager.activeSession;
            if (activeSession == null)
            {
                if (responseHandler != null)
                {
                    Debug.LogErrorFormat("Unable to retrieve container versions without being authenticated.");
                    responseHandler(defaults);
                }

                return;
            }

            // Once a session exists, the entries are given the user's id so the request names that
            // user's containers. Without a session they keep "0".
            foreach(var def in defaults)
            {
                def.UserId = activeSession.Id;
            }

            OpModel op = new OpModel();
            op.Action = "Container_Get_Versions";
            op.UserId = activeSession.Id;
            op.Token = activeSession.SessionToken;
            op.ApplicationId = Manager.Settings.ApplicationId;
            op.OrganizationId = Manager.Settings.OrganizationId;
            op.Data = Manager.Serialize(defaults);

            Manager.SendWebOp(op, (success, response) =>
            {
                if (responseHandler != null)
                {
                    if(!success)
                    {
                        responseHandler(defaults);
                        return;
                    }

                    // On success the server's list replaces the defaults entirely. Nothing here
                    // matches it back to the requested names or checks its length.
                    responseHandler(Manager.Deserialize<List<ContainerModel>>(response));
                }
            });
        }

        /// <summary>
        /// Batch lookup for any user and application. The defaults already carry userId, so unlike
        /// the overload above they need no rewrite after the session check. ApplicationId comes
        /// from the argument.
        /// </summary>
        public void GetVersions(string userId, string applicationId, List<string> containers, Action<List<ContainerModel>> responseHandler)
        {
            var defaults = new List<ContainerModel>();
            foreach(var container in containers)
            {
                defaults.Add(new ContainerModel()
                {
                    Name = container,
                    UserId = userId,
                    Version = -1
                });
            }

            var activeSession = Manager.activeSession;
            if (activeSession == null)
            {
                if (responseHandler != null)
                {
                    Debug.LogErrorFormat("Unable to retrieve container versions without being authenticated.");
                    responseHandler(defaults);
                }

                return;
            }

            OpModel op = new OpModel();
            op.Action = "Container_Get_Versions";
            op.UserId = activeSession.Id;
            op.Token = activeSession.SessionToken;
            op.ApplicationId = applicationId;
            op.OrganizationId = Manager.Settings.OrganizationId;
            op.Data = Manager.Serialize(defaults);

            Manager.SendWebOp(op, (success, response) =>
            {
                if (responseHandler != null)
                {
                    if(!success)
                    {
                        responseHandler(defaults);
                        return;
                    }

                    responseHandler(Manager.Deserialize<List<ContainerModel>>(response));
                }
            });
        }

        /// <summary>
        /// Looks up the version of a public metadata container, which this code marks with UserId
        /// "0". The cache is tried first and needs no session. After a request, an empty reply is
        /// treated like a failure and gives -1, a check the user-container lookups do not make.
        /// </summary>
        public void GetMetadataVersion(string container, Action<string, int> responseHandler)
        {
            foreach(var c in CachedVersions)
            {
                if(c.Name == container && c.UserId == "0") //0 is used to identify public metadata.
                {
                    responseHandler(container, c.Version);
                    return;
                }
            }

            var activeSession = Manager.activeSession;
            if (activeSession == null)
            {
                if (responseHandler != null)
                {
                    Debug.LogErrorFormat("Unable to retrieve container versions without being authenticated.");
                    responseHandler(container, -1);
                }

                return;
            }

            OpModel op = new OpModel();
            op.Action = "Container_Get_Version";
            op.UserId = activeSession.Id;
            op.Token = activeSession.SessionToken;
            op.ApplicationId = Manager.Settings.ApplicationId;
            op.OrganizationId = Manager.Settings.OrganizationId;
            var request = new ContainerModel()
            {
                UserId = "0", //0 is used to identify public metadata.
                Name = container
            };
            op.Data = Manager.Serialize(request);

            Manager.SendWebOp(op, (success, response) =>
            {
                if (responseHandler != null)
                {
                    if(!success || response.Length == 0)
                    {
                        responseHandler(container, -1);
                        return;
                    }

                    responseHandler(container, Convert.ToInt32(response));
                }
            });
        }

        /// <summary>
        /// Batch metadata lookup, and the only place CachedVersions is assigned. On success the
        /// deserialized list becomes the cache and is also passed to the callback, so the caller
        /// holds the same list instance as the cache. Changes the caller makes to it affect later
        /// cache hits.
        /// </summary>
        public void GetMetadataVersions(List<string> containers, Action<List<ContainerModel>> responseHandler)
        {
            var defaults = new List<ContainerModel>();
            foreach(var container in containers)
            {
                defaults.Add(new ContainerModel()
                {
                    Name = container,
                    UserId = "0", //0 is used to identify public metadata.
                    Version = -1
                });
            }

            var activeSession = Manager.activeSession;
            if (activeSession == null)
            {
                if (responseHandler != null)
                {
                    Debug.LogErrorFormat("Unable to retrieve container versions without being authenticated.");
                    responseHandler(defaults);
                }

                return;
            }

            OpModel op = new OpModel();
            op.Action = "Container_Get_Versions";
            op.UserId = activeSession.Id;
            op.Token = activeSession.SessionToken;
            op.ApplicationId = Manager.Settings.ApplicationId;
            op.OrganizationId = Manager.Settings.OrganizationId;
            op.Data = Manager.Serialize(defaults);

            // Unlike the other methods, this callback body runs its work even when responseHandler
            // is null, so the cache is refreshed either way.
            Manager.SendWebOp(op, (success, response) =>
            {
                // A failed request returns the defaults and keeps the previous cache.
                if(!success)
                {
                    if (responseHandler != null) responseHandler(defaults);
                    return;
                }

                CachedVersions = Manager.Deserialize<List<ContainerModel>>(response);
                if (responseHandler != null) responseHandler(CachedVersions);
            });
        }

        /// <summary>
        /// Loads any user's container for the given application and deserializes it into T.
        /// default(T) is null because T is constrained to class, so the callback gets null when
        /// there is no session or the request fails. A successful reply goes straight to
        /// Manager.Deserialize.
        /// </summary>
        public void LoadContainer<T>(string userId, string applicationId, string container, Action<string, T> responseHandler) where T : class
        {
            var activeSession = Manager.activeSession;
            if (activeSession == null)
            {
                if (responseHandler != null)
                {
                    Debug.LogErrorFormat("Unable to Load containers without being authenticated. Try using Utils.LoadLocal instead.");
                    responseHandler(container, default(T));
                }

                return;
            }

            OpModel op = new OpModel();
            op.Action = "Container_Load";
            op.UserId = activeSession.Id;
            op.Token = activeSession.SessionToken;
            op.ApplicationId = applicationId;
            op.OrganizationId = Manager.Settings.OrganizationId;
            var request = new ContainerModel()
            {
                UserId = userId,
                Name = container
            };
            op.Data = Manager.Serialize(request);

            Manager.SendWebOp(op, (success, response) =>
            {
                if (responseHandler != null)
                {
                    if(!success)
                    {
                        responseHandler(container, default(T));
                        return;
                    }

                    responseHandler(container, Manager.Deserialize<T>(response));
                }
            });
        }

        /// <summary>
        /// Loads the signed-in user's own container for the configured application, sending the
        /// session id as the container owner.
        /// </summary>
        public void LoadContainer<T>(string container, Action<string, T> responseHandler) where T : class
        {
            var activeSession = Manager.activeSession;
            if (activeSession == null)
            {
                if (responseHandler != null)
                {
                    Debug.LogErrorFormat("Unable to Load containers without being authenticated. Try using Utils.LoadLocal instead.");
                    responseHandler(container, default(T));
                }

                return;
            }

            OpModel op = new OpModel();
            op.Action = "Container_Load";
            op.UserId = activeSession.Id;
            op.Token = activeSession.SessionToken;
            op.ApplicationId = Manager.Settings.ApplicationId;
            op.OrganizationId = Manager.Settings.OrganizationId;
            var request = new ContainerModel()
            {
                UserId = activeSession.Id,
                Name = container
            };
            op.Data = Manager.Serialize(request);

            Manager.SendWebOp(op, (success, response) =>
            {
                if (responseHandler != null)
                {
                    if (!success)
                    {
                        responseHandler(container, default(T));
                        return;
                    }

                    responseHandler(container, Manager.Deserialize<T>(response));
                }
            });
        }

        /// <summary>
        /// Loads a public metadata container by sending owner "0". A session is still needed,
        /// because the op must carry a user id and token.
        /// </summary>
        public void LoadMetaContainer<T>(string container, Action<string, T> responseHandler) where T : class
        {
            var activeSession = Manager.activeSession;
            if (activeSession == null)
            {
                if (responseHandler != null)
                {
                    Debug.LogErrorFormat("Unable to Load containers without being authenticated. Try using Utils.LoadLocal instead.");
                    responseHandler(container, default(T));
                }

                return;
            }

            OpModel op = new OpModel();
            op.Action = "Container_Load";
            op.UserId = activeSession.Id;
            op.Token = activeSession.SessionToken;
            op.ApplicationId = Manager.Settings.ApplicationId;
            op.OrganizationId = Manager.Settings.OrganizationId;
            var request = new ContainerModel()
            {
                UserId = "0",
                Name = container
            };
            op.Data = Manager.Serialize(request);

            Manager.SendWebOp(op, (success, response) =>
            {
                if (responseHandler != null)
                {
                    if (!success)
                    {
                        responseHandler(container, default(T));
                        return;
                    }

                    responseHandler(container, Manager.Deserialize<T>(response));
                }
            });
        }

        /// <summary>
        /// Uploads data for the signed-in user. The payload is serialized twice: first T into the
        /// model's Data string, then the whole model into op.Data. The model carries no UserId, so
        /// only the op's fields identify the user. The callback gets the transport success flag,
        /// and the reply body is ignored.
        /// </summary>
        public void SaveContainer<T>(string container, T data, Action<string, bool> responseHandler) where T : class
        {
            var activeSession = Manager.activeSession;
            if (activeSession == null)
            {
                if (responseHandler != null)
                {
                    Debug.LogErrorFormat("Unable to Save containers without being authenticated. Try using Utils.LoadLocal instead.");
                    responseHandler(container, false);
                }

                return;
            }

            OpModel op = new OpModel();
            op.Action = "Container_Save";
            op.UserId = activeSession.Id;
            op.Token = activeSession.SessionToken;
            op.ApplicationId = Manager.Settings.ApplicationId;
            op.OrganizationId = Manager.Settings.OrganizationId;
            var request = new ContainerModel()
            {
                Name = container,
                Data = Manager.Serialize(data)
            };
            op.Data = Manager.Serialize(request);

            Manager.SendWebOp(op, (success, response) =>
            {
                if (responseHandler != null)
                {
                    responseHandler(container, success);
                }
            });
        }

        /// <summary>
        /// Public metadata is uploaded apart from the game; the client does not write it.
        /// </summary>
        public void SaveMetaContainer<T>(string container, T data, Action<string, bool> responseHandler) where T : class
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Deletes one of the signed-in user's containers. Unlike the other requests, op.Data is
        /// the raw container name rather than a serialized ContainerModel.
        /// </summary>
        public void DeleteContainer(string container, Action<string, bool> responseHandler)
        {
            var activeSession = Manager.activeSession;
            if (activeSession == null)
            {
                if (responseHandler != null)
                {
                    Debug.LogErrorFormat("Unable to Delete containers without being authenticated. Try using Utils.LoadLocal instead.");
                    responseHandler(container, false);
                }

                return;
            }

            OpModel op = new OpModel();
            op.Action = "Container_Delete";
            op.UserId = activeSession.Id;
            op.Token = activeSession.SessionToken;
            op.ApplicationId = Manager.Settings.ApplicationId;
            op.OrganizationId = Manager.Settings.OrganizationId;
            op.Data = container;

            Manager.SendWebOp(op, (success, response) =>
            {
                if (responseHandler != null)
                {
                    responseHandler(container, success);
                }
            });
        }

        /// <summary>
        /// Nothing to set up or release. The only state is the static cache, which survives unload.
        /// </summary>
        public void OnLoad()
        {
        }

        public void OnUnload()
        {
        }
    }
}
