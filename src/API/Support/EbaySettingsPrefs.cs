/*
 * Keeps the app's environment, site and signed-in user preferences, and stores them in a versioned
 * binary form through IBinarySerializable. Write puts a format number of 1 first, then the fields
 * in a fixed order, with each optional location preceded by a presence flag. Read must consume
 * them in exactly that order and ignores any record with another format number. ClearUserSettings
 * drops the user name, the token and the address-book and trading locations, and reports whether
 * anything changed.
 */
using System;
using Windows.Storage;
using eBay.Common.Shared.Logging;
using eBay.Common.Shared;
using eBay.Common.eBay.API.Services.UserAuthentication;
using eBay.Common.Shared.Interfaces;
using System.IO;
using eBay.Common.eBay.API;
using eBay.Common.eBay.API.Models;
using Windows.Security.ExchangeActiveSyncProvisioning;

namespace eBay.Common.eBay.API.Support
{
    public class EbaySettingsPrefs : IBinarySerializable
    {
        #region Environment and site settings

        /// <summary>
        /// Eay site we are operating in
        /// </summary>
        public EbaySiteId SiteId
        {
            get;
            set;
        }

        /// <summary>
        /// User Sandbox environment for testing?
        /// </summary>
        public bool UseQAEnvironment
        {
            get;
            set;
        }

        /// <summary>
        /// Merchandizing ID
        /// </summary>
        public string MediaPlexId
        {
            get;
            set;
        }

        /// <summary>
        /// Post-install Eula?
        /// </summary>
        public bool IsEulaAccepted
        {
            get;
            set;
        }
        #endregion

        #region User settings
        /// <summary>
        /// Has a user currently siged in?
        /// </summary>
        public bool HasAUserSignedIn
        {
            get;
            set;
        }

        /// <summary>
        /// Currently signed in user id
        /// </summary>
        public string UserName
        {
            get;
            set;
        }

        /// <summary>
        /// Authentication Token String supplied by eBay
        /// </summary>
        public string UserAuthTokenIAF
        {
            get;
            set;
        }

        /// <summary>
        /// Authentication TradingUid associated to the UserAuthtoken
        /// </summary>
        public string UserTradingUid
        {
            get;
            set;
        }

        /// <summary>
        /// Settings related to the users location for local EBay listing
        /// </summary>
        public EbayLocations UserLocation
        {
            get;
            set;
        }

        /// <summary>
        /// Device ID that is created on the  first time we use it.
        /// </summary>
        public string UniqueDeviceID
        {
            get;
            set;
        }
        #endregion        

        #region Init and Load
        public EbaySettingsPrefs()
        {
            // Starts with an unknown site and an empty location holder, so a fresh instance that
            // reads a record without locations still has a non-null UserLocation.
            this.SiteId = EbaySiteId.Unknown;
            this.UserLocation = new EbayLocations();
        }
        #endregion

        #region Serialization
        public void Write(BinaryWriter writer)
        {
            // Read checks this number first and returns without reading anything when it is not 1.
            writer.Write(1);

            writer.Write((int)SiteId);
            writer.Write(UseQAEnvironment);
            // BinaryWriter.Write(string) throws on null, so null strings are written as empty.
            // After Read they come back as empty strings, not null.
            writer.Write(MediaPlexId ?? string.Empty);
            writer.Write(IsEulaAccepted);
            writer.Write(HasAUserSignedIn);
            writer.Write(UserName ?? string.Empty);
            writer.Write(UserAuthTokenIAF ?? string.Empty);
            writer.Write(UniqueDeviceID ?? string.Empty);
            // Each optional part is preceded by a bool flag, and Read checks the same flags in the
            // same order to know whether location data follows.
            writer.Write(UserLocation != null);
            if (UserLocation != null)
            {
                // From Address Book
                bool hasValue = (UserLocation.LocationFromAddressBook != null);
                writer.Write(hasValue);
                if (hasValue)
                {
                    // Each location writes its own fields. Its Read must mirror that layout, or
                    // every value after it is read from the wrong position.
                    UserLocation.LocationFromAddressBook.Write(writer);
                }

                // From Trading
                hasValue = (UserLocation.LocationFromTrading != null);
                writer.Write(hasValue);
                if (hasValue)
                {
                    UserLocation.LocationFromTrading.Write(writer);
                }

                // From Free Text
                hasValue = (UserLocation.LocationFromFreeText != null);
                writer.Write(hasValue);
                if (hasValue)
                {
                    UserLocation.LocationFromFreeText.Write(writer);
                }
            }
        }

        public void Read(BinaryReader reader)
        {
            int ver = reader.ReadInt32();
            if (ver != 1)
            {
                // Returns leaving every property as it was, so an unknown format number leaves a
                // fresh instance with its constructor defaults.
                return;
            }

            SiteId = (EbaySiteId)reader.ReadInt32();
            UseQAEnvironment = reader.ReadBoolean();
            MediaPlexId = reader.ReadString();
            IsEulaAccepted = reader.ReadBoolean();
            HasAUserSignedIn = reader.ReadBoolean();
            UserName = reader.ReadString();
            UserAuthTokenIAF = reader.ReadString();
            UniqueDeviceID = reader.ReadString();
            // When this flag is false, UserLocation is not assigned and keeps whatever value it
            // already had.
            bool hasValue = reader.ReadBoolean();
            if(hasValue)
            {
                UserLocation = new EbayLocations();

                // From Address Book
                hasValue = reader.ReadBoolean();
                if(hasValue)
                {
                    UserLocation.LocationFromAddressBook = new EbayLocation();
                    UserLocation.LocationFromAddressBook.Read(reader);
                }

                // From Trading
                hasValue = reader.ReadBoolean();
                if(hasValue)
                {
                    UserLocation.LocationFromTrading = new EbayLocation();
                    UserLocation.LocationFromTrading.Read(reader);
                }

                // From Free Text
                hasValue = reader.ReadBoolean();
                if(hasValue)
                {
                    UserLocation.LocationFromFreeText = new EbayLocation();
                    UserLocation.LocationFromFreeText.Read(reader);
                }
            }
        }
        #endregion

        #region Useful methods
        /// <summary>
        /// Returns true when at least one of the cleared values was non-null. An empty string
        /// counts as set: after Read, which yields empty strings, this returns true and sets them
        /// to null.
        /// </summary>
        public bool ClearUserSettings()
        {
            bool didUpdate = false;

            if (UserName != null)
            {
                didUpdate = true;
                UserName = null;
            }

            if (UserAuthTokenIAF != null)
            {
                didUpdate = true;
                UserAuthTokenIAF = null;
            }

            // Only the two location slots inside UserLocation are cleared; the holder itself is
            // kept.
            if (UserLocation != null)
            {
                if (UserLocation.LocationFromAddressBook != null)
                {
                    didUpdate = true;
                    UserLocation.LocationFromAddressBook = null;
                }
                if (UserLocation.LocationFromTrading != null)
                {
                    didUpdate = true;
                    UserLocation.LocationFromTrading = null;
                }
            }

            return didUpdate;
        }
        #endregion
    }
}
