/*
 * Holds app-wide state and persists user settings for the Android app, and wires a network
 * reachability check into the API layer. The constructor assigns IsReachable to
 * ApiRequest.IsReachable and creates the analytics Tracker, and OnCreate starts every process in
 * the Main user role. Most settings are properties backed by private shared preferences. Nullable
 * or null fields cache a value after its first read, and ResetPreferences clears the stored file
 * and those caches. Setters for UsePin, RememberUsername, StayLoggedIn and PreferredLandingPage
 * only persist while UserRole is Main, so other roles cannot change the stored choices.
 */
using System;
using Android.App;
using Android.Content;
using Android.Gms.Analytics;
using Android.Runtime;
using AndroidX.AppCompat.App;
using MyPay.Common.Model;
using MyPay.Common.Model.HR;
using MyPay.Common.Model.Navigation;
using MyPay.Core.API;
using MyPay.Core.BusinessLayer.Constants;
using Net = Android.Net;
using MyPay.AndroidApp.Helper;
using System.Text;

namespace MyPay.AndroidApp
{
    /// <summary>
    /// Marks the application as non-debuggable in the generated Android manifest, whatever the
    /// build configuration.
    /// </summary>
    [Application(Debuggable = false)]
    public class MyPayApplication : Application
    {
        public const string PreferencesFileName = "MyPayPreferences";

        /// <summary>
        /// Fetched on the first reachability check and then reused, so the system service lookup
        /// happens only once per process.
        /// </summary>
        Net.ConnectivityManager _connectivityManager;
        /// <summary>
        /// These backing fields double as a "not loaded yet" marker: a getter reads storage only
        /// while its field is null, and ResetPreferences sets them back to null to force a fresh
        /// read.
        /// </summary>
        string _username;
        string _touchidToken;
        bool? _usePin;
        bool? _rememberUsername;
        bool? _stayLoggedIn;
        bool? _pinSetupPromptShown;
        bool? _notificationsEnabled;
        int? _preferredLandingPage;

        public Tracker Tracker { get; private set; }

        /// <summary>
        /// Xamarin needs this JNI handle constructor to create an Application subclass, and it runs
        /// before OnCreate, so the reachability hook is installed before any activity can issue a
        /// request.
        /// </summary>
        public MyPayApplication(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
            ApiRequest.IsReachable = IsReachable;

            Tracker = GoogleAnalytics.GetInstance(this).NewTracker(GAConstants.GATrackingId);
            Tracker.EnableExceptionReporting(true);
        }

        public override void OnCreate()
        {
            base.OnCreate();

            // The role is not persisted, so each new process starts as Main until other code
            // changes it.
            UserRole = UserRoles.Main;
            AppCompatDelegate.CompatVectorFromResourcesEnabled = true;
        }

        /// <summary>
        /// Returns true when an active network is connected. Otherwise it calls errorHandler with a
        /// null exception and a fixed message, then returns false; the handler's own return value
        /// is ignored.
        /// </summary>
        private bool IsReachable(Func<Exception, string, bool> errorHandler)
        {
            var errorMessage = string.Empty;

            if (_connectivityManager == null)
            {
                _connectivityManager = (Net.ConnectivityManager)GetSystemService(ConnectivityService);
            }

            var activeConnection = _connectivityManager.ActiveNetworkInfo;

            // A null ActiveNetworkInfo means there is no default network at all, for example in
            // airplane mode. A present but disconnected one fails the check too.
            if (activeConnection == null || !activeConnection.IsConnected)
            {
                errorMessage = "No internet connection available.";
            }

            if (errorMessage != string.Empty)
            {
                errorHandler(null, errorMessage);
                return false;
            }

            return true;
        }

        public MyPayAccessInfo MyPayAccessInfo { get; set; }

        public bool HasMfaEnabled { get; set; }

        public UserRoles UserRole { get; set; }

        public string Username
        {
            get
            {
                // A missing key loads as an empty string, so after the first read the getter never
                // returns null until ResetPreferences runs.
                if (_username == null)
                {
                    var preferences = GetSharedPreferences(PreferencesFileName, FileCreationMode.Private);
                    _username = preferences.GetString(Resources.GetString(Resource.String.usernameUpper), string.Empty);
                }

                return _username;
            }
            set
            {
                _username = value;
                var preferences = GetSharedPreferences(PreferencesFileName, FileCreationMode.Private);
                var editor = preferences.Edit();

                editor.PutString(Resources.GetString(Resource.String.usernameUpper), _username);
                // Commit writes synchronously, so the value is on disk before the setter returns.
                editor.Commit();

            }
        }

        public string TouchIdToken
        {
            get
            {
                if (_touchidToken == null)
                {
                    var preferences = GetSharedPreferences(PreferencesFileName, FileCreationMode.Private);
                    _touchidToken = preferences.GetString(Resources.GetString(Resource.String.touchidtoken), string.Empty);
                }

                return _touchidToken;
            }
            set
            {
                _touchidToken = value;
                var preferences = GetSharedPreferences(PreferencesFileName, FileCreationMode.Private);
                var editor = preferences.Edit();

                editor.PutString(Resources.GetString(Resource.String.touchidtoken), _touchidToken);
                editor.Commit();

            }
        }

        public bool UsePin
        {
            get
            {
                // The stored default is false, so a fresh install reports no PIN.
                if (!_usePin.HasValue)
                {
                    _usePin = SharedPreferencesHelper.ReadBooleanValue(this, "UsePin", false);
                }

                return _usePin.Value;
            }
            set
            {
                // For any role other than Main the assignment is silently dropped, and neither the
                // cache nor storage changes.
                if (UserRole == UserRoles.Main)
                {
                    _usePin = value;
                    SharedPreferencesHelper.SaveBooleanValue(this, "UsePin", _usePin.Value);
                }
            }
        }

        public bool RememberUsername
        {
            get
            {
                if (!_rememberUsername.HasValue)
                {
                    _rememberUsername = SharedPreferencesHelper.ReadBooleanValue(this, "RememberUsername", false);
                }

                return _rememberUsername.Value;
            }
            set
            {
                if (UserRole == UserRoles.Main)
                {
                    _rememberUsername = value;
                    SharedPreferencesHelper.SaveBooleanValue(this, "RememberUsername", _rememberUsername.Value);
                }
            }
        }

        public bool StayLoggedIn
        {
            get
            {
                // Non-Main roles always read false here, even if a Main session stored true. For
                // example, with UserRole not Main and a stored value of true, the getter still
                // returns false.
                if (UserRole != UserRoles.Main)
                {
                    return false;
                }


                if (!_stayLoggedIn.HasValue)
                {
                    _stayLoggedIn = SharedPreferencesHelper.ReadBooleanValue(this, "StayLoggedIn", false);
                }

                return _stayLoggedIn.Value;
            }
            set
            {
                if (UserRole == UserRoles.Main)
                {
                    _stayLoggedIn = value;
                    SharedPreferencesHelper.SaveBooleanValue(this, "StayLoggedIn", _stayLoggedIn.Value);
                }
            }
        }

        public bool PinSetupPromptShown
        {
            get
            {
                if (!_pinSetupPromptShown.HasValue)
                {
                    _pinSetupPromptShown = SharedPreferencesHelper.ReadBooleanValue(this, "PinSetupPromptShown", false);
                }

                return _pinSetupPromptShown.Value;
            }
            // Unlike the role-gated settings above, this flag is saved for every role.
            set
            {
                _pinSetupPromptShown = value;
                SharedPreferencesHelper.SaveBooleanValue(this, "PinSetupPromptShown", _pinSetupPromptShown.Value);
            }
        }

        public bool NotificationsEnabled
        {
            get
            {
                if (!_notificationsEnabled.HasValue)
                {
                    // The key comes from a string resource rather than a literal, so renaming that
                    // resource changes which stored value is read.
                    _notificationsEnabled = SharedPreferencesHelper.ReadBooleanValue(this, GetString(Resource.String.isNotificationEnabled), false);
                }

                return _notificationsEnabled.Value;
            }
            set
            {
                _notificationsEnabled = value;
                SharedPreferencesHelper.SaveBooleanValue(this, GetString(Resource.String.isNotificationEnabled), value);
            }
        }

        public int PreferredLandingPage
        {
            get
            {
                // Non-Main roles always get the resource default and never touch storage or the
                // cache.
                if (UserRole != UserRoles.Main)
                {
                    return Resources.GetInteger(Resource.Integer.landingPage);
                }

                if (!_preferredLandingPage.HasValue)
                {
                    var preferences = GetSharedPreferences(PreferencesFileName, FileCreationMode.Private);
                    // When no value is stored, the resource default is returned and cached, but it
                    // is not written back.
                    _preferredLandingPage = preferences.GetInt(GetString(Resource.String.landingpage), Resources.GetInteger(Resource.Integer.landingPage));
                }

                return _preferredLandingPage.Value;
            }
            set
            {
                if (UserRole == UserRoles.Main)
                {
                    var preferences = GetSharedPreferences(PreferencesFileName, FileCreationMode.Private);
                    var editor = preferences.Edit();

                    editor.PutInt(GetString(Resource.String.landingpage), value);
                    editor.Commit();

                    // The cache is updated only after the commit, so a setter call from a non-Main
                    // role leaves both the cache and storage unchanged.
                    _preferredLandingPage = value;
                }
            }
        }

        public bool UseFingerprint
        {
            get
            {
                // The properties from here on are not cached and hit storage on every get.
                return SharedPreferencesHelper.ReadBooleanValue(this, "FingerPrint", false);
            }
            set
            {
                SharedPreferencesHelper.SaveBooleanValue(this, "FingerPrint", value);
            }
        }

        public bool IsSpassSupported
        {
            get
            {
                return SharedPreferencesHelper.ReadBooleanValue(this, "SpassSupported", false);
            }
            set
            {
                SharedPreferencesHelper.SaveBooleanValue(this, "SpassSupported", value);
            }
        }

        public bool IsFirstLaunch
        {
            get
            {
                // Defaults to true, so it reads true until some code stores false.
                return SharedPreferencesHelper.ReadBooleanValue(this, "IsFirstLaunch", true);
            }
            set
            {
                SharedPreferencesHelper.SaveBooleanValue(this, "IsFirstLaunch", value);
            }
        }

        public string SsaToken
        {
            get
            {
                return SharedPreferencesHelper.ReadStringValue(this, "SsaToken", string.Empty);
            }
            set
            {
                SharedPreferencesHelper.SaveStringValue(this, "SsaToken", value);
            }
        }

        public string UniqueID
        {
            get
            {
                var deviceID = SharedPreferencesHelper.ReadStringValue(this, "UniqueID", string.Empty);

                // An empty stored value causes a new GUID to be generated and saved. Setting
                // UniqueID to an empty string therefore makes the next read produce a new
                // identifier.
                if (deviceID == string.Empty)
                {
                    deviceID = Guid.NewGuid().ToString();
                    SharedPreferencesHelper.SaveStringValue(this, "UniqueID", deviceID);

                }

                return deviceID;
            }
            set
            {
                SharedPreferencesHelper.SaveStringValue(this, "UniqueID", value);
            }
        }

        public string PreviousCode
        {
            get
            {
                return SharedPreferencesHelper.ReadStringValue(this, "PreviousCode", string.Empty);
            }
            set
            {
                SharedPreferencesHelper.SaveStringValue(this, "PreviousCode", value);
            }
        }

        /// <summary>
        /// Erases every key in the PreferencesFileName file, drops the cached values, and then
        /// writes back the resource defaults for notifications and landing page.
        /// </summary>
        public void ResetPreferences()
        {
            var preferences = GetSharedPreferences(PreferencesFileName, FileCreationMode.Private);
            var editor = preferences.Edit();

            editor.Clear();
            editor.Commit();

            // Without clearing these caches, getters would keep returning values that were just
            // erased from disk.
            _usePin = null;
            _stayLoggedIn = null;
            _rememberUsername = null;
            _pinSetupPromptShown = null;
            _touchidToken = null;
            _preferredLandingPage = null;

            _username = null;
            // _notificationsEnabled is not nulled above because this setter assignment replaces
            // both its cache and its stored value.
            NotificationsEnabled = Resources.GetBoolean(Resource.Boolean.isNotificationEnabled);
            // This write is skipped when UserRole is not Main, but the getter returns the resource
            // default for those roles anyway.
            PreferredLandingPage = Resources.GetInteger(Resource.Integer.landingPage);
        }
    }
}
