/*
 * Holds one receipt's data. It covers token, no-ads and category-unlock flags and counts, the
 * store transaction fields alongside their original-transaction counterparts, validation flags,
 * offer text, device and app versions, and money amounts. Nearly every member is a plain property
 * over a backing field with no checks, so any value is stored exactly as given. The six-argument
 * constructor sets only the ids, two flags, the token count and its origin; every other member
 * keeps its default.
 */
using System;

namespace IxlevelShared
{
    public class bssReceipt
    {
        Int32 _ReceiptId;
        public Int32 ReceiptId
        {
            get { return _ReceiptId; }
            set { _ReceiptId = value; }
        }

        /// <summary>
        /// Neither constructor sets this, so it stays DateTime.MinValue unless assigned.
        /// </summary>
        DateTime _Created;
        public DateTime Created
        {
            get { return _Created; }
            set { _Created = value; }
        }

        public long UserId { get; set; }

        /// <summary>
        /// This flag is independent of CategoryId, which defaults to 0; nothing here ties the two
        /// together.
        /// </summary>
        Boolean _isCategoryUnlock;
        public Boolean isCategoryUnlock
        {
            get { return _isCategoryUnlock; }
            set { _isCategoryUnlock = value; }
        }

        Int32 _CategoryId;
        public Int32 CategoryId
        {
            get { return _CategoryId; }
            set { _CategoryId = value; }
        }



        /// <summary>
        /// isTokens, isNoAds and Tokens are not linked, so Tokens can be non-zero while isTokens is
        /// false.
        /// </summary>
        Boolean _isTokens;
        public Boolean isTokens
        {
            get { return _isTokens; }
            set { _isTokens = value; }
        }

        Boolean _isNoAds;
        public Boolean isNoAds
        {
            get { return _isNoAds; }
            set { _isNoAds = value; }
        }

        Int32 _Tokens;
        public Int32 Tokens
        {
            get { return _Tokens; }
            set { _Tokens = value; }
        }

        string _TokensOrigin = "";
        public string TokensOrigin
        {
            get { return _TokensOrigin; }
            set { _TokensOrigin = value; }
        }




        /// <summary>
        /// These two are public fields rather than properties, and they hold dates as text rather
        /// than as DateTime.
        /// </summary>
        public string IAPTransactionDate = "";
        public string IAPOriginalTransactionDate = "";

        string _IAPTransactionIdentifier = "";
        public string IAPTransactionIdentifier
        {
            get { return _IAPTransactionIdentifier; }
            set { _IAPTransactionIdentifier = value; }
        }

        /// <summary>
        /// Each transaction value has an Original counterpart, and the class enforces no rule
        /// between the two sets.
        /// </summary>
        string _IAPOriginalTransactionIdentifier = "";
        public string IAPOriginalTransactionIdentifier
        {
            get { return _IAPOriginalTransactionIdentifier; }
            set { _IAPOriginalTransactionIdentifier = value; }
        }

        string _IAPTransactionReceipt = "";
        public string IAPTransactionReceipt
        {
            get { return _IAPTransactionReceipt; }
            set { _IAPTransactionReceipt = value; }
        }

        string _IAPOriginalTransactionReceipt = "";
        public string IAPOriginalTransactionReceipt
        {
            get { return _IAPOriginalTransactionReceipt; }
            set { _IAPOriginalTransactionReceipt = value; }
        }

        string _IAPTransactionState = "";
        public string IAPTransactionState
        {
            get { return _IAPTransactionState; }
            set { _IAPTransactionState = value; }
        }

        string _IAPOriginalTransactionState = "";
        public string IAPOriginalTransactionState
        {
            get { return _IAPOriginalTransactionState; }
            set { _IAPOriginalTransactionState = value; }
        }

        string _IAPPaymentProductIdentifier = "";
        public string IAPPaymentProductIdentifier
        {
            get { return _IAPPaymentProductIdentifier; }
            set { _IAPPaymentProductIdentifier = value; }
        }

        /// <summary>
        /// The quantity is kept as a string, so no numeric check happens here.
        /// </summary>
        string _IAPPaymentQuantity = "";
        public string IAPPaymentQuantity
        {
            get { return _IAPPaymentQuantity; }
            set { _IAPPaymentQuantity = value; }
        }

        /// <summary>
        /// These are two separate flags, both false by default; setting one does not change the
        /// other.
        /// </summary>
        Boolean _IsValidated;
        public Boolean IsValidated
        {
            get { return _IsValidated; }
            set { _IsValidated = value; }
        }

        Boolean _IsValidatedResult;
        public Boolean IsValidatedResult
        {
            get { return _IsValidatedResult; }
            set { _IsValidatedResult = value; }
        }





        public string OfferId { get; set; } = "";
        public string OfferTitle { get; set; } = "";
        public string OfferDescription { get; set; } = "";

        /// <summary>
        /// Defaults to 1, not 0, for any receipt built without a language.
        /// </summary>
        int _languageId = 1;
        public int LanguageId
        {
            get { return _languageId; }
            set { _languageId = value; }
        }

        /// <summary>
        /// PurchaseData and DataSignature are stored as given; nothing in this class checks one
        /// against the other.
        /// </summary>
        string _purchaseData = "";
        public string PurchaseData
        {
            get { return _purchaseData; }
            set { _purchaseData = value; }
        }

        string _dataSignature = "";
        public string DataSignature
        {
            get { return _dataSignature; }
            set { _dataSignature = value; }
        }

        string _origin = "";
        public string Origin
        {
            get { return _origin; }
            set { _origin = value; }
        }

        public string DeviceVersion { get; set; } = "";

        public string AppVersion { get; set; } = "";

        /// <summary>
        /// These flags are separate from Money and MoneyLeft; assigning Money does not change
        /// either of them.
        /// </summary>
        Boolean _isMoneyCalculated;
        public Boolean IsMoneyCalculated
        {
            get { return _isMoneyCalculated; }
            set { _isMoneyCalculated = value; }
        }

        Boolean _isMoneyTransaction;
        public Boolean IsMoneyTransaction
        {
            get { return _isMoneyTransaction; }
            set { _isMoneyTransaction = value; }
        }

        Double _Money;
        public Double Money
        {
            get { return _Money; }
            set { _Money = value; }
        }

        /// <summary>
        /// Starts at 10 rather than 0 on every new receipt, including one built by the six-argument
        /// constructor.
        /// </summary>
        Double _MoneyLeft = 10d;
        public Double MoneyLeft
        {
            get { return _MoneyLeft; }
            set { _MoneyLeft = value; }
        }

        /// <summary>
        /// Stays 0 unless assigned, since neither constructor sets it.
        /// </summary>
        public int ProtocolVersion { get; set; }

        /// <summary>
        /// Leaves every member at its field default.
        /// </summary>
        public bssReceipt()
        {
        }

        public bssReceipt(int ReceiptId,long UserId,Boolean isTokens,Boolean isNoAds,Int32 Tokens, String TokensOrigin)
        {
            this.ReceiptId = ReceiptId;
            this.UserId = UserId;
            this.isTokens = isTokens;
            this.isNoAds = isNoAds;
            this.Tokens = Tokens;
            this.TokensOrigin = TokensOrigin;
        }



    } // end of class
}
