using System;
using System.IO;
using System.Collections.Generic;

using eBay.Common.Shared.Interfaces;
using eBay.Common.eBay.DataManagers;
using System.Text;

namespace eBay.Common.eBay.API.Models.Tracking
{
    /// <summary>
    /// Class representing a single tracking event. An event has an event name, and an optional
    /// set of tuples containing tags and associated values. Use to measure action events within
    /// the app and session.
    /// </summary>
    public class TrackingEvent : IBinarySerializable
    {
    #region binary storage data type

        /// <summary>
        /// The format version written at the head of every event record. It is internal because
        /// TrackingSessionPackage uses it for its own header. Changing it makes previously saved
        /// events unreadable.
        /// </summary>
        internal const int TrackingEventBinaryDataStorageType = 1;

    #endregion

        #region EventTime
        /// <summary>
        /// Left as default(DateTime) by the parameterless constructor, which Read uses before
        /// filling it in.
        /// </summary>
        public DateTime EventTime { get; set; }
        #endregion

        #region EventLevel
        public string EventLevel { get; set; }
        #endregion

        #region EventName
        public string EventName { get; set; }
        #endregion

        #region TagAndValue

        /// <summary>
        /// May hold duplicate tags, and order is kept. Write and Read depend on that order.
        /// </summary>
        public List<Tuple<string, string>> TagAndValueList { get; set; }

        #endregion

        #region Constructors
        /// <summary>
        /// Default, demand to init event name
        /// </summary>
        public TrackingEvent()
        {
            this.TagAndValueList = new List<Tuple<string, string>>();
        }

        /// <summary>
        /// Init event name, init current time as local time of now.
        /// </summary>
        public TrackingEvent(string inEventName, string inEventLevel)
        {
            // EventLevel is stored here but never written to the binary stream, so it is lost
            // after a save and load.
            this.EventTime = TimeManager.Instance.GetEbayLocalTimeUtcNow();
            this.EventLevel = inEventLevel;
            this.EventName = inEventName;
            this.TagAndValueList = new List<Tuple<string, string>>();
        }
        #endregion

        #region AddTagValue
        /// <summary>
        /// Add a tag and a value of this tag, ignores null/empty tags/values
        /// </summary>
        public void AddTagValue(string inTag, string inValue)
        {
            if (string.IsNullOrEmpty(inTag) || string.IsNullOrEmpty(inValue))
            {
                return;// ignore
            }
            TagAndValueList.Add(new Tuple<string, string>(inTag, inValue));
        }
        #endregion

        #region Write session

        /// <summary>
        /// Layout: version int32, ticks uint64, name, tag count int32, then tag/value pairs. Read
        /// must consume the same order. A null EventName makes BinaryWriter throw.
        /// </summary>
        public void Write(BinaryWriter writer)
        {
            // Write a version
            writer.Write(TrackingEvent.TrackingEventBinaryDataStorageType);

            // Only Ticks are saved, so DateTime.Kind is lost on Read.
            writer.Write((UInt64)this.EventTime.Ticks);
            writer.Write(this.EventName);

            // list of tag value

            writer.Write(this.TagAndValueList.Count);
            foreach (Tuple<string, string> tup in this.TagAndValueList)
            {
                writer.Write(tup.Item1);
                writer.Write(tup.Item2);
            }
        }

        #endregion
        #region Read session

        /// <summary>
        /// On a version mismatch it throws, so no caller reads further records from its bytes.
        /// </summary>
        public void Read(BinaryReader reader)
        {
            int version = reader.ReadInt32();

            if (version != TrackingEvent.TrackingEventBinaryDataStorageType)
            {
                // ERROR - means application cannot load or save offline data properly.
                throw new InvalidDataException("Unknown tracking event version " + version);
            }

            UInt64 timeTick = reader.ReadUInt64();

            this.EventTime = new DateTime((long)timeTick);

            this.EventName = reader.ReadString();

            // get tags and values

            int count = reader.ReadInt32();
            for (int i = 0; i < count; ++i)
            {
                string tag = reader.ReadString();
                string value = reader.ReadString();
                // Tags are appended, so calling Read on an event that already has tags keeps the
                // old ones.
                this.TagAndValueList.Add(new Tuple<string, string>(tag, value));
            }
        }

        #endregion

        #region ToDebugString (of object)

        public string ToDebugString()
        {
            StringBuilder s = new StringBuilder();
            s.AppendLine(string.Format("class = {0}", this.GetType().ToString()));

            s.Append(string.Format("  time = {0} ", this.EventTime.ToString("yyyy-MM-ddTHH:mm:ss.fff")));
            s.AppendLine(string.Format("  name = {0}", this.EventName));

            foreach (Tuple<string, string> tup in this.TagAndValueList)
            {
                s.AppendLine(string.Format("    tag={0} value={1}", tup.Item1, tup.Item2));
            }

            return s.ToString();
        }

        #endregion
    }
}
