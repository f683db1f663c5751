/*
 * Element names used when reading and writing address book XML. The class has no access modifier,
 * so it is internal to this assembly. Being const, the strings are compiled into every caller.
 */
namespace eBay.Common.eBay.API.Services.AddressBook
{
    class AddressBookConstants
    {
    #region Response element names
        public const string kElementNameAddressId = "addressId";
        public const string kElementNameAddressType = "addressType";
        public const string kElementNameAddressStatus = "addressStatus";
        public const string kElementNameAddressFields = "addressFields";
        public const string kElementNameName = "name";
        public const string kElementNameStreet1 = "street1";
        public const string kElementNameStreet2 = "street2";
        public const string kElementNameCity = "city";
        public const string kElementNameStateProvince = "stateOrProvince";
        public const string kElementNameCountry = "country";
        public const string kElementNamePostalCode = "postalCode";
        public const string kElementNameAddressFieldValues = "addressFieldValues";
        public const string kElementNameMakePrimary = "makePrimary";
        /// <summary>
        /// Two distinct names, "errorMessage" and "error", are kept for error content.
        /// </summary>
        public const string kElementNameErrorMessage = "errorMessage";
        public const string kElementNameError = "error";
    #endregion
    }
}
