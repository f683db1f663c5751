/*
 * A snapshot of device, app, network and user context that heads a package of tracking events. The
 * constructor fills most fields from the toolbox, settings and network singletons. Write emits a
 * version number, then 13 strings, then the start time as UInt64 ticks, then 2 more strings. Read
 * must consume exactly the same sequence. A start time of zero ticks is the marker for a start
 * time that was never set.
 */
using System;
using System.IO;

using eBay.Common.Shared.Utilities;
using eBay.Common.Shared;
using eBay.Common.Shared.Interfaces;
using System.Text;

namespace eBay.Common.eBay.API.Models.Tracking
{
    /// <summary>
    /// This class represents a TrackingSession, which is a set of events for a period of time.
    /// </summary>
    public class TrackingSession : IBinarySerializable
    {
        #region binary storage data type

        /// <summary>
        /// Written first by Write; Read throws on any other value.
        /// </summary>
        private const int TrackingSessionBinaryDataStorageType = 1;

        #endregion

        #region DeviceName

        public string DeviceName { get; set; }

        #endregion

        #region AppVersion

        public string AppVersion { get; set; }

        #endregion

        #region MobileOsName

        public string MobileOsName { get; set; }

        #endregion

        #region MobileOsVersion

        public string MobileOsVersion { get; set; }

        #endregion

        #region TimeZoneOffset

        public string TimeZoneOffset { get; set; }

        #endregion

        #region TimeZoneName

        public string TimeZoneName { get; set; }

        #endregion

        #region SiteId

        public string SiteID { get; set; }

        #endregion

        #region NetworkType

        public string NetworkType { get; set; }

        #endregion
        
        #region ScreenResolution

        public string ScreenResolution { get; set; }

        #endregion

        #region MemorySize

        public string MemorySize { get; set; }

        #endregion

        #region UserId
        public string UserID { get; set; }
        #endregion
        #region UserName
        public string UserName { get; set; }
        #endregion

        #region CarrierId

        public string CarrierID { get; set; }

        #endregion

        #region SessionStartTime

        private DateTime _sessionStartTime;
        /// <summary>
        /// Set to true by the SessionStartTime setter and decides whether Write stores real ticks
        /// or the zero marker.
        /// </summary>
        public bool SessionStartTimeSetFlag { get; set; }
        
        public DateTime SessionStartTime
        {
            get
            {
                return this._sessionStartTime;
            }
            set
            {
                // Even assigning default(DateTime) raises the flag; its Ticks are 0, so after a
                // round trip it reads back as unset.
                this._sessionStartTime = value;
                this.SessionStartTimeSetFlag = true;
            }
        }

        #endregion

       

        #region PackageVersion

        public string PackageVersion { get; set; }

        #endregion

        #region OemId
        public string OemID { get; set; }
        #endregion

        #region Constructors

        public TrackingSession()
        {
            //
            // Values determining current status of a client
            //
            DeviceName = ToolboxUtility.Instance.DeviceProductName;
            
            AppVersion = EbaySettings.Instance.ApplicationVersion;

            // Windows 8.1 is reported as "8".

            MobileOsName = ToolboxUtility.Instance.OSVersion;
            MobileOsVersion = "8";

            // Captured by NetworkMonitor in Shared
            NetworkType = NetworkMonitor.Instance.NetworkType;

            ScreenResolution = ToolboxUtility.Instance.DeviceScreenSize;
            
            // Stored as the string the toolbox returns; nothing here parses it.
            MemorySize = ToolboxUtility.Instance.DeviceMemoryInMB;

            // The user and carrier fields start null and are written as empty strings until a
            // caller sets them.
            UserID = null;

            UserName = null;
            

            CarrierID = null;

            PackageVersion = ToolboxUtility.Instance.PackageVersion;

            TimeZoneName = null;

            // Computed once, at construction, for that moment, so daylight saving applies as of
            // then. TimeSpan.ToString gives forms such as "-05:00:00".
            TimeZoneOffset = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).ToString();
        }

        #endregion
        #region Write session

        /// <summary>
        /// Field order here is the file format; adding, removing or moving a field without matching
        /// Read breaks every stored session.
        /// </summary>
        public void Write(BinaryWriter writer)
        {
            // Write a version
            writer.Write(TrackingSession.TrackingSessionBinaryDataStorageType);

            // The descriptive strings below may be empty.

            writer.Write(this.DeviceName ?? string.Empty);
            // BinaryWriter.Write(string) rejects null, hence the fallback to an empty string for
            // each field.
            writer.Write(this.AppVersion ?? string.Empty);
            writer.Write(this.MobileOsName ?? string.Empty);
            writer.Write(this.MobileOsVersion ?? string.Empty);
            writer.Write(this.TimeZoneOffset ?? string.Empty);
            writer.Write(this.TimeZoneName ?? string.Empty);
            writer.Write(this.SiteID ?? string.Empty);
            writer.Write(this.NetworkType ?? string.Empty);
            writer.Write(this.ScreenResolution ?? string.Empty);
            writer.Write(this.MemorySize ?? string.Empty);
            writer.Write(this.UserID ?? string.Empty);
            writer.Write(this.UserName ?? string.Empty);
            writer.Write(this.CarrierID ?? string.Empty);

            // SessionStartTime of zero is used to indicate its never been set.
            if (this.SessionStartTimeSetFlag == false)
            {
                writer.Write((UInt64)0);
            }
            else
            {
                // Only the ticks are stored, not DateTimeKind, so Read returns a time of kind
                // Unspecified.
                writer.Write((UInt64)this.SessionStartTime.Ticks);
            }
            writer.Write(this.PackageVersion ?? string.Empty);
            writer.Write(this.OemID ?? string.Empty);
        }

        #endregion
        #region Read session

        /// <summary>
        /// On a version mismatch it throws, so nothing after the session is read from its bytes.
        /// </summary>
        public void Read(BinaryReader reader)
        {
            int version = reader.ReadInt32();

            if (version != TrackingSession.TrackingSessionBinaryDataStorageType)
            {
                // ERROR - means application cannot load or save offline data properly.
                throw new InvalidDataException("Unknown tracking session version " + version);
            }

            // Empty string may be inicated by either a empty string. or a zero length string.

            this.DeviceName = reader.ReadString();
            // Fields written from null come back as empty strings, so null is not preserved across
            // a round trip.
            this.AppVersion = reader.ReadString();
            this.MobileOsName = reader.ReadString();
            this.MobileOsVersion = reader.ReadString();
            this.TimeZoneOffset = reader.ReadString();
            this.TimeZoneName = reader.ReadString();
            this.SiteID = reader.ReadString();
            this.NetworkType = reader.ReadString();
            this.ScreenResolution = reader.ReadString();
            this.MemorySize = reader.ReadString();
            this.UserID = reader.ReadString();
            this.UserName = reader.ReadString();
            this.CarrierID = reader.ReadString();
            UInt64 dateTick = reader.ReadUInt64();
            // SessionStartTime of zero is used to indicate its never been set.
            if (dateTick == 0L)
            {
                // The stored time is left as it was, which on a fresh object is default(DateTime).
                this.SessionStartTimeSetFlag = false;
            }
            else
            {
                // Assigning through the property also sets SessionStartTimeSetFlag to true.
                this.SessionStartTime = new DateTime((long)dateTick);
            }
            this.PackageVersion = reader.ReadString();
            this.OemID = reader.ReadString();
        }

        #endregion

        #region ToDebugString (of object)

        public string ToDebugString()
        {
            StringBuilder s = new StringBuilder();
            s.AppendLine(string.Format("class = {0}", this.GetType().ToString()));

            s.AppendLine(string.Format("  DeviceName = {0}", this.DeviceName));
            s.AppendLine(string.Format("  AppVersion = {0}", this.AppVersion));
            s.AppendLine(string.Format("  MobileOsName = {0}", this.MobileOsName));
            s.AppendLine(string.Format("  MobileOsVersion = {0}", this.MobileOsVersion));
            s.AppendLine(string.Format("  TimeZoneOffset = {0}", this.TimeZoneOffset));
            s.AppendLine(string.Format("  TimeZoneName = {0}", this.TimeZoneName));
            s.AppendLine(string.Format("  SiteID = {0}", this.SiteID));
            s.AppendLine(string.Format("  NetworkType = {0}", this.NetworkType));
            s.AppendLine(string.Format("  ScreenResolution = {0}", this.ScreenResolution));
            s.AppendLine(string.Format("  MemorySize = {0}", this.MemorySize));
            s.AppendLine(string.Format("  UserID = {0}", this.UserID));
            s.AppendLine(string.Format("  UserName = {0}", this.UserName));
            s.AppendLine(string.Format("  CarrierID = {0}", this.CarrierID));
            // An unset start time prints as "0001-01-01T00:00:00.000".
            s.AppendLine(string.Format("  SessionStartTime = {0}", this.SessionStartTime.ToString("yyyy-MM-ddTHH:mm:ss.fff")));
            s.AppendLine(string.Format("  PackageVersion = {0}", this.PackageVersion));
            s.AppendLine(string.Format("  OemID = {0}", this.OemID));

            return s.ToString();
        }

        #endregion
    }
}
