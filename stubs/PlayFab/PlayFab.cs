// Stand-in for the PlayFab client SDK: local device login (needs a title id and a device id) and
// title data read from the JSON file named by PLAYFAB_TITLE_DATA. Answers come on a later frame.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
    public static class PlayFabSettings
    {
        public static string TitleId;

        static PlayFabSettings()
        {
            Engine.OnReset += () => TitleId = null;
        }
    }

    public class PlayFabError
    {
        internal string message;

        public string GenerateErrorReport()
        {
            return "PlayFab error: " + message;
        }
    }

    public static class PlayFabClientAPI
    {
        private static bool loggedIn;

        static PlayFabClientAPI()
        {
            Engine.OnReset += () => loggedIn = false;
        }

        public static bool IsClientLoggedIn()
        {
            return loggedIn;
        }

        public static void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request, Action<LoginResult> onResult, Action<PlayFabError> onError)
        {
            Login(PlayFabSettings.TitleId, request.AndroidDeviceId, onResult, onError);
        }

        public static void LoginWithIOSDeviceID(LoginWithIOSDeviceIDRequest request, Action<LoginResult> onResult, Action<PlayFabError> onError)
        {
            // Only the request's TitleId is read here; the PlayFab SDK uses PlayFabSettings' title
            // id when the request leaves it null.
            Login(request.TitleId, request.DeviceId, onResult, onError);
        }

        /// <summary>
        /// CreateAccount is never read here, so an unknown device logs in; PlayFab gives an error
        /// unless it is true.
        /// </summary>
        private static void Login(string titleId, string deviceId, Action<LoginResult> onResult, Action<PlayFabError> onError)
        {
            string problem = string.IsNullOrEmpty(titleId) ? "no title id" : string.IsNullOrEmpty(deviceId) ? "no device id" : null;
            Answer("login to title " + titleId + " as device " + deviceId, problem, () =>
            {
                loggedIn = true;
                onResult?.Invoke(new LoginResult());
            }, onError);
        }

        public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> onResult, Action<PlayFabError> onError)
        {
            var result = new GetTitleDataResult { Data = new Dictionary<string, string>() };
            string problem = loggedIn ? null : "not logged in";
            string path = Environment.GetEnvironmentVariable("PLAYFAB_TITLE_DATA");
            try
            {
                var all = loggedIn && File.Exists(path) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) : null;
                // Null Keys throws here and reaches onError as a bad title data file; PlayFab
                // returns all title data when Keys is null.
                foreach (string key in request.Keys)
                {
                    if (all?.ContainsKey(key) == true)
                    {
                        result.Data[key] = all[key];
                    }
                }
            }
            catch (Exception ex)
            {
                problem = "bad title data file: " + ex.Message;
            }
            Answer("title data, " + result.Data.Count + " key(s) found", problem, () => onResult?.Invoke(result), onError);
        }

        private static void Answer(string what, string problem, Action success, Action<PlayFabError> onError)
        {
            Engine.Post(() =>
            {
                if (problem != null)
                {
                    Debug.Log("PlayFab: failed, " + problem);
                    onError?.Invoke(new PlayFabError { message = problem });
                    return;
                }
                Debug.Log("PlayFab: " + what);
                success();
            });
        }
    }
}

namespace PlayFab.ClientModels
{
    public class LoginWithAndroidDeviceIDRequest
    {
        public string AndroidDeviceId;
        public bool CreateAccount;
    }

    public class LoginWithIOSDeviceIDRequest
    {
        public string TitleId, DeviceId, OS, DeviceModel;
        public bool CreateAccount;
    }

    public class LoginResult
    {
    }

    public class GetTitleDataRequest
    {
        public List<string> Keys;
    }

    public class GetTitleDataResult
    {
        public Dictionary<string, string> Data;
    }
}
