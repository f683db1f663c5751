/*
 * Defines event-argument types and a static hub of process-wide events for site,
 * device-configuration, sign-in, sign-out, data and API-error notifications. Publishers call a
 * static Publish method, which raises the matching event with either EventArgs.Empty or a newly
 * built argument object. Because the events are static, every caller shares one set of
 * subscribers. A handler that is never removed keeps its target object reachable for as long as
 * the process runs.
 */
using System;
using eBay.Common.eBay.API.Services.Base;
using eBay.Common.eBay.API.Models;

namespace eBay.Common.eBay
{
    public class FirstRunEventArgs : EventArgs
    {
        public Exception Error { get; set; }
        public EbaySiteId SiteId { get; set; }
        public string CultureName { get; set; }
        public bool IsEulaAccepted { get; set; }
        public EbaySettings EbaySettingsInstance { get; set; }

        public override string ToString()
        {
            // Error appears only as "yes" or "no", never as its message, and EbaySettingsInstance
            // is left out. For example, a null Error with IsEulaAccepted true gives "Error:no,
            // ..., IsEulaAccepted:True".
            return string.Format("Error:{0}, SiteId:{1}, CultureName:{2}, IsEulaAccepted:{3}",
                Error == null ? "no" : "yes", SiteId, this.CultureName, this.IsEulaAccepted);
        }

        public override int GetHashCode()
        {
            // Gives the same reference-based hash as not overriding. Equals is not overridden
            // either, so two instances with equal properties still compare as different objects.
            return base.GetHashCode();
        }
    }


    public class SignOutEventArgs : EventArgs
    {
        /// <summary>
        /// Both parameters are optional, so new SignOutEventArgs() leaves Token and UserName null.
        /// </summary>
        public SignOutEventArgs(string token = null, string userName = null)
        {
            this.Token = token;
            this.UserName = userName;
        }

        public string Token { get; set; }

        public string UserName { get; set; }
    }

    public class ApiErrorEventArgs : EventArgs
    {
        public ApiErrorEventArgs(ApiResponse apiResponse = null)
        {
            Response = apiResponse;
        }

        public ApiResponse Response { get; set; }
    }

    public class StatusEventArgs : EventArgs
    {
        public StatusEventArgs(StatusType status, ApiResponse error = null)
        {
            Status = status;
            Error = error;
        }

        public enum StatusType
        {
            Loading,
            Finished
        }

        /// <summary>
        /// The protected setter means only the constructor or a derived class can change the status
        /// after construction.
        /// </summary>
        public StatusType Status { get; protected set; }
        /// <summary>
        /// Recomputed from Status on every read, so it is true only for Loading.
        /// </summary>
        public bool IsLoading { get { return Status == StatusType.Loading; } }
        public ApiResponse Error { get; protected set; }
        /// <summary>
        /// Depends only on whether an ApiResponse was passed in, not on Status, so a Finished
        /// status can still report an error.
        /// </summary>
        public bool HasError { get { return Error != null; } }
    }

    public class ListChangedEventArgs : EventArgs
    {
        public ListChangedEventArgs(ReasonType reason)
        {
            Reason = reason;
        }

        public enum ReasonType
        {
            Clear,
            Load,
            ItemAdd,
            ItemReplace,
            ItemRemove
        }

        public ReasonType Reason { get; protected set; }
    }

    public class DataChangedEventArgs : EventArgs
    {
        public DataChangedEventArgs(ReasonType reason)
        {
            Reason = reason;
        }

        public enum ReasonType
        {
            Clear,
            Load
        }

        public ReasonType Reason { get; protected set; }
    }

    public class EbayEvents
    {
        public static event EventHandler<EventArgs> SiteChanged;

        public static event EventHandler<EventArgs> DeviceConfigurationChanged;

        public static event EventHandler<EventArgs> SignedIn;

        public static event EventHandler<EventArgs> SignedInUserReady;

        public static event EventHandler<EventArgs> SignInCancelled;

        public static event EventHandler<SignOutEventArgs> SignedOut;

        public static event EventHandler<DataChangedEventArgs> DcsChanged;

        public static event EventHandler<ApiErrorEventArgs> ApiErrorOccurred;

        public static void PublishSiteChanged(object sender)
        {
            // The delegate is copied to a local first, so a handler unsubscribing on another
            // thread between the null check and the call cannot cause a NullReferenceException.
            // The other Publish methods follow the same pattern.
            var changed = SiteChanged;
            if (changed != null)
            {
                // Handlers run synchronously on the caller's thread. An exception from one handler
                // propagates to the publisher and skips any handlers after it.
                changed(sender, EventArgs.Empty);
            }
        }
        public static void PublishDeviceConfigurationChanged(object sender)
        {
            var changed = DeviceConfigurationChanged;
            if (changed != null)
            {
                changed(sender, EventArgs.Empty);
            }
        }
        public static void PublishSignedIn(object sender)
        {
            var changed = SignedIn;
            if (changed != null)
            {
                changed(sender, EventArgs.Empty);
            }
        }
        public static void PublishSignedInUserReady(object sender)
        {
            var changed = SignedInUserReady;
            if (changed != null)
            {
                changed(sender, EventArgs.Empty);
            }
        }
        public static void PublishSignInCancelled(object sender)
        {
            var changed = SignInCancelled;
            if (changed != null)
            {
                changed(sender, EventArgs.Empty);
            }
        }
        public static void PublishSignedOut(object sender, string token, string userName)
        {
            var changed = SignedOut;
            if (changed != null)
            {
                // A new argument object is built only when at least one handler exists. A null
                // token or userName is passed through unchanged.
                changed(sender, new SignOutEventArgs(token, userName));
            }
        }
        public static void PublishDcsChanged(object sender, DataChangedEventArgs.ReasonType inType)
        {
            var changed = DcsChanged;
            if (changed != null)
            {                
                // The reason can only be Clear or Load, the two values DataChangedEventArgs
                // defines.
                changed(sender, new DataChangedEventArgs(inType));
            }
        }
        public static void PublishApiErrorOccurred(object sender, ApiResponse apiResponse)
        {
            var changed = ApiErrorOccurred;
            if (changed != null)
            {
                // A null apiResponse is accepted, and subscribers then see a null Response.
                changed(sender, new ApiErrorEventArgs(apiResponse));
            }
        }        
    }
}
