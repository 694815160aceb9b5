using System;
using System.Collections.Generic;
using MyPay.Common.Model;

namespace MyPay.Core.API
{
    /// <summary>
    /// Despite holding only static members, this class is not declared static, unlike the other API
    /// classes.
    /// </summary>
    public class PushNotification
    {
        /// <summary>
        /// URL to call the service to delete a device registration.
        /// </summary>
        private const string _deletedeviceregistrationURL = "/app/v/1/deletedeviceregistration";

        /// <summary>
        /// URL to call the service to create a device registration.
        /// </summary>
        private const string _deviceregistrationURL = "/app/v/1/deviceregistration";

        /// <summary>
        /// URL to call the service to gets list of notifications.
        /// </summary>
        private const string _updateNotificationsURL = "/app/v/1/notifications";

        /// <summary>
        /// URL to call the service to update a notification.
        /// </summary>
        private const string _updateNotificationURL = "/app/v/1/notifications/{0}";

        /// <summary>
        /// Calling String.Format with no arguments returns the URL unchanged, so it has no effect
        /// on these constant URLs.
        /// </summary>
        public static void CreateOrUpdateDeviceRegistration(PushDeviceRegistration registration, Action<string> callback, Func<Exception, string, bool> errorHandler)
        {
            ApiRequest.PostAsync(String.Format(_deviceregistrationURL), registration, callback, errorHandler, null, ApiRequest.ApiType.MyPay);
        }

        /// <summary>
        /// Delete a device registration.
        /// </summary>
        /// <param name="entry">The delete model includes DeviceId and the registered location.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="errorHandler">The error handler.</param>
        public static void DeleteDeviceRegistration(DeleteModel entry, Action<string> callback, Func<Exception, string, bool> errorHandler)
        {
            // The deletion is sent as a POST with the model in the body, not as an HTTP DELETE.
            ApiRequest.PostAsync(String.Format(_deletedeviceregistrationURL), entry, callback, errorHandler, null, ApiRequest.ApiType.MyPay);
        }

        /// <summary>
        /// Gets a list of notifications.
        /// </summary>
        public static void GetNotifications(Action<IList<Notification>> callback, Func<Exception, string, bool> errorHandler)
        {
            ApiRequest.GetAsync(String.Format(_updateNotificationsURL), callback, errorHandler, ApiRequest.ApiType.MyPay);
        }

        /// <summary>
        /// Updates a list of notifications.
        /// </summary>
        public static void UpdateNotifications(Action<string> callback, Func<Exception, string, bool> errorHandler)
        {
            // PutAsync is called without an ApiType, unlike the GET and DELETE calls on the same
            // URL.
            ApiRequest.PutAsync(String.Format(_updateNotificationsURL), callback, errorHandler, null);
        }

        /// <summary>
        /// Deletes a list of notifications.
        /// </summary>
        public static void DeleteNotifications(Action<string> callback, Func<Exception, string, bool> errorHandler)
        {
            // With no id, this acts on the whole notifications collection; the id overloads below
            // act on a single notification.
            ApiRequest.DeleteAsync(String.Format(_updateNotificationsURL), callback, errorHandler, null, ApiRequest.ApiType.MyPay);
        }

        /// <summary>
        /// Updates a single notification using its id.
        /// </summary>
        public static void UpdateNotification(int id, Action<string> callback, Func<Exception, string, bool> errorHandler)
        {
            ApiRequest.PutAsync(String.Format(_updateNotificationURL, id), callback, errorHandler, null);
        }

        /// <summary>
        /// Deletes a single notification using its id.
        /// </summary>
        public static void DeleteNotification(int id, Action<string> callback, Func<Exception, string, bool> errorHandler)
        {
            ApiRequest.DeleteAsync(String.Format(_updateNotificationURL, id), callback, errorHandler, null, ApiRequest.ApiType.MyPay);
        }
    }
}
