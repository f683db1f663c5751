/*
 * Bundles one TrackingSession with its queued TrackingEvents for offline storage. The binary form
 * is a version number, the session, an event count, and then each event in turn. Read mirrors that
 * order exactly.
 */
using System;
using System.IO;
using System.Collections.Generic;

using eBay.Common.Shared.Utilities;
using eBay.Common.Shared;
using eBay.Common.Shared.Interfaces;
using System.Text;

namespace eBay.Common.eBay.API.Models.Tracking
{
    /// <summary>
    /// This class represents a TrackingSessionPackage, which is a set of one TrackingSession and zero or more queued TrackingEvent(s).
    /// </summary>
    public class TrackingSessionPackage : IBinarySerializable
    {
        #region Properties

        public TrackingSession Session { get; set; }
        public List<TrackingEvent> EventList { get; set; }

        #endregion

        #region Constructors

        public TrackingSessionPackage()
        {
            // The constructor's session pulls current device details from singletons; Read later
            // overwrites every field it stores.
            Session = new TrackingSession();
            EventList = new List<TrackingEvent>();
        }

        #endregion
        #region Write session

        /// <summary>
        /// The package header reuses the event version constant, so Read checks against that same
        /// value.
        /// </summary>
        public void Write(BinaryWriter writer)
        {
            // Write a version
            writer.Write(TrackingEvent.TrackingEventBinaryDataStorageType);
        
            Session.Write(writer);

            // The count goes first so that Read knows how many event records follow.
            writer.Write(this.EventList.Count);
            foreach (TrackingEvent evt in this.EventList)
            {
                evt.Write(writer);
            }
        }

        #endregion
        #region Read session

        public void Read(BinaryReader reader)
        {
            int version = reader.ReadInt32();

            if (version != TrackingEvent.TrackingEventBinaryDataStorageType)
            {
                // ERROR - means application cannot load or save offline data properly.
                throw new InvalidDataException("Unknown tracking package version " + version);
            }

            Session.Read(reader);

            int count = reader.ReadInt32();
            for (int i = 0; i < count; ++i)
            {
                // Each event is built with the parameterless constructor, so its tag list starts
                // empty before Read appends to it.
                TrackingEvent evt = new TrackingEvent();
                evt.Read(reader);
                // Events are appended to whatever EventList already holds; it is not cleared
                // first.
                this.EventList.Add(evt);
            }
        }

        #endregion

        #region ToDebugString (of object)

        public string ToDebugString()
        {
            StringBuilder s = new StringBuilder();
            s.AppendLine(string.Format("class = {0}", this.GetType().ToString()));

            s.Append(Session.ToDebugString());

            foreach (TrackingEvent evt in this.EventList)
            {
                s.Append(evt.ToDebugString());
            }

            s.AppendLine(" ");

            return s.ToString();
        }
        #endregion
    }
}
