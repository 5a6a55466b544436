using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Norvelia.Core.Client.Modules;
using Norvelia.Core.Client.Utilities;
using Norvelia.Core.Client.Utilities.Web;
using Norvelia.Core.Shared.Models;
using Norvelia.Core.Shared.Models.Client;

namespace Norvelia 
{
    /*
     * Handles the loading/caching of localized app strings.
     */
    public static class Localization
    {
        /*
         * Load localized app strings for the specified language. 
         * If you didn't specify a language, the strings will automatically be loaded on startup using your device language.
         *
         * @param language: The language app strings you want to load
         * @param responseHandler: The callback for when you have a response from your request
         */ 
        public static void SetLanguage(Languages language, Action<bool> responseHandler)
        {
            // Setting the language already loaded answers true at once, with nothing to load.
            if (CurrentLanguage == language)
            {
                if (responseHandler != null) responseHandler(true);
                return;
            }
            
            // Online fetches fresh strings from the server; offline falls back to the cached file,
            // which itself downloads when no cache exists.
            if (Manager.Online)
            {
                // This skips the local cache entirely, so every online language change costs a
                // server round trip.
                Utils.DownloadLanguage(language, responseHandler);
            }
            else
            {
                Utils.LoadLanguage(language, responseHandler);
            }
        }
        
        
        /*
         * Get information about a given Language 
         * 
         * @param language: The language you want
         * @param responseHandler: The callback for when you have a response from your request
         * @param loadIfNecessary: whether to load from the server if information was unavailable
         */
        public static void GetLanguageInfo(Languages language, Action<LanguageModel> responseHandler, bool loadIfNecessary = true)
        {
            // The false passed on the recursive calls stops a second load attempt, so each path
            // recurses at most once.
            if (LanguageInfo.Count == 0 && loadIfNecessary)
            {
                // if the request didn't auto load it, see if it's available from local file
                Data.Utils.LoadLocal<List<LanguageModel>>("langinfo", delegate(string container, List<LanguageModel> data) 
                { 
                    // if there's no local info, request it from the server.
                    if (data != null)
                    {
                        // The dictionary is replaced rather than merged, so any info loaded
                        // earlier is dropped.
                        LanguageInfo = new Dictionary<Languages, LanguageModel>();
                        foreach (LanguageModel lang in data) 
                            LanguageInfo.Add((Languages) lang.Id, lang);
                        
                        // LanguageInfo is filled now, so this call reaches the lookup or default
                        // branch.
                        GetLanguageInfo(language, responseHandler, false);
                    }
                    else
                    {
                        // The handler runs even when the download fails; the retry then finds an
                        // empty table and returns null as the default.
                        Utils.DownloadLanguageInfo(delegate(bool success) {
                            GetLanguageInfo(language, responseHandler, false);
                        });
                    }
                });
            }
            else if (LanguageInfo.ContainsKey(language))
            {
                // return saved info
                if (responseHandler != null) 
                    responseHandler(LanguageInfo[language]);
            }
            else
            {
                // if we get here, the language didnt exist and we couldn't load it, so we will return a default language (the first we have).
                Debug.LogErrorFormat("Failed to GetLanguageInfo for language [{0}] because the info does not exist. Returning default.", language.ToString());
                // FirstOrDefault yields null when no info was ever loaded, so the handler can
                // receive null.
                if (responseHandler != null) 
                    responseHandler(LanguageInfo.Values.FirstOrDefault());
            }
        }
        
        
        
        // Localized Language Data
        public static Languages CurrentLanguage = Languages.Default;
        /// <summary>
        /// Keys come from casting each model's numeric Id to Languages, so an Id with no matching
        /// enum member still gets stored.
        /// </summary>
        public static Dictionary<Languages, LanguageModel> LanguageInfo = new Dictionary<Languages, LanguageModel>();

        /// <summary>
        /// Raised after loadedStrings and CurrentLanguage are both updated, so subscribers can read
        /// new strings right away.
        /// </summary>
        public static event Action OnLanguageLoaded;
        
        public static class Utils 
        {
            /*
             * Get a Loaded localized string with the specified id
             */
            public static string GetString(int id) 
            {
                // Id 0 is treated as "no string" and returns empty without logging.
                if (id == 0)
                    return string.Empty;
                 
                // Until a language finishes loading, every lookup returns an empty string.
                if (CurrentLanguage == Languages.Default) {
                    return string.Empty;
                }
                
                if (!loadedStrings.ContainsKey(id)) {
                    Debug.LogErrorFormat("Failed to return string with Id [{0}] for Language [{1}]. Check that the Id is valid.", id, CurrentLanguage.ToString());
                    return string.Empty;
                }
                
                return loadedStrings[id];
            }
            
            
            /*
             * First look for the language strings locally, if there are none, it sends request to the server
             */
            public static void LoadLanguage(Languages language, Action<bool> responseHandler)
            {
                // if there's no local info, request it from the server.
                Data.Utils.LoadLocal<LocalizedAppStringsModel>(string.Format ("lexicon{0}", language.ToString()), delegate(string container, LocalizedAppStringsModel data) {
                    // A missing cache file falls through to the server, which needs an online
                    // authenticated session.
                    if (data == null)
                    {
                        DownloadLanguage(language, responseHandler);
                    } 
                    else 
                    {
                        // sets the current language to the latest data
                        loadedStrings = new Dictionary<int, string> ();
                        // Add throws on a duplicate Id, which would leave loadedStrings partly
                        // filled and CurrentLanguage unchanged.
                        foreach (LocalizedAppStringModel str in data.Strings)
                            loadedStrings.Add (str.Id, str.String);
                        // save the new language and return. 
                        CurrentLanguage = language;
                        if (OnLanguageLoaded != null) OnLanguageLoaded();
                        if (responseHandler != null) responseHandler(true);
                    }
                });
            }
            
            /*
             * If there were no app strings found locally, it sends a request to server
             */
            public static void DownloadLanguage(Languages language, Action<bool> responseHandler)
            {
                // validate request
                var validation = Manager.Validate(Manager.ValidationOptions.Required, Manager.ValidationOptions.Required, Manager.ValidationOptions.Optional);
                // Requires online and a logged-in session; socket connection is optional.
                if (validation != Manager.ResponseTypes.SUCCESS) {  
                    if (responseHandler != null) responseHandler(false);
                    return;
                }
                
                var activeSession = Manager.GetSession();
                if (activeSession == null) {
                    Debug.LogErrorFormat("Unable to load language. Session is invalid.");

                    if (responseHandler != null) responseHandler(false);
                    return;
                }
                
                var op = new OpModel {
                    Action = "Localization_Get_App_Strings",
                    UserId = activeSession.Id,
                    Token = activeSession.SessionToken,
                    ApplicationId = Norvelia.Core.Client.Modules.Manager.Settings.ApplicationId,
                    OrganizationId = Norvelia.Core.Client.Modules.Manager.Settings.OrganizationId,
                    Data = Norvelia.Core.Client.Modules.Manager.Serialize (new AppStringsRequestModel { 
                        ApplicationId = Norvelia.Core.Client.Modules.Manager.Settings.ApplicationId,
                        LanguageId = (int)language 
                    })
                };
                Core.Client.Modules.Manager.SendWebOp(op, delegate(bool success, string response) {
                    if (!success) { 
                        if (responseHandler != null) responseHandler(false);
                        return; 
                    }
                    
                    // build strings from response
                    var strings = Core.Client.Modules.Manager.Deserialize<LocalizedAppStringsModel>(response);
                    // Strings are applied before the local save, so a failed save still leaves
                    // the new language active while reporting false.
                    loadedStrings = new Dictionary<int, string> ();
                    foreach (LocalizedAppStringModel str in strings.Strings)
                        loadedStrings.Add (str.Id, str.String);
                    // save the new language
                    CurrentLanguage = language;

                    if (OnLanguageLoaded != null) OnLanguageLoaded();

                    // try to save locally
                    Data.Utils.SaveLocal<LocalizedAppStringsModel> (string.Format ("lexicon{0}", language.ToString()), strings, delegate(string container, bool saved) {
                        if (!saved) {
                            Debug.LogErrorFormat ("Failed to save local copy for language [{0}].", language.ToString());
                            // False here means only the cache write failed, not the language
                            // load.
                            if (responseHandler != null) responseHandler(false);
                            return;
                        }
                        if (responseHandler != null) responseHandler(true);
                    });
                });
            }
            
            /*
             * Sends request to server for Language info
             */
            public static void DownloadLanguageInfo(Action<bool> responseHandler)
            {
                // validate request
                var validation = Manager.Validate(Manager.ValidationOptions.Required, Manager.ValidationOptions.Required, Manager.ValidationOptions.Optional);
                if (validation != Manager.ResponseTypes.SUCCESS) {  
                    if (responseHandler != null) responseHandler(false);
                    return;
                }
                
                var activeSession = Manager.GetSession();
                if (activeSession == null) {
                    Debug.LogErrorFormat("Unable to load language. Session is invalid.");
                    
                    if (responseHandler != null) responseHandler(false);
                    return;
                }
                
                var op = new OpModel {
                    Action = "Localization_Get_App_Languages",
                    UserId = activeSession.Id,
                    Token = activeSession.SessionToken,
                    ApplicationId = Norvelia.Core.Client.Modules.Manager.Settings.ApplicationId,
                    OrganizationId = Norvelia.Core.Client.Modules.Manager.Settings.OrganizationId,
                    Data = Norvelia.Core.Client.Modules.Manager.Settings.ApplicationId
                };
                Core.Client.Modules.Manager.SendWebOp(op, delegate(bool success, string response) {
                    if (responseHandler != null) {
                        if (!success) { 
                            responseHandler(false);
                            return; 
                        }
                        
                        var list = Core.Client.Modules.Manager.Deserialize<List<LanguageModel>>(response);
                        // As with strings, the table is updated before the save, so false can
                        // still mean the info is usable.
                        LanguageInfo = new Dictionary<Languages, LanguageModel>();
                        foreach (LanguageModel lang in list) 
                            LanguageInfo.Add((Languages) lang.Id, lang);
                        
                        // try saving locally for future use
                        Data.Utils.SaveLocal<List<LanguageModel>> ("langinfo", list, delegate(string container, bool saved) {
                            if (!saved) {
                                Debug.LogErrorFormat ("Failed to save local copy for language info.");
                                responseHandler(false);
                                return;
                            }
                            responseHandler(true);
                        });
                    }
                });
            }

            
            private static Dictionary<int, string> loadedStrings = new Dictionary<int, string>();
        }
    }
}
